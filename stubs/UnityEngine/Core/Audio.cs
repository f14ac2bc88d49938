// Stands in for the engine's audio: AudioSettings (the output configuration and the DSP clock)
// and AudioSource. There is no device: EngineLoop.RunAudioFilters runs one audio callback
// (OnAudioFilterRead) when a test or the player asks, and advances dspTime.
namespace UnityEngine
{
    public struct AudioConfiguration
    {
        public int dspBufferSize;
        public int sampleRate;
    }

    public static class AudioSettings
    {
        private static AudioConfiguration _config = Default();
        internal static double dspTimeValue;

        private static AudioConfiguration Default() => new AudioConfiguration
            { dspBufferSize = 1024, sampleRate = 48000 };

        /// <summary>Seconds of audio the device has played: each frame and each audio callback advance it.</summary>
        public static double dspTime => dspTimeValue;

        public static int outputSampleRate => _config.sampleRate;

        public static AudioConfiguration GetConfiguration() => _config;

        /// <summary>Applies the configuration; playing sources stop, as when the device restarts.</summary>
        public static bool Reset(AudioConfiguration config)
        {
            _config = config;
            foreach (var b in EngineLoop.behaviours.ToArray())
                if (b is AudioSource s) s.Stop();
            return true;
        }

        internal static void ResetState()
        {
            _config = Default();
            dspTimeValue = 0;
        }
    }

    public sealed class AudioSource : MonoBehaviour
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }
}
