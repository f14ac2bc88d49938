/*
 * Composite logger that repeats each call, with the same arguments, on every logger it was built
 * with, in the order they were passed. The params array is copied into a list, so changing that
 * array later leaves the group unchanged. With no loggers every call does nothing, and a logger
 * that throws stops the call before the loggers after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galvetix.Welnotra.App.Logging
{
    public class LogGroup : ILogger
    {
        private readonly List<ILogger> _loggers;

        public LogGroup(params ILogger[] loggers)
        {
            _loggers = loggers.ToList();
        }
        
        public void Log(string s)
        {
            foreach (var logger in _loggers)
            {
                logger.Log(s);
            }
        }

        public void LogWarning(string s)
        {
            foreach (var logger in _loggers)
            {
                logger.LogWarning(s);
            }
        }

        public void Log(Exception e)
        {
            foreach (var logger in _loggers)
            {
                logger.Log(e);
            }
        }

        public void LogError(Exception e)
        {
            foreach (var logger in _loggers)
            {
                logger.LogError(e);
            }
        }

        public void LogWarning(Exception e)
        {
            foreach (var logger in _loggers)
            {
                logger.LogWarning(e);
            }
        }

        public void LogError(string s)
        {
            foreach (var logger in _loggers)
            {
                logger.LogError(s);
            }
        }
    }
}
