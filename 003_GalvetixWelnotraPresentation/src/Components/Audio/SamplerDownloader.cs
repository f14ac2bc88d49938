/*
 * Downloads zipped sampler instruments, unpacks them into a per-platform instruments folder and
 * keeps the manifest that lists them. Start chooses the folders, loads the manifest through
 * UpdateManifest and then queues the platform's default instrument; StartDownload queues any other
 * instrument. The DownloadInstrument coroutine streams the zip into a temp folder, updates the
 * progress bar each frame, unzips the archive, renames files listed under oldName and raises
 * DownloadComplete. Downloading, CurrentDownload and _downloadRequest are shared state that
 * CleanupAfterDownload and StopDownloading reset, and StopDownloading also halts every coroutine
 * on this component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Utils;
using Galvetix.Welnotra.Utils.Enumerable;
using Galvetix.Welnotra.Utils.Serialization;
using ICSharpCode.SharpZipLib;
using UnityEngine;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;
using File = System.IO.File;
using SearchOption = System.IO.SearchOption;

namespace Galvetix.Welnotra.Presentation.Components.Audio
{
    /// <summary>
    /// Manifest payload: the list of instruments plus indices into that list for the default
    /// desktop instrument and the default mobile instrument, which DefaultInstrument reads.
    /// </summary>
    public class InstrumentsDTO
    {
        public InstrumentDownloadDTO[] instruments;
        public int defaultDesktop;
        public int defaultMobile;

        public override bool Equals(object obj)
        {
            return obj is InstrumentsDTO dto && ReferenceEquals(obj, this) &&
                   instruments.SequenceEqual(dto.instruments) &&
                   defaultDesktop.Equals(dto.defaultDesktop) && defaultMobile == dto.defaultMobile;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the array's hash with both indices by multiplying by 397 and xoring;
                // the unchecked block lets overflow wrap instead of throwing.
                var hashCode = instruments != null ? instruments.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ defaultDesktop;
                hashCode = (hashCode * 397) ^ defaultMobile;
                return hashCode;
            }
        }
    }

    public partial class SamplerDownloader : PersistentGameObjectSingleton<SamplerDownloader>
    {
        private const string INSTRUMENTS_URL = "https://instruments.example:4223/instruments.json";
        /// <summary>
        /// Set in Start under persistentDataPath. Each download writes its zip here, and the folder
        /// is wiped and recreated around every download.
        /// </summary>
        private static string _tempPath = string.Empty;

        [SerializeField]
        private DownloadProgressBar progressBar;

        private UnityWebRequest _downloadRequest;

        /// <summary>
        /// Stays empty unless Start matched OSX, iOS or Windows. Directory.Exists on an empty
        /// string is false, so Instruments() then yields nothing.
        /// </summary>
        public static string InstrumentsPath { get; private set; } = string.Empty;
        public bool Downloading { get; private set; } = false;

        public InstrumentDownloadDTO CurrentDownload { get; private set; } = null;

        public float Progress => progressBar.Progress;
        public string ProgressText => progressBar.Text;

        public InstrumentsDTO Manifest { get; private set; } = null;


        public event Action<InstrumentDownloadDTO> DownloadComplete;
        public event Action<InstrumentsDTO> ManifestUpdatedEvent;

        private void Start()
        {
            // On Android the object destroys itself before any folder or manifest setup, so none
            // of the download flow runs there.
            if (App.Platform.Android)
            {
                Destroy(gameObject);
                return;
            }

            _tempPath = Path.Combine(Application.persistentDataPath, "SFZ_Instruments_Download");

            // A stored flag of 1 disables the sampler and persists SynthEnabled = false.
            if (PlayerPrefs.GetInt("Sampler/CrashedWhileLoadingInstrument", 0) == 1)
            {
                // Crashed as soon as the instrument was loaded, disable sampler
                Juce4Unity.Juce.DisableSampler();
                App.DbUtils.UpdatePDb(rep => { rep.SynthEnabled = false; }, false);
            }

            if (App.Platform.OSX || App.Platform.iOS)
            {
                var path = Path.Combine(Application.persistentDataPath, "SFZ_Instruments");
                Directory.CreateDirectory(path);
                InstrumentsPath = path;
            }

            if (App.Platform.Windows)
            {
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                    "SFZ_Instruments");
                Directory.CreateDirectory(path);
                InstrumentsPath = path;
            }

            progressBar.Text = string.Empty;
            progressBar.gameObject.SetActive(false);
            // The default instrument is requested only after the manifest resolves, because
            // DefaultInstrument reads Manifest; a failed fetch is only logged.
            UpdateManifest()
                .Then(() =>
                {
                    var defaultInstrument = DefaultInstrument();
                    if (defaultInstrument is not null) StartCoroutine(DownloadInstrument(defaultInstrument));
                })
                .Catch(Debug.LogWarning);
        }

        private void OnDestroy()
        {
            StopDownloading();
        }

        private IEnumerator OnApplicationPause(bool isPaused)
        {
            // On iOS, pausing aborts an active download. Resuming while idle restarts the default
            // instrument, and DownloadInstrument returns early if its files already exist.
            if ((App.Platform.iOS && Downloading) & isPaused)
            {
                StopDownloading();
            }else if (App.Platform.iOS && !Downloading && !isPaused)
            {
                var defaultInstrument = DefaultInstrument();
                if (defaultInstrument is not null) yield return DownloadInstrument(defaultInstrument);
            }
        }

        public InstrumentDownloadDTO DefaultInstrument()
        {
            // Returns null before any manifest has loaded; otherwise it indexes the list with the
            // desktop or the mobile default.
            return Manifest?.instruments[
                App.Platform.Desktop ? Manifest.defaultDesktop : Manifest.defaultMobile
            ];
        }

        public IEnumerable<string> Instruments()
        {
            if (Directory.Exists(InstrumentsPath))
            {
                // Both .sfz and .sf2 files anywhere under the folder count as installed. The
                // sequence is lazy, so callers that move files while iterating should copy it
                // first.
                return Directory.EnumerateFiles(InstrumentsPath, "*.sfz", SearchOption.AllDirectories)
                    .Concat(Directory.EnumerateFiles(InstrumentsPath, "*.sf2", SearchOption.AllDirectories));
            }

            return Enumerable.Empty<string>();
        }

        public void StartDownload(InstrumentDownloadDTO dto)
        {
            StartCoroutine(DownloadInstrument(dto));
        }

        public RSG.IPromise UpdateManifest()
        {
            return FetchManifest()
                .Then(newManifest =>
                {
                    // A manifest is stored, renamed against and announced only when it differs; on
                    // first load Manifest is null, so Equals returns false and the new one is
                    // taken.
                    if (!newManifest.Equals(Manifest))
                    {
                        Manifest = newManifest;
                        FixInstrumentNames();
                        ManifestUpdatedEvent?.Invoke(Manifest);
                    }
                });
        }

        /// <summary>
        /// Returns false instead of throwing on an IOException, so DownloadInstrument can stop
        /// before writing the zip.
        /// </summary>
        private static bool CleanTempFolder()
        {
            try
            {
                if (Directory.Exists(_tempPath))
                {
                    Directory.Delete(_tempPath, true);
                }

                Directory.CreateDirectory(_tempPath);
                return true;
            }
            catch (IOException e)
            {
                Debug.LogWarning(e);
                return false;
            }
        }

        /// <summary>
        /// The shared end step for both a finished and a failed transfer. Unlike StopDownloading,
        /// it neither stops coroutines nor aborts, and it leaves an empty temp folder behind
        /// instead of removing it.
        /// </summary>
        private void CleanupAfterDownload()
        {
            progressBar.EndProgress();
            progressBar.gameObject.SetActive(false);
            _downloadRequest?.Dispose();
            _downloadRequest = null;
            CleanTempFolder();
            Downloading = false;
            CurrentDownload = null;
        }

        private IEnumerator DownloadInstrument(InstrumentDownloadDTO dto)
        {
            // The match is by path suffix: a manifest name of Piano.sfz counts as downloaded when
            // any listed path ends with it. StopDownloading here also ends every other coroutine
            // on this component.
            if (Instruments().Any(i => i.EndsWith(dto.name)))
            {
                Debug.LogWarning("already downloaded");
                StopDownloading();
                yield break;
            }

            if (Downloading)
            {
                Debug.LogWarning("Wait for previous download to complete");
                yield break;
            }

            // Setting these before the first yield is what makes the Downloading check above block
            // a second download, including while unzipping.
            CurrentDownload = dto;
            Downloading = true;

            if (!CleanTempFolder())
            {
                StopDownloading();
                yield break;
            }

            // dto.name comes from the manifest, so IsWithinFolder rejects names whose resolved
            // path leaves the temp folder, for example ones with .. segments.
            var zipPath = Path.Combine(_tempPath, dto.name + ".zip");
            if (!IsWithinFolder(_tempPath, zipPath))
            {
                Debug.LogWarning("Invalid instrument name: " + dto.name);
                StopDownloading();
                yield break;
            }

            progressBar.gameObject.SetActive(true);
            progressBar.StartProgress();

            _downloadRequest = UnityWebRequest.Get(dto.url);
            // DownloadHandlerFile writes the response body straight to zipPath rather than
            // buffering it in memory.
            _downloadRequest.downloadHandler = new DownloadHandlerFile(zipPath);
            _downloadRequest.SendWebRequest();

            // Each pass yields a frame first and then refreshes the display. The loop ends when
            // the request finishes, reports an error or has been cleared.
            while (_downloadRequest is not null && !_downloadRequest.isDone && string.IsNullOrEmpty(_downloadRequest.error))
            {
                yield return null;

                // A missing or non-numeric Content-Length leaves totalSize at 0, shown as 0 mb.
                // Sizes scale by 1e-6 with F0, so 12,400,000 bytes reads 12 mb, and the name is
                // cut to its first 30 characters.
                long.TryParse(_downloadRequest.GetResponseHeader("Content-Length"), out var totalSize);
                progressBar.Text = string.Format(
                    "{0}... \n{1:F0} mb / {2:F0} mb",
                    dto.name.Substring(0, System.Math.Min(30, dto.name.Length) - 0),
                    _downloadRequest.downloadedBytes * 1e-6f,
                    totalSize * 1e-6f
                );
                progressBar.Progress = _downloadRequest.downloadProgress;
            }

            // The property pattern is false for a null request as well as for any non-success
            // result; both cases take the cleanup branch.
            if (_downloadRequest is { result: UnityWebRequest.Result.Success })
            {
                progressBar.Text = "Extracting\nFiles...";
                // Unzipping is asynchronous. Cleanup and DownloadComplete go through
                // FinallyOnMainThread because they touch the progress bar, and Downloading stays
                // true until then.
                ZipUtility.Unzip(zipPath, InstrumentsPath).Then(FixInstrumentNames)
                    .FinallyOnMainThread(() =>
                    {
                        CleanupAfterDownload();
                        DownloadComplete?.Invoke(dto);
                    });
            }
            else
            {
                CleanupAfterDownload();
            }
        }

        /// <summary>
        /// Renames each installed file whose file name equals an instrument's oldName to that
        /// instrument's name in the same folder. ToArray keeps the moves from disturbing the
        /// enumeration, and Manifest must be non-null here.
        /// </summary>
        private void FixInstrumentNames()
        {
            foreach (var path in Instruments().ToArray())
            {
                var file = Path.GetFileName(path);

                var i = Manifest.instruments.FindIndex(i => string.Equals(file, i.oldName));
                if (i > -1)
                {
                    var directory = Path.GetDirectoryName(path);
                    var target = Path.Combine(directory, Manifest.instruments[i].name);
                    if (!IsWithinFolder(InstrumentsPath, target))
                    {
                        Debug.LogWarning("Invalid instrument name: " + Manifest.instruments[i].name);
                        continue;
                    }

                    File.Move(path, target);
                }
            }
        }

        /// <summary>
        /// Adds a trailing separator so that sibling folders fail the prefix check. Example: with
        /// base /data/tmp the root is /data/tmp/, /data/tmp/a.zip passes, and both /data/tmpx/a.zip
        /// and /data/tmp/../a.zip, which resolves to /data/a.zip, fail.
        /// </summary>
        private static bool IsWithinFolder(string baseFolder, string path)
        {
            var root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
        }

        /// <summary>
        /// Turns a coroutine GET into callbacks: fail receives an Exception carrying request.error
        /// and ok receives the response text. The using declaration disposes the request when the
        /// coroutine ends.
        /// </summary>
        private IEnumerator GetRequest(string url, Action<string> ok, Action<Exception> fail)
        {
            using var request = new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET);
            request.downloadHandler = new DownloadHandlerBuffer();
            yield return request.SendWebRequest();
            if (request.result != UnityWebRequest.Result.Success) fail(new Exception(request.error));
            else ok(request.downloadHandler.text);
        }

        /// <summary>
        /// Unlike CleanupAfterDownload, this halts every coroutine on this component and aborts the
        /// request before disposing it. It then deletes the temp folder without recreating it and
        /// clears the label.
        /// </summary>
        private void StopDownloading()
        {
            StopAllCoroutines();
            _downloadRequest?.Abort();
            _downloadRequest?.Dispose();
            _downloadRequest = null;

            try
            {
                if (Directory.Exists(_tempPath))
                {
                    Directory.Delete(_tempPath, true);
                }
            }
            catch (IOException e)
            {
                Debug.LogWarning(e);
            }

            progressBar.EndProgress();
            progressBar.Text = string.Empty;
            progressBar.gameObject.SetActive(false);
            Downloading = false;
            CurrentDownload = null;
        }
    }
}
