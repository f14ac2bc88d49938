/*
 * Logger that forwards every call to a group holding the serialized ToastLogger and a UnityLogger,
 * so each message reaches both the on-screen toast and Unity's console. Exception overloads turn
 * the exception into its ToString text and send that down the string path, so both inner loggers
 * get the string form.
 */
using System;
using UnityEngine;

namespace Galvetix.Welnotra.App.Logging
{
	public class CLogger : PersistentGameObjectSingleton<CLogger>, ILogger
    {
        [SerializeField] private ToastLogger toastLogger;

        private ILogger _logger;

        /// <summary>
        /// _logger is created on first use, or in Start if nothing has logged before then.
        /// </summary>
        private void Start()
        {
            if (_logger != null) return;
            _logger = new LogGroup(
                toastLogger,
                new UnityLogger()
                );
        }

        /// <summary>
        /// Calling Start here instead of reading the field makes the order not matter: whichever
        /// comes first, a log call or Unity's Start, builds the group, and the guard in Start keeps
        /// it to a single build.
        /// </summary>
        private ILogger Inner
        {
            get
            {
                Start();
                return _logger;
            }
        }

        public void Log(string s)
        {
            Inner.Log(s);
        }

        public void LogWarning(string s)
        {
            Inner.LogWarning(s);
        }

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
            Inner.LogError(s);
        }
    }
}
