// Stands in for the engine's audio: AudioSettings (the output configuration and the DSP clock)
// and AudioSource. There is no device: EngineLoop.RunAudioFilters runs one audio callback
// (OnAudioFilterRead) when a test or the player asks, and advances dspTime.
namespace UnityEngine
{
    public enum AudioSpeakerMode { Mono = 1, Stereo = 2, Quad = 3, Surround = 4, Mode5point1 = 5, Mode7point1 = 6, Prologic = 7 }

    public struct AudioConfiguration
    {
        public AudioSpeakerMode speakerMode;
        public int dspBufferSize;
        public int sampleRate;
        public int numRealVoices;
        public int numVirtualVoices;
    }

    public static class AudioSettings
    {
        private static AudioConfiguration _config = Default();
        internal static double dspTimeValue;

        private static AudioConfiguration Default() => new AudioConfiguration
            { speakerMode = AudioSpeakerMode.Stereo, dspBufferSize = 1024, sampleRate = 48000, numRealVoices = 32, numVirtualVoices = 512 };

        public delegate void AudioConfigurationChangeHandler(bool deviceWasChanged);

        public static event AudioConfigurationChangeHandler OnAudioConfigurationChanged;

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
            OnAudioConfigurationChanged?.Invoke(false);
            return true;
        }

        internal static void ResetState()
        {
            _config = Default();
            dspTimeValue = 0;
            OnAudioConfigurationChanged = null;
        }
    }

    public sealed class AudioSource : MonoBehaviour
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }
}
