// Stands in for UnityEngine.Application: the data folder (named by the WELNOTRA_DATA_PATH
// environment variable, else a folder in the temp directory), Quit(code) for the player's loop,
// the log events and the player's fixed facts.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        internal static void Raise(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

        internal static void RaiseThreaded(string condition, string stackTrace, LogType type) => logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);

        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("WELNOTRA_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "welnotra-data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>The player's own folder.</summary>
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");

        public static string version => "1.0.0";

        public static bool isPlaying => true;

        public static bool isEditor => false;

        public static bool genuine => true;

        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; }

        /// <summary>Nothing is opened: the URL is written to the log.</summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);

        public static void Quit() => Quit(0);

        /// <summary>Calls OnApplicationQuit on every behaviour and sets EngineLoop.QuitCode, which ends the player's loop.</summary>
        public static void Quit(int exitCode)
        {
            if (EngineLoop.QuitCode != null) return;
            EngineLoop.QuitCode = exitCode;
            foreach (var b in EngineLoop.behaviours.ToArray())
                if (!b.destroyed) LifeCycle.Call(b, "OnApplicationQuit");
        }

        internal static void ResetState()
        {
            logMessageReceived = null;
            logMessageReceivedThreaded = null;
            targetFrameRate = -1;
            runInBackground = false;
            Debug.Clear();
        }
    }
}
