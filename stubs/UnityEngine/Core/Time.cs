// Stands in for UnityEngine.Time: the frame clock, advanced by EngineLoop.RunFrame.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    /// <summary>
    /// Advance adds each step unscaled, so deltaTime always equals unscaledDeltaTime here, unlike
    /// Unity once timeScale is not 1; ResetClock restarts the clock from zero.
    /// </summary>
    public static class Time
    {
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        private static double _frameSeconds;
        private static double _clockOffset;
        internal static float levelLoadTime;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static float timeSinceLevelLoad => time - levelLoadTime;

        /// <summary>Real seconds since start, and never behind the frames already run.</summary>
        public static float realtimeSinceStartup => (float)Math.Max(Clock.Elapsed.TotalSeconds - _clockOffset, _frameSeconds);

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt;
            time += deltaTime;
            _frameSeconds = Math.Max(_frameSeconds, Clock.Elapsed.TotalSeconds - _clockOffset) + dt;
        }

        internal static void ResetClock()
        {
            time = deltaTime = unscaledDeltaTime = levelLoadTime = 0;
            frameCount = 0;
            _frameSeconds = 0;
            _clockOffset = Clock.Elapsed.TotalSeconds;
        }
    }
}
