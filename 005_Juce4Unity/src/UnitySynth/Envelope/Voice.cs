/*
 * Per-note envelope state: whether the note is held, and when it was pressed and released.
 */
namespace Juce4Unity.UnitySynth.Envelope {
    public class Voice {
        public bool noteOn;
        public double triggerOffTime;
        public double triggerOnTime;
    }
}
