using System;
using UnityEngine;

namespace Galvetix.Welnotra.App.Logging
{
	/// <summary>
	/// Persistent singleton that sends every log both to the on-screen toast logger and to the
	/// Unity console.
	/// </summary>
	public class CLogger : PersistentGameObjectSingleton<CLogger>, ILogger
    {
        [SerializeField] private ToastLogger toastLogger;

        private ILogger _logger;

        /// <summary>
        /// _logger is assigned in Start, so any log call made before Start runs finds it null.
        /// </summary>
        private void Start()
        {
            _logger = new LogGroup(
                toastLogger,
                new UnityLogger()
                );
        }

        public void Log(string s)
        {
            _logger.Log(s);
        }

        public void LogWarning(string s)
        {
            _logger.LogWarning(s);
        }

        /// <summary>
        /// Exceptions are turned into strings here, so the inner loggers only receive their string
        /// overloads.
        /// </summary>
        public void Log(Exception e)
        {
            Log(e.ToString());
        }

        public void LogError(Exception e)
        {
            LogError(e.ToString());
        }

        public void LogWarning(Exception e)
        {
            LogWarning(e.ToString());
        }

        public void LogError(string s)
        {
            _logger.LogError(s);
        }
    }
}
