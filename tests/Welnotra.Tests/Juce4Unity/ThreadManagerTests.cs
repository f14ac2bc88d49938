using System;
using System.Threading;
using Juce4Unity;
using UnityEngine;
using Xunit;

// The engine stand-in is static (one player), so tests that run frames must not run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welnotra.Tests.Juce4Unity
{
    public class ThreadManagerTests
    {
        [Fact]
        public void ActionQueuedFromAnotherThreadRunsOnTheNextFrameOnTheMainThread()
        {
            EngineLoop.Reset();
            EngineLoop.RunRuntimeInitializeMethods(RuntimeInitializeLoadType.BeforeSceneLoad, typeof(ThreadManager).Assembly);
            var mainThread = Environment.CurrentManagedThreadId;
            int? ranOn = null;
            var completed = false;

            var other = new Thread(() => ThreadManager.RunOnMainThread(() => ranOn = Environment.CurrentManagedThreadId, () => completed = true));
            other.Start();
            other.Join();
            Assert.Null(ranOn);

            EngineLoop.RunFrame();
            Assert.Equal(mainThread, ranOn);
            Assert.True(completed);
        }
    }
}
