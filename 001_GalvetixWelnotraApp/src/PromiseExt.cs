/*
 * Every Then overload chains onto the source promise and, once it resolves, builds a fresh
 * promise, schedules the action with ThreadManager.RunOnMainThread and settles that promise from
 * inside the scheduled call. Because the fresh promise is what the Then handler returns, anything
 * chained after it waits until the action has actually run, and an exception thrown by the action
 * becomes a rejection. If the source rejects, the handler and action are skipped and the rejection
 * passes through. The Catch and Finally overloads only schedule their action, and the two AsTask
 * methods turn a promise into a Task by polling.
 */
using System;
using System.Threading.Tasks;
using Juce4Unity;
using RSG;

namespace Galvetix.Welnotra.App
{
    /// <summary>
    /// Extensions that hop promise continuations onto the main thread through ThreadManager, so
    /// handlers can touch Unity objects.
    /// </summary>
    public static class PromiseExt
    {
        /// <summary>
        /// Unlike the Then overloads, no promise ties the result to the action: the handler
        /// finishes as soon as RunOnMainThread returns.
        /// </summary>
        public static IPromise CatchOnMainThread(this IPromise p, Action<Exception> action)
        {
            return p.Catch(e => ThreadManager.RunOnMainThread(() => action(e)));
        }

        public static IPromise CatchOnMainThread<T>(this IPromise<T> p, Action<Exception> action)
        {
            return p.Catch(e => ThreadManager.RunOnMainThread(() => action(e)));
        }

        /// <summary>
        /// As with CatchOnMainThread, the returned promise does not wait for the scheduled action.
        /// </summary>
        public static IPromise FinallyOnMainThread(this IPromise p, Action action)
        {
            return p.Finally(() => ThreadManager.RunOnMainThread(action));
        }

        /// <summary>
        /// The returned promise resolves after action runs on the main thread, or rejects with the
        /// exception action throws.
        /// </summary>
        public static IPromise ThenOnMainThread(this IPromise p, Action action)
        {
            return p.Then(() =>
            {
                // This promise, not the scheduling call, is what later handlers in the chain wait
                // on.
                var promise = new Promise();
                ThreadManager.RunOnMainThread(() =>
                {
                    try
                    {
                        action();
                        promise.Resolve();
                    }
                    catch (Exception ex)
                    {
                        promise.Reject(ex);
                    }
                });
                return promise;
            });
        }

        /// <summary>
        /// Same as the untyped overload; the resolved value of p is discarded.
        /// </summary>
        public static IPromise ThenOnMainThread<T>(this IPromise<T> p, Action action)
        {
            return p.Then(_ =>
            {
                var promise = new Promise();
                ThreadManager.RunOnMainThread(() =>
                {
                    try
                    {
                        action();
                        promise.Resolve();
                    }
                    catch (Exception ex)
                    {
                        promise.Reject(ex);
                    }
                });
                return promise;
            });
        }

        /// <summary>
        /// Passes p's resolved value to action on the main thread; the returned promise carries no
        /// value.
        /// </summary>
        public static IPromise ThenOnMainThread<T>(this IPromise<T> p, Action<T> action)
        {
            return p.Then(t =>
            {
                var promise = new Promise();
                ThreadManager.RunOnMainThread(() =>
                {
                    try
                    {
                        action(t);
                        promise.Resolve();
                    }
                    catch (Exception ex)
                    {
                        promise.Reject(ex);
                    }
                });
                return promise;
            });
        }

        /// <summary>
        /// The outer promise settles when the promise returned by the action does.
        /// </summary>
        public static IPromise ThenOnMainThread(this IPromise p, Func<IPromise> action)
        {
            return p.Then(() =>
            {
                var promise = new Promise();
                ThreadManager.RunOnMainThread(() =>
                {
                    try
                    {
                        // Forwarding both callbacks links the outer promise to the inner one; a
                        // null return throws inside the try and so also rejects the outer promise.
                        action().Then(promise.Resolve, promise.Reject);
                    }
                    catch (Exception ex)
                    {
                        promise.Reject(ex);
                    }
                });
                return promise;
            });
        }

        /// <summary>
        /// The outer promise settles when the promise returned by the action does; the resolved
        /// value of p is ignored.
        /// </summary>
        public static IPromise ThenOnMainThread<T>(this IPromise<T> p, Func<IPromise> action)
        {
            return p.Then(a =>
            {
                var promise = new Promise();
                ThreadManager.RunOnMainThread(() =>
                {
                    try
                    {
                        action().Then(promise.Resolve, promise.Reject);
                    }
                    catch (Exception ex)
                    {
                        promise.Reject(ex);
                    }
                });
                return promise;
            });
        }

