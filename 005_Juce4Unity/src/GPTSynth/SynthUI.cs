/*
 * Test keyboard that maps five on-screen buttons and the Z–B keys to MIDI notes 60, 62, 64, 65 and
 * 67. Presses call NoteOn on the synthesizer with the chosen instrument and a random velocity, and
 * releases call NoteOff for the same note. Awake reconfigures Unity's audio output before other
 * components start.
 */
using Juce4Unity.GPTSynth.Prefabs;
using UnityEngine;

namespace Juce4Unity.GPTSynth {
    public class SynthUI : MonoBehaviour {
        [SerializeField] private Synthesizer synthesizer;
        [SerializeField] private Instrument instrument;
        [SerializeField] private MyButton c;
        [SerializeField] private MyButton d;
        [SerializeField] private MyButton e;
        [SerializeField] private MyButton f;
        [SerializeField] private MyButton g;

        private void Awake()
        {
            // AudioSettings.Reset rebuilds the audio system. Synthesizer reads the sample rate in
            // its Start, which runs after all Awake calls, so it sees 48000.
            var config = UnityEngine.AudioSettings.GetConfiguration();
            config.dspBufferSize = 256;
            config.sampleRate = 48000;
            AudioSettings.Reset(config);
        }

        private void Start() {
            // Piano
            c.pressed.AddListener(() => PlayNote(60));
            // These five notes are the white keys C, D, E, F and G upward from middle C (60).
            d.pressed.AddListener(() => PlayNote(62));
            e.pressed.AddListener(() => PlayNote(64));
            f.pressed.AddListener(() => PlayNote(65));
            g.pressed.AddListener(() => PlayNote(67));
            
            // Release handlers pass only the note number, so any voice holding that note is
            // released.
            c.released.AddListener(() => synthesizer.NoteOff(60));
            d.released.AddListener(() => synthesizer.NoteOff(62));
            e.released.AddListener(() => synthesizer.NoteOff(64));
            f.released.AddListener(() => synthesizer.NoteOff(65));
            g.released.AddListener(() => synthesizer.NoteOff(67));
        }

        private void Update() {
            // Piano
            if (Input.GetKeyDown(KeyCode.Z)) {
                PlayNote(60);
            }

            if (Input.GetKeyDown(KeyCode.X)) {
                PlayNote(62);
            }

            if (Input.GetKeyDown(KeyCode.C)) {
                PlayNote(64);
            }

            if (Input.GetKeyDown(KeyCode.V)) {
                PlayNote(65);
            }

            if (Input.GetKeyDown(KeyCode.B)) {
                PlayNote(67);
            }

            if (Input.GetKeyUp(KeyCode.Z)) {
                synthesizer.NoteOff(60);
            }

            if (Input.GetKeyUp(KeyCode.X)) {
                synthesizer.NoteOff(62);
            }

            if (Input.GetKeyUp(KeyCode.C)) {
                synthesizer.NoteOff(64);
            }

            if (Input.GetKeyUp(KeyCode.V)) {
                synthesizer.NoteOff(65);
            }

            if (Input.GetKeyUp(KeyCode.B)) {
                synthesizer.NoteOff(67);
            }
        }

        private void PlayNote(int midi) {
            // Each press gets a random velocity between 0.8 and 1, so repeated notes differ
            // slightly in loudness.
            var velocity = Random.Range(0.8f, 1f);
            synthesizer.NoteOn(instrument, midi, velocity);
        }
    }
}
