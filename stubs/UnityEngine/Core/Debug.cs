// Stands in for UnityEngine.Debug: writes to the console and raises Application.logMessageReceived
// (on the main thread; a message logged on another thread is raised at the next frame).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        private static readonly Queue<(string, string, LogType)> _fromOtherThreads = new Queue<(string, string, LogType)>();

        public static void Log(object message) => Write(LogType.Log, message);
        /// <summary>
        /// In this stub, the context object is ignored. Unity attaches it to the log entry so the
        /// editor can select that object.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);

        private static void Write(LogType type, object message, string stackTrace = null)
        {
            var text = message?.ToString() ?? "Null";
            // In this stub, a plain Log gets an empty stack trace. Unity, at its default settings,
            // passes a script stack trace to log handlers for every log type.
            stackTrace ??= type == LogType.Log ? "" : Environment.StackTrace;
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.RaiseThreaded(text, stackTrace, type);
            if (Environment.CurrentManagedThreadId == EngineLoop.mainThreadId)
                Application.Raise(text, stackTrace, type);
            else
                lock (_fromOtherThreads) _fromOtherThreads.Enqueue((text, stackTrace, type));
        }

        internal static void FlushOtherThreads()
        {
            while (true)
            {
                (string, string, LogType) m;
                lock (_fromOtherThreads)
                {
                    if (_fromOtherThreads.Count == 0) return;
                    m = _fromOtherThreads.Dequeue();
                }
                Application.Raise(m.Item1, m.Item2, m.Item3);
            }
        }

        internal static void Clear()
        {
            lock (_fromOtherThreads) _fromOtherThreads.Clear();
        }
    }
}
