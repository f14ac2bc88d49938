/*
 * Runs a startup update check for desktop builds: it fetches a plain-text key/value manifest,
 * compares its version with the running one, and either continues into the game or asks the user
 * whether to update. Data flows from FetchManifest through a chain of promises that download the
 * platform's package (and on Windows a separate updater executable), start an installer process
 * and then quit. Network work runs in coroutines on this component, wrapped in promises, and UI
 * changes are moved back to the main thread. A failure, or any error logged during the process,
 * shows a message for three seconds and then loads the game anyway.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Presentation.Components;
using Galvetix.Welnotra.Utils.MathE;
using Galvetix.Welnotra.Utils.Serialization;
using ICSharpCode.SharpZipLib;
using RSG;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Application = UnityEngine.Application;
using Debug = UnityEngine.Debug;
using Process = System.Diagnostics.Process;

namespace Galvetix.Welnotra.Presentation.Server {
    public class WelnotraUpdater : MonoBehaviour {
        private const string MANIFEST_URL = "https://updates.example:4223/manifest3.txt";
        [SerializeField] private GameObject loadingSpinner;
        [SerializeField] private TMP_Text loadingSpinnerText;
        [SerializeField] private TMP_Text from;
        [SerializeField] private TMP_Text to;
        [SerializeField] private TMP_Text progress;
        [SerializeField] private TMP_Text bps;
        [SerializeField] private ProgressBar progressBar;
        [SerializeField] private TMP_Text error;
        [SerializeField] private GameObject buttonContainer;
        [SerializeField] private Button updateButton;
        [SerializeField] private Button skipUpdateButton;

        private void Start() {
            Application.targetFrameRate = 30;
            UnityEngine.Profiling.Profiler.maxUsedMemory = 8192 * 1000;
            Debug.Log("Welnotra Version " + Application.version);

            // Subscribed before the check begins, so any error or exception logged from here on
            // replaces the updater screen with the error view.
            Application.logMessageReceived += OnLogMessageReceived;

            bps.text = "";
            progressBar.gameObject.SetActive(false);
            error.gameObject.SetActive(false);
            buttonContainer.SetActive(false);

            // The editor and non-desktop platforms skip the update check entirely and go straight
            // to the game.
            if (Platform.IsEditor || !Platform.Desktop) {
                PresentationUtils.LoadGameEntryAsync();
                return;
            }

            CheckForUpdates();
        }

        private void OnDestroy() {
            StopAllCoroutines();
            Application.logMessageReceived -= OnLogMessageReceived;
        }

        /// <summary>
        /// Shows the current and offered versions, then waits for one of the two buttons; the
        /// promise resolves true only when the input result is Confirm.
        /// </summary>
        private IPromise<bool> AskToUpdate(ManifestData manifest) {
            Juce4Unity.ThreadManager.RunOnMainThread(() => {
                loadingSpinner.gameObject.SetActive(false);
                buttonContainer.SetActive(true);
                from.text = Application.version;
                to.text = manifest.Version;

                var currentVersion = Application.version.ParseVersion();
                // The skip button is hidden when the running version is below any version listed
                // as required, so the user can only choose to update.
                skipUpdateButton.gameObject.SetActive(!manifest.RequiredVersions
                                                               .Any(requiredVersion => currentVersion < requiredVersion));
            });

            return this.YieldForInput(updateButton.onClick, skipUpdateButton.onClick)
                       .Then(result => result == WindowInputResult.Confirm);
        }

        private void CheckForUpdates() {
            // Separators are normalised so the path matches the Path.Combine results built from it
            // and passed to the updater process.
            var dataPath = Application.persistentDataPath.Replace('/', Path.DirectorySeparatorChar);
            Debug.Log(dataPath ?? "");
            Debug.Log("Fetching manifest...");

            FetchManifest().ThenOnMainThread(manifest => {
                Debug.Log(manifest.WriteJson());
                // No update is offered while maintenance is flagged or when the version strings
                // match exactly; any other difference, including an older manifest version, counts
                // as an update.
                if (manifest.Maintenance || Application.version == manifest.Version) {
                    PresentationUtils.LoadGameEntryAsync();
                    return;
                }

                // The Updates folder is wiped and recreated before the user is even asked, so
                // leftovers from an earlier attempt are always gone.
                var downloadsPath = CleanupDownloadDirectory(dataPath);
                var updateFile = Platform.Windows ? manifest.WindowsFile : manifest.OSXFile;
                var remoteFileUrl = Platform.Windows ? manifest.Windows : manifest.OSX;
                var extractedPath = Path.Combine(downloadsPath, updateFile);
                var updaterPath = Path.Combine(downloadsPath, "welnotra_windows_updater.exe");

                // Declining is turned into a rejection carrying a marker message, which skips
                // every later step and is recognised in the catch below.
                AskToUpdate(manifest)
                    .Then(update => (IPromise)(update
                        ? DownloadUpdate(remoteFileUrl, extractedPath)
                        : Promise.Rejected(new Exception("User skipped update"))))
                    .Then(() => Platform.Windows
                        ? DownloadUpdate(manifest.WindowsUpdater, updaterPath)
                        : Promise.Resolved())
                    .ThenOnMainThread(() => {
                        // Windows extracts the archive and hands off to the external updater;
                        // macOS opens the downloaded package directly and resolves at once.
                        if (Platform.Windows) {
                            return RunWindowsUpdate(dataPath, extractedPath, updaterPath);
                        }

                        RunMacUpdate(extractedPath);
                        return Promise.Resolved();
                    })
                    .ThenOnMainThread(() => StartCoroutine(RestartWelnotra()))
                    .CatchOnMainThread(e => {
                        // Matching on the exact text separates a user who skipped from a real
                        // failure: skipping goes to the game with no error screen.
                        if (e.Message == "User skipped update") {
                            PresentationUtils.LoadGameEntryAsync();
                            return;
                        }

                        Debug.LogWarning(e);
                        StartCoroutine(HandleError(e.Message));
                    });
            }).CatchOnMainThread(e => {
                Debug.LogWarning(e);
                StartCoroutine(HandleError(e.Message));
            });
        }

        /// <summary>
        /// Returns dataPath plus "Updates", deleting any existing folder with its contents first so
        /// each run starts from an empty directory.
        /// </summary>
        private string CleanupDownloadDirectory(string dataPath) {
            var downloadsPath = Path.Combine(dataPath, "Updates");

            if (Directory.Exists(downloadsPath)) {
                Directory.Delete(downloadsPath, true);
            }

            Directory.CreateDirectory(downloadsPath);

            return downloadsPath;
        }

        /// <summary>
        /// The request is not yielded on directly; instead the loop polls it once per frame so the
        /// progress bar and speed text can update while the file is written straight to filePath.
        /// </summary>
        private IEnumerator DownloadFile(string url, string filePath, Action ok, Action<Exception> fail) {
            using var www = new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET,
                new DownloadHandlerFile(filePath), null);
            www.SendWebRequest();

            ulong lastBytesReceived = 0;
            var timer = 0.0f;
            var lerpedBytesPerSecond = 0.0f;
            progressBar.gameObject.SetActive(true);
            progress.gameObject.SetActive(true);
            
            Debug.Log("Waiting for Download");
            while (!www.isDone) {
                yield return null;
                timer += Time.deltaTime;
                // Speed is sampled every half second; subtracting 0.5 instead of zeroing keeps the
                // leftover time so samples do not drift.
                if (timer > 0.5f) {
                    timer -= 0.5f;
                    var bytesReceived = www.downloadedBytes;
                    // Bytes in half a second, times 2 and times one millionth, gives megabytes per
                    // second: 1,500,000 new bytes becomes 3.0, and easing from a previous 1.0 with
                    // factor 0.5 shows 2.0.
                    var bytesPerSecond = (bytesReceived - lastBytesReceived) * 2f * 0.000001f;
                    lastBytesReceived = bytesReceived;
                    lerpedBytesPerSecond = Mathf.Lerp(lerpedBytesPerSecond, bytesPerSecond, 0.5f);
                }

                // If the header is missing or not a number, TryParse leaves totalBytes at 0 and
                // the total shows as 0.0 mb.
                long.TryParse(www.GetResponseHeader("Content-Length"), out var totalBytes);
                progressBar.Current = www.downloadProgress;
                progress.text = $"{www.downloadedBytes * 0.000001f:F1} mb / {totalBytes * 0.000001f:F1} mb";
                // Below one megabyte per second the rate is shown in kilobytes, so 0.42 appears as
                // "420 kb/s" and 2.35 as "2.4 mb/s".
                bps.text = lerpedBytesPerSecond < 1.0f 
                    ? $"{lerpedBytesPerSecond * 1000:0} kb/s"
                    : $"{lerpedBytesPerSecond:F1} mb/s";
            }

            Debug.Log("Download done");
            bps.text = "";
            progressBar.gameObject.SetActive(false);
            progress.gameObject.SetActive(false);

            // The progress UI is hidden before either callback runs, whether the request succeeded
            // or not.
            if (www.result != UnityWebRequest.Result.Success) {
                fail(new Exception(www.error));
            }
            else {
                ok();
            }
        }

        /// <summary>
        /// Wraps the download coroutine in a promise; if the coroutine is stopped before finishing,
        /// neither callback runs and the promise stays pending.
        /// </summary>
        private IPromise DownloadUpdate(string url, string filePath) {
            var promise = new Promise();
            StartCoroutine(DownloadFile(url, filePath, promise.Resolve, promise.Reject));
            return promise;
        }

        private class ManifestData {
            /// <summary>
            /// Windows and OSX hold the package URLs, while WindowsFile and OSXFile are the local
            /// file names used inside the Updates folder.
            /// </summary>
            public ManifestData(bool maintenance, string version, string windows, string osx, string windowsFile,
                                string osxFile, string windowsUpdater, string requiredVersions) {
                Maintenance = maintenance;
                Version = version;
                Windows = windows;
                OSX = osx;
                WindowsFile = windowsFile;
                OSXFile = osxFile;
                WindowsUpdater = windowsUpdater;
                // REQUIRED is a comma-separated list, so "1.0.0,1.2.0" yields two parsed versions.
                RequiredVersions = requiredVersions.Split(',')
                                                   .Select(it => it.ParseVersion())
                                                   .ToArray();
            }

            public bool Maintenance { get; }
            public string Version { get; }
            public string Windows { get; }
            public string WindowsFile { get; }
            public string WindowsUpdater { get; }
            public string OSX { get; }
            public string OSXFile { get; }
            public int[] RequiredVersions { get; }
        }

        /// <summary>
        /// Waits for a plain GET with a 10 second timeout and passes the response body as text to
        /// ok, or the request's error text to fail.
        /// </summary>
        private IEnumerator GetRequest(string url, Action<string> ok, Action<Exception> fail) {
            using var www = new UnityWebRequest(url, "GET") {
                downloadHandler = new DownloadHandlerBuffer(),
                timeout = 10
            };
            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success) {
                fail(new Exception(www.error));
            }
            else {
                ok(www.downloadHandler.text);
            }
        }

        private IEnumerator HandleError(string message) {
            buttonContainer.SetActive(false);
            loadingSpinner.SetActive(false);
            progressBar.gameObject.SetActive(false);
            error.gameObject.SetActive(true);
            // With a message this reads "An error occured while updating: <message>"; with none it
            // ends in "... " instead.
            error.text = "An error occured while updating" + (string.IsNullOrEmpty(message) ? "..." : ":") + " " + message;
            yield return new WaitForSeconds(3f);
            PresentationUtils.LoadGameEntryAsync();
        }

        private void OnLogMessageReceived(string condition, string stacktrace, LogType type) {
            if (Platform.IsEditor) return;
            // Errors and exceptions stop every coroutine on this component, including downloads
            // and a pending restart, then show the error view and report the combined log if a
            // server instance exists.
            if (type == LogType.Exception || type == LogType.Error) {
                StopAllCoroutines();
                StartCoroutine(HandleError(condition));
                var messages = AllLogMessages.Instance.Combine();
                
                if (CymasphereServer.Instance != null) {
                    CymasphereServer.Instance.ReportError(condition, stacktrace, type, messages ?? string.Empty);
                }
            }
        }

        private IPromise<ManifestData> FetchManifest() {
            var promise = new Promise<ManifestData>();
            StartCoroutine(GetRequest(MANIFEST_URL, data => {
                try {
                    // Each line "KEY: value" becomes one entry, with the key up to the first colon
                    // and leading spaces dropped from the value. A repeated key or a missing
                    // required key throws here and rejects the promise.
                    var values = new Regex(@"^(.+?):\s*(.+?)$", RegexOptions.Multiline)
                                 .Matches(data)
                                 .ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
                    // Any MAINTENANCE value other than exactly "0" turns maintenance on.
                    var manifestData = new ManifestData(values["MAINTENANCE"] != "0", values["VERSION"],
                        values["WINDOWS"], values["OSX"], values["WINDOWS_FILE"], values["OSX_FILE"],
                        values["WINDOWS_UPDATER"], values["REQUIRED"]);
                    promise.Resolve(manifestData);
                }
                catch (Exception exc) {
                    promise.Reject(exc);
                }
            }, promise.Reject));
            return promise;
        }

        private IEnumerator RestartWelnotra() {
            loadingSpinnerText.text = "Restarting Welnotra";
            // The short delay lets the restart text show before the application quits and the
            // launched installer or updater takes over.
            yield return new WaitForSeconds(0.5f);
            Application.Quit();
        }

        private static void RunMacUpdate(string pkgPath) {
            var installerProc = new Process {
                StartInfo = {
                    FileName = pkgPath
                }
            };
            installerProc.Start();
        }

        private IPromise RunWindowsUpdate(string workingDir, string downloadedZipPath, string updaterPath) {
            loadingSpinner.SetActive(true);
            loadingSpinnerText.text = "Extracting files";

            // The archive is extracted beside itself into a folder named after it, so
            // "Updates/app.zip" goes into "Updates/app".
            var downloadDirectory = Path.GetDirectoryName(downloadedZipPath);
            var zipName = Path.GetFileNameWithoutExtension(downloadedZipPath);
            var zipContentPath = Path.Combine(downloadDirectory, zipName);

            return ZipUtility.Unzip(downloadedZipPath, zipContentPath).Then(() => {
                // In a standalone player dataPath is the data folder next to the executable, so
                // its parent is the install folder passed to the updater.
                var cymPath = Path.GetDirectoryName(Application.dataPath);
                var zipFileInExtract = zipContentPath;
                // The updater receives the current process name, the extracted folder and the
                // install folder, with both paths quoted to survive spaces.
                var args = Process.GetCurrentProcess().ProcessName + " \"" + zipFileInExtract + "\" \"" +
                           cymPath + "\"";
                Debug.Log("Running " + updaterPath + " " + args);
                var process = new Process {
                    StartInfo = {
                        WorkingDirectory = workingDir,
                        CreateNoWindow = true,
                        UseShellExecute = true,
                        FileName = updaterPath,
                        Arguments = args
                    }
                };
                process.Start();
            });
        }
    }
}
