/*
 * Checks that handlers chained with ThenOnMainThread run in order on the engine's main thread when
 * the source is resolved from another thread, and that an exception skips the remaining Then
 * handlers to reach CatchOnMainThread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Galvetix.Welnotra.App;
using RSG;
using UnityEngine;
using Xunit;

namespace Welnotra.Tests.App
{
    public class PromiseExtTests
    {
        [Fact]
        public void ChainedHandlersRunInOrderOnTheMainThreadAndARejectionSkipsToTheCatch()
        {
            EngineLoop.Reset();
            // Runs the BeforeSceneLoad initializers of ThreadManager's assembly, as a player would
            // at start-up, before any handler is chained.
            EngineLoop.RunRuntimeInitializeMethods(RuntimeInitializeLoadType.BeforeSceneLoad, typeof(global::Juce4Unity.ThreadManager).Assembly);
            var mainThread = Environment.CurrentManagedThreadId;
            var seen = new List<string>();
            var source = new Promise<int>();
            source.ThenOnMainThread(x => x + 1)
                .ThenOnMainThread(x => Promise<string>.Resolved("n" + x))
                .ThenOnMainThread(s => seen.Add(s + (Environment.CurrentManagedThreadId == mainThread)))
                .ThenOnMainThread(() => throw new TimeoutException())
                .ThenOnMainThread(() => seen.Add("skipped"))
                .CatchOnMainThread(e => seen.Add(e.GetType().Name));

            new Thread(() => source.Resolve(1)).Start();
            // Expected: 1 + 1 gives 2, the next handler makes "n2" and the thread check appends
            // True; the throw rejects the chain, so "skipped" is never added and the catch adds
            // the exception's type name.
            Assert.True(SceneHelpers.Until(() => seen.Count == 2));
            Assert.Equal(new[] { "n2True", "TimeoutException" }, seen);
        }
    }
}
