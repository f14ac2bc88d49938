namespace Juce4Unity.GPTSynth.Envelopes {
    /// <summary>
    /// Read is expected to update Amplitude and IsActive as a side effect.
    /// </summary>
    public interface IEnvelope {
        ADSR ADSR { get; set; }
        bool IsActive { get; }
        double Amplitude { get; }
        void NoteOff(double time);
        void NoteOn();

        /// <summary>
        /// Given a time in seconds, evaluates the shape of the envelope and returns
        /// the value (amplitude) at that point in time.
        /// </summary>
        double Read(double time);
    }
}
