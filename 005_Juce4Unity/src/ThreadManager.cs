/*
 * Provides two ways to run actions: on Unity's main thread at a following frame, and serialized
 * per lock object on whichever thread arrives first. Initialize creates one persistent instance
 * before the first scene loads. RunOnMainThread enqueues onto that instance under its lock, and
 * Update swaps the queue out and runs each action with its completion callback. LockQueue keeps
 * one queue and one running flag per key; the caller that finds the flag clear drains the queue,
 * while callers arriving during a drain only enqueue and return.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Juce4Unity
{
    public class ThreadManager : MonoBehaviour
    {
        /// <summary>
        /// Set by Initialize before the first scene loads; RunOnMainThread relies on it being set.
        /// </summary>
        private static ThreadManager _instance = null;

        private Queue<(Action, Action)> _mainThreadActions = new Queue<(Action, Action)>();

        private readonly object _mainThreadLock = new object();

        private static readonly Dictionary<object, Queue<(Action, Action)>> _lockQueue = new Dictionary<object, Queue<(Action, Action)>>();
        private static readonly Dictionary<object, bool> _lockQueueRunning = new Dictionary<object, bool>();

        void Update()
        {
            // The count is read without the lock as a quick exit; an action enqueued just after
            // this check runs on a later frame.
            if(_mainThreadActions.Count == 0)
            {
                return;
            }
            Queue<(Action, Action)> queue;
            lock (_mainThreadLock)
            {
                queue = _mainThreadActions;
                // Swapping in a fresh queue lets the lock be released before any action runs, so
                // actions that call RunOnMainThread queue work for the next frame instead of
                // blocking or extending this loop.
                _mainThreadActions = new Queue<(Action, Action)>();
            }

            while (queue.Count > 0)
            {
                var (action, onComplete) = queue.Dequeue();
                try
                {
                    action();
                    onComplete?.Invoke();
                }
                catch (Exception e)
                {
                    // A throwing action is logged and its onComplete is skipped; the remaining
                    // actions still run.
                    Debug.LogException(e);
                }
            }
        }

        public static void RunOnMainThread( Action action, Action onComplete = null )
        {
            lock( _instance._mainThreadLock )
            {
                _instance._mainThreadActions.Enqueue((action, onComplete));
            }
        }

        public static void LockQueue(object lockObject, Action action, Action onComplete = null)
        {
            Queue<(Action, Action)> queue;
            lock (_lockQueue)
            {
                if (!_lockQueue.ContainsKey(lockObject))
                {
                    _lockQueue.Add(lockObject, new Queue<(Action, Action)>());
                }
                queue = _lockQueue[lockObject];
            }
            lock (queue)
            {
                queue.Enqueue((action, onComplete));
            }
            lock (_lockQueueRunning)
            {
                if (_lockQueueRunning.ContainsKey(lockObject) &&
                    _lockQueueRunning[lockObject])
                {
                    return;
                }
                // Claiming the flag makes this caller the one that drains. For example, while
                // thread A drains key K, thread B's LockQueue(K, ...) only enqueues and returns,
                // and A later runs B's action on A's thread.
                _lockQueueRunning[lockObject] = true;
            }
            while (true)
            {
                // The action runs while the queue's lock is held, so another thread enqueuing on
                // the same key waits until it finishes.
                lock (queue)
                {
                    if (queue.Count == 0)
                    {
                        lock (_lockQueueRunning)
                        {
                            _lockQueueRunning[lockObject] = false;
                        }
                        break;
                    }
                    var (actionToRun, onCompleteToDo) = queue.Dequeue();
                    try
                    {
                        actionToRun();
                        onCompleteToDo?.Invoke();
                    }
                    catch
                    {
                        // Clearing the flag before rethrowing lets the next LockQueue call on this
                        // key drain whatever remains.
                        lock (_lockQueueRunning)
                        {
                            _lockQueueRunning[lockObject] = false;
                        }
                        throw;
                    }
                }
            }
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void Initialize()
        {
            _instance = new GameObject("ThreadManager").AddComponent<ThreadManager>();
            DontDestroyOnLoad(_instance.gameObject);
        }
    }
}