        /// <summary>
        /// The outer promise settles when the promise returned by action(t) does.
        /// </summary>
        public static IPromise ThenOnMainThread<T>(this IPromise<T> p, Func<T, IPromise> action)
        {
            return p.Then(t =>
            {
                var promise = new Promise();
                ThreadManager.RunOnMainThread(() =>
                {
                    try
                    {
                        action(t).Then(promise.Resolve, promise.Reject);
                    }
                    catch (Exception ex)
                    {
                        promise.Reject(ex);
                    }
                });
                return promise;
            });
        }

        /// <summary>
        /// Same pattern as the Func&lt;IPromise&gt; overload, but the inner promise's value is
        /// passed on, so the returned IPromise&lt;T&gt; resolves with whatever the promise from
        /// action yields.
        /// </summary>
        public static IPromise<T> ThenOnMainThread<T>(this IPromise p, Func<IPromise<T>> action)
        {
            return p.Then<T>(() =>
            {
                var promise = new Promise<T>();
                ThreadManager.RunOnMainThread(() =>
                {
                    try
                    {
                        action()
                            .Then(result => promise.Resolve(result))
                            .Catch(ex => promise.Reject(ex));
                    }
                    catch (Exception ex)
                    {
                        promise.Reject(ex);
                    }
                });
                return promise;
            });
        }

        /// <summary>
        /// Ignores p's value and resolves with the value action returns, computed on the main
        /// thread.
        /// </summary>
        public static IPromise<T2> ThenOnMainThread<T1, T2>(this IPromise<T1> p, Func<T2> action)
        {
            return p.Then<T2>(_ =>
            {
                var promise = new Promise<T2>();
                ThreadManager.RunOnMainThread(() =>
                {
                    try
                    {
                        promise.Resolve(action());
                    }
                    catch (Exception ex)
                    {
                        promise.Reject(ex);
                    }
                });
                return promise;
            });
        }

        /// <summary>
        /// Maps p's value on the main thread. Example: if p resolves with 3 and action is x =&gt; x
        /// * 2, the returned promise resolves with 6 once the main thread has run the action.
        /// </summary>
        public static IPromise<T2> ThenOnMainThread<T1, T2>(this IPromise<T1> p, Func<T1, T2> action)
        {
            return p.Then<T2>(t =>
            {
                var promise = new Promise<T2>();
                ThreadManager.RunOnMainThread(() =>
                {
                    try
                    {
                        promise.Resolve(action(t));
                    }
                    catch (Exception ex)
                    {
                        promise.Reject(ex);
                    }
                });
                return promise;
            });
        }

        /// <summary>
        /// Combines mapping and chaining: action gets p's value and returns a promise whose value
        /// becomes the result's value.
        /// </summary>
        public static IPromise<T2> ThenOnMainThread<T1, T2>(this IPromise<T1> p, Func<T1, IPromise<T2>> action)
        {
            return p.Then<T2>(t =>
            {
                var promise = new Promise<T2>();
                ThreadManager.RunOnMainThread(() =>
                {
                    try
                    {
                        action(t)
                            .Then(result => promise.Resolve(result))
                            .Catch(ex => promise.Reject(ex));
                    }
                    catch (Exception ex)
                    {
                        promise.Reject(ex);
                    }
                });
                return promise;
            });
        }

        /// <summary>
        /// Returns true if p resolves and false if it rejects, so the rejection exception is
        /// dropped. The loop checks the flag every millisecond through Task.Delay(1), and a promise
        /// that never settles keeps it polling without end.
        /// </summary>
        public static async Task<bool> AsTask(this IPromise p)
        {
            bool result = false;
            var retval = false;
            p.Then(() =>
            {
                retval = true;
                result = true;
            })
            .Catch(_ =>
            {
                result = true;
            });

            while (!result)
            {
                await Task.Delay(1);
            }

            return retval;
        }

        /// <summary>
        /// Polls every 1 ms until p settles. If p rejects, the task throws the rejection
        /// exception.
        /// </summary>
        public static async Task<T> AsTask<T>(this IPromise<T> p)
        {
            var result = false;
            var retval = default(T);
            Exception error = null;
            
            p.Then(t =>
            {
                retval = t;
                result = true;
            })
            .Catch(ex =>
            {
                error = ex;
                result = true;
            });

            while (!result)
            {
                await Task.Delay(1);
            }

            if (error != null)
            {
                // ExceptionDispatchInfo rethrows the original exception with its original stack
                // trace, where a plain throw would reset it.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            }

            return retval;
        }
    }
}
