/*
 * A list row for an instrument that can be downloaded but is not installed yet. Create fills in
 * the row, and a click asks the shared SamplerDownloader to fetch the instrument. A coroutine then
 * shows the download's progress until it ends, makes the installed file the active instrument and
 * asks the window to rebuild its list. While that runs, the window's controls stay locked through
 * EnablingInstrument. If the row is created while its instrument is already downloading, Start
 * shows that download's progress instead.
 */
using System.Collections;
using System.IO;
using System.Linq;
using Galvetix.Welnotra.App;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Audio {
	public class SamplerDownloadInstrument : MonoBehaviour {
		[SerializeField]
		public Button button;

		[SerializeField]
		TMP_Text text;

		[SerializeField]
		private Michsky.UI.Shift.ModalWindowManager confirmHeavyDownload;

		[SerializeField]
		private DownloadProgressBar progressBar;

		/// <summary>
		/// Set only by Create; its name is compared against the paths of installed instruments.
		/// </summary>
		public InstrumentDownloadDTO InstrumentToDownload { get; private set; }
		public string Name { get; private set; }

		bool _destroyed;
		private Coroutine _waitForDownload;
		private SynthWindow _window;

		/// <summary>
		/// Start runs after Create has set InstrumentToDownload, so the comparison sees the real
		/// item. A rebuilt list can then pick up a download that is already running.
		/// </summary>
		void Start() {
			progressBar.Progress = 0f;

			if (Equals(PersistentGameObjectSingleton<SamplerDownloader>.Instance.CurrentDownload,
				InstrumentToDownload)) {
				// The coroutine runs on the persistent DownloadManager rather than on this row;
				// the handle is kept so OnDestroy can stop it.
				_waitForDownload = PersistentGameObjectSingleton<DownloadManager>.Instance.StartCoroutine(WaitForDownload());
			}
		}

		private void OnDestroy() {
			if (_waitForDownload != null) {
				PersistentGameObjectSingleton<DownloadManager>.Instance.StopCoroutine(_waitForDownload);
			}
		}

		public static SamplerDownloadInstrument Create(GameObject prefab, Transform parent,
			InstrumentDownloadDTO instrumentDownloadDTO, SynthWindow window) {
			var instrument = Instantiate(prefab, parent).GetComponent<SamplerDownloadInstrument>();
			instrument._window = window;
			instrument.InstrumentToDownload = instrumentDownloadDTO;
			// Extension dropped for display, e.g. "Grand.zip" becomes "Grand".
			instrument.Name = Path.GetFileNameWithoutExtension(instrumentDownloadDTO.name);
			instrument.text.text = instrument.Name;
			instrument.button.onClick.AddListener(instrument.OnClick);
			return instrument;
		}

		public void OnClick() {
			PersistentGameObjectSingleton<SamplerDownloader>.Instance.StartDownload(InstrumentToDownload);
			_waitForDownload = PersistentGameObjectSingleton<DownloadManager>.Instance.StartCoroutine(WaitForDownload());
		}

		private IEnumerator WaitForDownload() {
			_window.EnablingInstrument(true);
			progressBar.StartProgress();
			// Downloading is first checked after one second; if it is already false then, the bar
			// ends at once.
			yield return new WaitForSeconds(1.0f);

			while (PersistentGameObjectSingleton<SamplerDownloader>.Instance.Downloading) {
				progressBar.Progress = PersistentGameObjectSingleton<SamplerDownloader>.Instance.Progress;
				yield return null;
			}

			progressBar.EndProgress();

			var instruments = PersistentGameObjectSingleton<SamplerDownloader>.Instance.Instruments().ToList();
			// An installed path counts as a match when it ends with the download's name; -1 means
			// nothing matched and the active instrument stays unchanged.
			var found = instruments.FindIndex(i => i.EndsWith(InstrumentToDownload.name));
			if (found != -1) {
				Juce4Unity.ThreadManager.RunOnMainThread(() => {
					App.DbUtils.UpdatePDb(rep => {
						rep.ActiveInstrumentPath = instruments[found];
					});
					_window.RefreshInstrumentList();
				});
			}

			// RefreshInstruments waits while this flag is set, so the list rebuild queued above
			// runs only after this line.
			_window.EnablingInstrument(false);
		}
	}
}
