using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.App;
using UnityEngine;
using UnityEngine.Events;

namespace Galvetix.Welnotra.Presentation {
    /// <summary>
    /// Keeps every log message of the session, for the debug window and for error reports.
    /// </summary>
    public class AllLogMessages : PersistentGameObjectSingleton<AllLogMessages> {
        public class LogMessage {
            public string Condition { get; }
            public string Stacktrace { get; }
            public LogType Type { get; }

            public LogMessage(string condition, string stacktrace, LogType type) {
                Condition = condition;
                Stacktrace = stacktrace;
                Type = type;
            }
        }

        /// <summary>
        /// Also the lock for it, since error reports combine it from other threads.
        /// </summary>
        private readonly List<LogMessage> _messages = new List<LogMessage>();

        /// <summary>
        /// Raised after each new message, with this list.
        /// </summary>
        public UnityEvent<AllLogMessages> messageReceived = new UnityEvent<AllLogMessages>();

        public IReadOnlyList<LogMessage> Messages => _messages;

        private new void Awake() {
            base.Awake();
            // A duplicate is destroyed by the base and must not listen.
            if (Instance != this) return;
            Application.logMessageReceived += OnLogMessageReceived;
        }

        private void OnDestroy() {
            if (Instance != this) return;
            Application.logMessageReceived -= OnLogMessageReceived;
        }

        /// <summary>
        /// All messages in order, one per line with its type; stack traces are kept for all but
        /// plain logs.
        /// </summary>
        public string Combine() {
            lock (_messages) {
                return string.Join("\n", _messages.Select(m =>
                    m.Type == LogType.Log ? $"{m.Type}: {m.Condition}" : $"{m.Type}: {m.Condition}\n{m.Stacktrace}"));
            }
        }

        private void OnLogMessageReceived(string condition, string stacktrace, LogType type) {
            lock (_messages) {
                _messages.Add(new LogMessage(condition, stacktrace, type));
            }

            messageReceived.Invoke(this);
        }
    }
}
