/*
 * Shows log messages one at a time as an on-screen toast, each for two seconds, with a counter
 * when the same text repeats. Log calls hand their work to ThreadManager.RunOnMainThread, which
 * either merges a duplicate into _messageCount or appends the message to _messages. Three
 * coroutines started in Awake do the display: ShowMessages pops and shows the next message,
 * Countdown drains _displayTimer, and ShowCount keeps the repeat counter in step. Finishing or
 * dismissing a toast restarts all three.
 */
using System.Collections;
using System.Collections.Generic;
using Juce4Unity;
using TMPro;
using UnityEngine;

namespace Galvetix.Welnotra.App.Logging
{
    public class ToastLogger : MonoBehaviour, ILogger
    {
        private enum LogType
        {
            Normal,
            Warning,
            Error
        }

        [SerializeField] private GameObject toastObject;
        [SerializeField] private TMP_Text toastValue;
        
        [SerializeField] private GameObject toastCountObject;
        [SerializeField] private TMP_Text toastCountText;

        /// <summary>
        /// Repeat count per message text; entries are set to 0 when their toast hides but are never
        /// removed.
        /// </summary>
        private readonly Dictionary<string, int> _messageCount = new Dictionary<string, int>();
        private readonly Queue<LogMessage> _messages = new Queue<LogMessage>();

        /// <summary>
        /// Toast on screen now, or null between toasts; duplicate detection and the counter both
        /// key off its text.
        /// </summary>
        private LogMessage? _activeMessage;
        /// <summary>
        /// Seconds left on the active toast; a new toast or a repeat of it sets this to 2.
        /// </summary>
        private float _displayTimer;
        
        private void Awake()
        {
            toastObject.SetActive(false);
            
            StartCoroutine(ShowMessages());
            StartCoroutine(ShowCount());
            StartCoroutine(Countdown());
        }

        private void OnDestroy()
        {
            StopAllCoroutines();
        }

        public void Log(string s)
        {
            QueueLogMessage(LogType.Normal, s);
        }

        public void LogWarning(string s)
        {
            QueueLogMessage(LogType.Warning, s);
        }

        public void Log(System.Exception e)
        {
            Log(e.ToString());
        }

        public void LogError(System.Exception e)
        {
            LogError(e.ToString());
        }

        public void LogWarning(System.Exception e)
        {
            LogWarning(e.ToString());
        }

        public void LogError(string s)
        {
            QueueLogMessage(LogType.Error, s);
        }

        /// <summary>
        /// Stopping every coroutine also drops the ShowMessages that was waiting on the old toast's
        /// timer; the fresh ShowMessages runs to its first yield at once and shows the next queued
        /// message if there is one.
        /// </summary>
        public void DismissActiveToast()
        {
            HideToast();
            StopAllCoroutines();
            StartCoroutine(ShowMessages());
            StartCoroutine(ShowCount());
            StartCoroutine(Countdown());
        }

        private IEnumerator Countdown()
        {
            while (true)
            {
                if (_displayTimer < 0f)
                {
                    yield return null;
                    continue;
                }

                _displayTimer -= Time.deltaTime;
                yield return null;
            }
        }

        private void HideToast()
        {
            if (!_activeMessage.HasValue)
            {
                return;
            }

            toastObject.SetActive(false);
            _messageCount[_activeMessage.Value.Value] = 0;
            _activeMessage = null;
        }

        private void IncrementCount(string s)
        {
            if (_messageCount.ContainsKey(s))
            {
                _messageCount[s]++;
            }
            else
            {
                _messageCount[s] = 1;
            }
        }

        private void QueueLogMessage(LogType type, string s)
        {
            ThreadManager.RunOnMainThread(() =>
            {
                // Messages match by text only, so a warning and an error with the same text share
                // one toast and one count.
                if (!TryIncrementCount(s))
                {
                    _messages.Enqueue(new LogMessage(type, s));
                }
            });
        }

        private IEnumerator ShowCount()
        {
            while (true)
            {
                toastCountObject.SetActive(false);
                // Waits until the active toast's text has been seen at least twice. While the
                // count holds, the object is hidden and shown again in the same frame, so it stays
                // visible and its number is refreshed every frame.
                while (!_activeMessage.HasValue || _messageCount[_activeMessage.Value.Value] < 2)
                {
                    yield return null;
                }

                toastCountObject.SetActive(true);
                toastCountText.text = _messageCount[_activeMessage.Value.Value].ToString();
                yield return null;
            }
        }
        
        private IEnumerator ShowMessages()
        {
            while (true)
            {
                if (_messages.Count == 0)
                {
                    yield return null;
                    continue;
                }
            
                ShowNextToast();
                // Repeats of the active message set _displayTimer back to 2, so this wait
                // stretches while duplicates keep arriving.
                yield return new WaitWhile(() => _displayTimer > 0f);
                // Called from inside this coroutine. It starts a fresh one, and this one ends
                // here.
                DismissActiveToast();
                yield break;
            }
        }
        
        private void ShowNextToast()
        {
            _activeMessage = _messages.Dequeue();
            toastObject.SetActive(true);
            toastValue.text = _activeMessage?.Value;
            _displayTimer = 2f;
        }

        private bool TryIncrementCount(string s)
        {
            // Example: with "Disconnected" on screen, two more "Disconnected" logs raise its count
            // to 3, restart its two seconds and show 3 in the counter, without queueing anything.
            if (s == _activeMessage?.Value)
            {
                IncrementCount(s);
                _displayTimer = 2f;
                return true;
            }
            
            // A duplicate of a queued message is counted but not enqueued again, so that message
            // opens with its counter already showing.
            foreach (LogMessage item in _messages)
            {
                if (item.Value == s)
                {
                    IncrementCount(s);
                    return true;
                }
            }

            _messageCount[s] = 1;
            return false;
        }

        private readonly struct LogMessage
        {
            public readonly LogType Type;
            public readonly string Value;

            public LogMessage(LogType type, string value)
            {
                Type = type;
                Value = value;
            }
        }
    }
}
