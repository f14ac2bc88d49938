/*
 * Passes each call straight to UnityEngine.Debug at the matching level; exception overloads hand
 * Debug the exception object rather than its text, and Log(Exception) logs at the plain info
 * level.
 */
using System;
using UnityEngine;

namespace Galvetix.Welnotra.App.Logging
{
    public class UnityLogger : ILogger
    {
        public void Log(string s)
        {
            Debug.Log(s);
        }

        public void LogWarning(string s)
        {
            Debug.LogWarning(s);
        }

        public void Log(Exception e)
        {
            Debug.Log(e);
        }

        public void LogError(Exception e)
        {
            Debug.LogError(e);
        }

        public void LogWarning(Exception e)
        {
            Debug.LogWarning(e);
        }

        public void LogError(string s)
        {
            Debug.LogError(s);
        }
    }
}
