/*
 * Holds one sounding key: its MIDI number, its velocity, a frequency computed once by
 * Constants.Hertz, and a phase that Synthesizer advances each sample.
 */
namespace Juce4Unity.UnitySynth
{
    public class Note
    {
        public readonly double frequency;
        public readonly int midi;
        public readonly float velocity;
        public double phase;

        public Note(int midi, float velocity)
        {
            this.midi = midi;
            this.velocity = velocity;
            phase = 0.0;
            frequency = Constants.Hertz(midi);
        }
    }
}
