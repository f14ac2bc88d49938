/*
 * Gives every key in the octave the same octave number, both in Awake at runtime and in OnValidate
 * whenever the value changes in the editor.
 */
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components.Piano {
    public class PianoOctave : MonoBehaviour {
        [SerializeField] public int octave;
        [SerializeField] public PianoKey[] keys;

        void Awake() {
            foreach (var key in keys) {
                key.octave = octave;
            }
        }

        void OnValidate() {
            foreach (var key in keys) {
                key.octave = octave;
            }
        }
    }
}
