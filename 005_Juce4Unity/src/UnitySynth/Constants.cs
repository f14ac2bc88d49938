/*
 * Converts MIDI note numbers to frequencies and angular values for the synth; SampleRateMultiplier
 * is set by Synthesizer.Awake.
 */
using System;

namespace Juce4Unity.UnitySynth
{
    public static class Constants
    {
        public const double TwoOverPi = 2 / Math.PI;
        public const double TwoPI = 2 * Math.PI;
        public static double SampleRateMultiplier;

        public static double Hertz(int midi)
        {
            // Uses equal temperament from A4: midi 69 gives 440 Hz, 81 gives 880 Hz and 60 about
            // 261.6 Hz.
            return 440 * Math.Pow(2, (midi - 69.0) / 12.0);
        }

        public static double W(double hertz)
        {
            return hertz * 2 * Math.PI;
        }

        public static double Phase(double hertz, double time)
        {
            return W(hertz) * time;
        }
    }
}
