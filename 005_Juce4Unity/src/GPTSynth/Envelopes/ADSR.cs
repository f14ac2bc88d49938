/*
 * Inspector-editable attack, decay, sustain and release settings for envelopes.
 */
using UnityEngine;

namespace Juce4Unity.GPTSynth.Envelopes {
    public class ADSR : MonoBehaviour {
        public float attack;
        public float decay;
        public float sustain;
        public float release;
    }
}
