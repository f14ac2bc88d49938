/*
 * A list row for one installed sampler instrument. Create sets the row up from the instrument's
 * file path. A click, or a direct call from the window, loads that instrument into the native
 * sampler off the main thread. While it loads, the window's controls are locked and a spinner
 * shows. A crash marker is kept in PlayerPrefs for the length of the native load. UpdateUI
 * highlights the row whose path matches the sampler's active instrument.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Stores.Audio.Actions;
using Juce4Unity;
using Michsky.UI.Shift;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Audio {
	public class SynthInstrument : MonoBehaviour {
		[SerializeField]
		public Button button;

		[SerializeField]
		private UIManagerImage backgroundManager;

		[SerializeField]
		private UIManagerText textManager;

		[SerializeField]
		private TMP_Text text;

		[SerializeField]
		private GameObject loadingSpinner;

		bool _destroyed;

		private SynthWindow _window;

		public string InstrumentPath { get; private set; }
		public string Name { get; private set; }

		public static SynthInstrument Create(GameObject prefab, Transform parent, string instrumentPath,
			SynthWindow window) {
			var instrument = Instantiate(prefab, parent).GetComponent<SynthInstrument>();
			instrument._window = window;
			instrument.InstrumentPath = instrumentPath;
			instrument.Name = Path.GetFileNameWithoutExtension(instrumentPath);
			instrument.text.text = instrument.Name;
			instrument.button.onClick.AddListener(instrument.OnClick);
			// The spinner starts hidden and shows only while EnableInstrument runs.
			instrument.loadingSpinner.SetActive(false);
			instrument.UpdateUI();
			return instrument;
		}

		/// <summary>
		/// async void, so exceptions here are not seen by the click handler; EnableInstrument
		/// catches and logs its own.
		/// </summary>
		private async void OnClick() {
			await EnableInstrument();
		}

		public async Task EnableInstrument() {
			try {
				// Controls are locked first so that no second load and no list rebuild can start
				// during this one.
				_window.EnablingInstrument(true);
				Juce4Unity.ThreadManager.RunOnMainThread(() => { loadingSpinner.SetActive(true); });
				Juce4Unity.ThreadManager.RunOnMainThread(() => {
					// Playback is stopped before swapping instruments, and the 500 ms delay
					// follows that stop.
					App.Cells.Audio
						.Cells.ActionToDispatch.Update(new StopAction());
				});
				await Task.Delay(500);
				// The marker is set and saved before the native call. If the process dies inside
				// the load, SynthWindow.Start finds it still at 1 on the next launch and clears
				// the active instrument.
				PlayerPrefs.SetInt(SynthWindow.SamplerCrashedWhileLoadingInstrument, 1);
				PlayerPrefs.Save();
				// The native load runs on a worker thread; the UI updates that follow go through
				// RunOnMainThread.
				await Task.Run(() => { return Juce.SamplerLoadInstrument(InstrumentPath); });
				PlayerPrefs.SetInt(SynthWindow.SamplerCrashedWhileLoadingInstrument, 0);
				PlayerPrefs.Save();
				Juce4Unity.ThreadManager.RunOnMainThread(() => {
					App.DbUtils.UpdatePDb(rep => {
						rep.ActiveInstrumentPath = InstrumentPath;
					});
					// Re-applied after the load because the volume offset is looked up by the
					// active instrument's file name.
					_window.OnVolumeChanged();
				});
			} catch (Exception e) {
				Debug.LogError(e);
			}

			// Runs after both success and a caught exception, so the controls never stay locked.
			Juce4Unity.ThreadManager.RunOnMainThread(() => {
				_window.EnablingInstrument(false);
				loadingSpinner.SetActive(false);
			});
		}

		public void UpdateUI() {
			// A null active instrument gives null, which does not equal a real path, so the row
			// shows as inactive.
			var active = Juce.ActiveInstrument?.Path == InstrumentPath;
			backgroundManager.colorType =
				active ? UIManagerImage.ColorType.Background4 : UIManagerImage.ColorType.Background5;
			textManager.colorType = UIManagerText.ColorType.TextPrimary;
		}
	}
}
