/*
 * A window that controls the native sampler: an on/off switch, the instrument list, volume and an
 * instruments-folder shortcut. Start subscribes to the persisted SynthEnabled and InstrumentVolume
 * cells and to manifest updates. Each of them ends in RefreshInstruments, which rebuilds rows for
 * installed instruments and for downloadable ones from the manifest. It then switches the sampler
 * to the stored active instrument, falling back to a default. Rows call back into
 * EnablingInstrument to lock the controls while they load or download. Flags stop the window's own
 * programmatic UI updates from feeding back as user input. On Android the window destroys itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Stores.Audio.Actions;
using Galvetix.Welnotra.Presentation.Window;
using Galvetix.Welnotra.StateManagement.CellStructure;
using Galvetix.Welnotra.Utils.Assertions;
using Galvetix.Welnotra.Utils.Enumerable;
using Juce4Unity;
using Michsky.UI.ModernUIPack;
using Michsky.UI.Shift;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Audio {
	public class SynthWindow : ShiftWindow {
		/// <summary>
		/// PlayerPrefs key that SynthInstrument sets to 1 around a native load; Start reads it to
		/// recover after a crash.
		/// </summary>
		public const string SamplerCrashedWhileLoadingInstrument = "Sampler/CrashedWhileLoadingInstrument";

		[SerializeField]
		private GameObject instrumentListItemPrefab;

		[SerializeField]
		private GameObject downloadInstrumentListItemPrefab;

		[SerializeField]
		private SwitchManager samplerEnabled;

		[SerializeField]
		private Button folderPickerButton;

		[SerializeField]
		private Toggle synthToggle;

		[SerializeField]
		private Transform list;

		[SerializeField]
		private ScrollRect scrollArea;

		[SerializeField]
		private Slider volumeSlider;

		[SerializeField]
		private AudioMixer mixer;

		private readonly List<SamplerDownloadInstrument> _downloadInstruments = new List<SamplerDownloadInstrument>();
		private readonly List<SynthInstrument> _instruments = new List<SynthInstrument>();

		/// <summary>
		/// While true, RefreshInstruments waits instead of destroying rows mid-load.
		/// </summary>
		private bool _enablingInstrument;
		/// <summary>
		/// Set while OnVolumeChanged moves the slider, so VolumeSliderChanged does not write the
		/// same value back.
		/// </summary>
		private bool _ignoreVolumeChange;
		/// <summary>
		/// OnEnable runs before Start the first time, and this guard leaves that first setup to
		/// Start.
		/// </summary>
		private bool _initialized;
		/// <summary>
		/// Cleared while OnSynthEnabledChanged sets the switch, so its On/Off events are ignored.
		/// </summary>
		private bool _listenForSynthToggleEvents = true;

		private void OnEnable() {
			if (_initialized) {
				RefreshInstrumentList();
				PersistentGameObjectSingleton<SamplerDownloader>.Instance.UpdateManifest();
			}
		}

		/// <summary>
		/// On Android, Start destroyed the window before subscribing, so there is nothing to undo.
		/// </summary>
		private void OnDestroy() {
			if (Platform.Android) {
				return;
			}

			PersistentGameObjectSingleton<SamplerDownloader>.Instance.ManifestUpdatedEvent -=
				InstanceOnManifestUpdated;

			StopAllCoroutines();

			App.Cells.PDb.Cells.SynthEnabled.Unsubscribe(OnSynthEnabledChanged);
			App.Cells.PDb.Cells.InstrumentVolume.Unsubscribe(OnVolumeChanged);

			Juce.DisableSampler();
		}

		public void EnablingInstrument(bool enabling) {
			_enablingInstrument = enabling;
			samplerEnabled.GetComponent<Button>().interactable = !enabling;
			folderPickerButton.interactable = !enabling;
			foreach (var item in _instruments) {
				item.button.interactable = !enabling;
				item.UpdateUI();
			}

			foreach (var item in _downloadInstruments) {
				item.button.interactable = !enabling;
			}
		}

		/// <summary>
		/// Mixer level: vol 50 gives 0.5² = 0.25, Lerp(60,100,0.25) = 70, so 70 - 100 + offset =
		/// -30 + offset. Vol 100 gives offset, and vol 0 gives -100 + offset.
		/// </summary>
		public void OnVolumeChanged() {
			var active = Path.GetFileName(App.Cells.PDb.Cells.ActiveInstrumentPath.Value);
			var devicesNull = PersistentGameObjectSingleton<SamplerDownloader>.Instance.Manifest == null;

			// Offset is 0 when there is no manifest or no manifest entry named like the active
			// file.
			var index = devicesNull ? (int?) null : PersistentGameObjectSingleton<SamplerDownloader>.Instance.Manifest
				.instruments.FindIndex(i => i.name == active);
			var offset = 0;
			if (index != null && index > -1) {
				offset = PersistentGameObjectSingleton<SamplerDownloader>.Instance.Manifest?.instruments[index.Value]
					.volumeOffset ?? 0;
			}

			var vol = App.Cells.PDb.Cells.InstrumentVolume.Value;
			var volumeValue = vol == 0 ? 0 : ConvertToExponential(60, 100, vol * 0.01f);
			_ignoreVolumeChange = true;
			volumeSlider.value = vol;
			mixer.SetFloat("Volume", volumeValue - 100 + offset);
			_ignoreVolumeChange = false;
		}

		/// <summary>
		/// The path is quoted so that spaces survive; platforms other than OSX and Windows do
		/// nothing.
		/// </summary>
		public void OpenFolderPicker() {
			if (Platform.OSX) {
				var proc = new Process {
					StartInfo = {FileName = "open", Arguments = "\"" + SamplerDownloader.InstrumentsPath + "\""}
				};
				proc.Start();
			} else if (Platform.Windows) {
				Process.Start("\"" + SamplerDownloader.InstrumentsPath + "\"");
			}
		}

		public void OpenPianoURL() {
			if (!Platform.iOS) {
				Application.OpenURL("https://ivyaudio.com/Piano-in-162");
			}
		}

		public void RefreshInstrumentList() {
			// Marshalled to the main thread and run on DownloadManager, so callers on any thread
			// can ask for a rebuild.
			Juce4Unity.ThreadManager.RunOnMainThread(() => {
				PersistentGameObjectSingleton<DownloadManager>.Instance.StartCoroutine(RefreshInstruments());
			});
		}

		private float ConvertToExponential(float lower, float upper, float value) {
			// MoveTowards(0, 1, v²) caps the squared value at 1, so vol above 100 still gives at
			// most upper.
			return Mathf.Lerp(lower, upper, Mathf.MoveTowards(0f, 1f, Mathf.Pow(value, 2)));
		}

		private void DestroyListItems() {
			// Iterates over copies because the lists are changed inside the loops.
			foreach (var item in _instruments.ToList()) {
				_instruments.Remove(item);
				Destroy(item.gameObject);
			}

			foreach (var item in _downloadInstruments.ToList()) {
				_downloadInstruments.Remove(item);
				Destroy(item.gameObject);
			}
		}

		/// <summary>
		/// Picks the instrument to load: the stored path if the file exists; otherwise an installed
		/// path ending with the manifest default's name, else the first installed one. Without a
		/// default, the missing path is kept and matches no row. It loads only when the sampler is
		/// on and the pick is not already active.
		/// </summary>
		private IEnumerator EnableActiveInstrumentAfterNextFrame() {
			yield return null;

			var active = App.Cells.PDb.Cells.ActiveInstrumentPath.Value;
			if (!File.Exists(active)) {
				var defaultInstrument = PersistentGameObjectSingleton<SamplerDownloader>.Instance.DefaultInstrument();
				if (defaultInstrument != null) {
					var instruments = PersistentGameObjectSingleton<SamplerDownloader>.Instance.Instruments().ToArray();
					active = instruments.FirstOrDefault(i => i.EndsWith(defaultInstrument.name));
					if (string.IsNullOrEmpty(active) && instruments.Length > 0) {
						active = instruments[0];
					}
				}
			}

			if (Juce.SamplerEnabled && _instruments.Count > 0) {
				if (Juce.ActiveInstrument?.Path != active) {
					var instrument = _instruments.FirstOrDefault(i => i.InstrumentPath == active);
					if (instrument != null) {
						instrument.EnableInstrument();
					}
				}
			}
		}

		private void InstanceOnManifestUpdated(InstrumentsDTO manifest) {
			RefreshInstrumentList();
		}

		protected IEnumerator Start() {
			if (Platform.Android) {
				Destroy(gameObject);
				yield break;
			}

			// Fails early if an inspector reference is unset, before any subscription is made.
			instrumentListItemPrefab.ShouldNotBeNull();
			samplerEnabled.ShouldNotBeNull();
			list.ShouldNotBeNull();
			scrollArea.ShouldNotBeNull();
			folderPickerButton.ShouldNotBeNull();
			synthToggle.ShouldNotBeNull();
			volumeSlider.ShouldNotBeNull();
			// A marker still at 1 means the last load never finished; clearing the active path
			// keeps the same instrument from being loaded again.
			if (PlayerPrefs.GetInt(SamplerCrashedWhileLoadingInstrument, 0) == 1) {
				App.DbUtils.UpdatePDb(rep => { rep.ActiveInstrumentPath = string.Empty; });
				PlayerPrefs.SetInt(SamplerCrashedWhileLoadingInstrument, 0);
			}

			folderPickerButton.gameObject.SetActive(!Platform.iOS);

			samplerEnabled.OnEvents.AddListener(SynthToggleOn);
			samplerEnabled.OffEvents.AddListener(SynthToggleOff);

			App.Cells.PDb.Cells.InstrumentVolume.Subscribe(OnVolumeChanged, true);
			volumeSlider.onValueChanged.AddListener(VolumeSliderChanged);
			App.Cells.PDb.Cells.SynthEnabled.Subscribe(OnSynthEnabledChanged, true);

			PersistentGameObjectSingleton<SamplerDownloader>.Instance.ManifestUpdatedEvent +=
				InstanceOnManifestUpdated;

			_initialized = true;
		}

		private void OnSynthEnabledChanged() {
			var enabled = App.Cells.PDb.Cells.SynthEnabled.Value;
			if (enabled) {
				Juce.EnableSampler();
			} else {
				Juce.DisableSampler();
			}

			_listenForSynthToggleEvents = false;
			samplerEnabled.isOn = enabled;
			samplerEnabled.UpdateUI();
			_listenForSynthToggleEvents = true;

			RefreshInstrumentList();
		}

		private IEnumerator RefreshInstruments() {
			yield return null;
			// The one-frame wait lets queued work run, and the wait on the flag keeps rows alive
			// during a load or download.
			yield return new WaitWhile(() => _enablingInstrument);
			try {
				if (Juce.SamplerEnabled) {
					DestroyListItems();

					var instruments = PersistentGameObjectSingleton<SamplerDownloader>.Instance.Instruments().ToList();
					foreach (var instrument in instruments) {
						_instruments.Add(
							SynthInstrument.Create(instrumentListItemPrefab, list, instrument, this));
					}

					if (PersistentGameObjectSingleton<SamplerDownloader>.Instance.Manifest != null) {
						foreach (var instrument in PersistentGameObjectSingleton<SamplerDownloader>.Instance
							.Manifest.instruments) {
							// A manifest entry gets a download row only if no installed path ends
							// with its name.
							if (!instruments.Any(i => i.EndsWith(instrument.name))) {
								var sample = SamplerDownloadInstrument.Create(
									downloadInstrumentListItemPrefab, list, instrument, this);
								_downloadInstruments.Add(sample);
							}
						}
					}

					if (_instruments.Count > 0) {
						PersistentGameObjectSingleton<DownloadManager>.Instance.StartCoroutine(
							EnableActiveInstrumentAfterNextFrame());
					}
				} else {
					DestroyListItems();
				}
			} catch (Exception e) {
				UnityEngine.Debug.LogWarning(e);
			}
		}

		private void SynthToggleOff() {
			if (!_listenForSynthToggleEvents ||
			    PersistentGameObjectSingleton<SamplerDownloader>.Instance.Downloading) {
				return;
			}

			// Stopping playback and changing SynthEnabled share one transaction. The toggle is
			// ignored during a download or while the switch is set from code.
			App.Services.Get<CellTree>().Transact(() => {
				App.Cells.Audio.Cells.ActionToDispatch
					.UpdateTransaction(new StopAction());
				App.DbUtils.UpdatePDbTransaction(rep => { rep.SynthEnabled = false; });
			});
		}

		private void SynthToggleOn() {
			if (!_listenForSynthToggleEvents ||
			    PersistentGameObjectSingleton<SamplerDownloader>.Instance.Downloading) {
				return;
			}

			App.Services.Get<CellTree>().Transact(() => {
				App.Cells.Audio.Cells.ActionToDispatch
					.UpdateTransaction(new StopAction());
				App.DbUtils.UpdatePDbTransaction(rep => { rep.SynthEnabled = true; });
			});
		}

		private void VolumeSliderChanged(float value) {
			if (_ignoreVolumeChange) {
				return;
			}

			// The slider value is truncated to int, e.g. 42.9 is stored as 42.
			App.DbUtils.UpdatePDb(rep => { rep.InstrumentVolume = (int) value; });
		}
	}
}
