/*
 * Drives one 3D piano key. It works out its MIDI number and whether it is a black key from its
 * letter and octave, animates presses, and colours itself from the active theme, the voice-lead
 * range and the sequencer. It listens to MIDI note-on events and to the theme, voice-lead and
 * last-selected-cymatic cells, subscribing in Awake and releasing in OnDestroy. Outside code calls
 * KeyDown and KeyUp, which set the animator's "down" flag; UpdateColor reads that flag to choose
 * between the theme colour and the resting colour.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

namespace Galvetix.Welnotra.Presentation.Components.Piano {
    public class PianoKey : MonoBehaviour {
        /// <summary>
        /// Hashed once so the animator parameter is not looked up by string on every call.
        /// </summary>
        private static readonly int _down = Animator.StringToHash("down");
        [SerializeField]
        public int octave;
        [SerializeField]
        public Letter letter;
        [SerializeField]
        public GameObject displayBackground;
        [SerializeField]
        public TMPro.TMP_Text display;
        [SerializeField]
        public Animator animator;
        [SerializeField]
        public Renderer renderer;

        /// <summary>
        /// Computed in Awake from letter and octave, so octave must already hold its final value
        /// when Awake runs.
        /// </summary>
        public int Midi { get; private set; }

        public bool BlackKey { get; private set; }
        private bool _noteOn = false;

        void Awake() {
            animator = GetComponent<Animator>();
            renderer = GetComponent<Renderer>();

            // Both the black-key check and the theme lookup in UpdateColor compare letters through
            // ToCommonEquivalent.
            BlackKey = Data.BlackKeys.Contains(letter.ToCommonEquivalent());
            Midi = Domain.Repository.Values.Immutable.Voice.ToMidi(letter, octave);
            MidiExtensions.Midi.NoteOnEvent += HandleNoteOn;
            App.Cells.Db.Cells.ActiveTheme.Subscribe(UpdateColor);
            App.Cells.Db.Cells.VoiceLead.Subscribe(UpdateColor);
            App.Cells.PDb.Cells.LastSelectedCymatic.Subscribe(UpdateColor);
            // Starts in the up state, with the label hidden and the down flag cleared.
            KeyUp();
        }

        void Start() {
            ResetColor();
        }

        void OnDestroy() {
            MidiExtensions.Midi.NoteOnEvent -= HandleNoteOn;
            App.Cells.Db.Cells.ActiveTheme.Unsubscribe(UpdateColor);
            App.Cells.Db.Cells.VoiceLead.Unsubscribe(UpdateColor);
            App.Cells.PDb.Cells.LastSelectedCymatic.Unsubscribe(UpdateColor);
        }

        public void KeyDown(string title = null) {
            // A null or empty title leaves the label as it was.
            if (!string.IsNullOrEmpty(title)) {
                displayBackground.SetActive(true);
                display.gameObject.SetActive(true);
                display.text = title;
            }
            animator.SetBool(_down, true);
            UpdateColor();
        }

        public void KeyUp() {
            displayBackground.SetActive(false);
            display.gameObject.SetActive(false);
            animator.SetBool(_down, false);
            ResetColor();
        }

        /// <summary>
        /// Tracks whether the latest note-on is this key's note and recolours only when that
        /// changes. For a key with Midi 60, note 60 turns the flag on, a following 62 turns it off,
        /// and a second 60 in a row does nothing. With the sequencer disabled, the flag is cleared
        /// without recolouring.
        /// </summary>
        private void HandleNoteOn(int midi) {
            if (!App.Cells.Db.Cells.Sequencer.Value.Value.Enabled) {
                _noteOn = false;
                return;
            }
            if (!_noteOn && midi == Midi) {
                _noteOn = true;
                UpdateColor();
            } else if (_noteOn && midi != Midi) {
                _noteOn = false;
                UpdateColor();
            }
        }
        
        private void ResetColor() {
            var cymatic = App.Cells.PDb.Cells.LastSelectedCymatic.Value;
            var voiceLeadEnabled = cymatic?.Setting.VoiceLeadEnabled.Value == true;
            var voiceLeadRange = App.Cells.Db.Cells.VoiceLead.Value.Value.Range;
            // A key counts as out of range only when the last selected cymatic has voice lead
            // enabled. The bounds are inclusive, so with a range of 48 to 72, key 72 is in range
            // and key 73 is out.
            var outOfRange = voiceLeadEnabled && (Midi < voiceLeadRange.Lower.Midi || Midi > voiceLeadRange.Upper.Midi);
            if (BlackKey) {
                renderer.material.color = outOfRange ? new Color(.2f, .2f, .2f) : Color.black;
            } else {
                renderer.material.color = outOfRange ? new Color(.6f, .6f, .6f) : Color.white;
            }
        }
        private void UpdateColor() {
            // The work is handed to the main thread because UpdateColor also runs from the MIDI
            // note-on handler, and it touches the material and the animator.
            Juce4Unity.ThreadManager.RunOnMainThread(() => {
                var color = App.Cells.Db.Cells.ActiveTheme.Value[Data.Letters.IndexOf(letter.ToCommonEquivalent())].ToColor();
                var sequencer = App.Cells.Db.Cells.Sequencer.Value.Value;
            
                if (animator.GetBool(_down)) {
                    if (sequencer.Enabled) {
                        // While the sequencer is on, a pressed key shows the theme colour scaled
                        // by 1.2 when it is the sounding note and by 0.8 otherwise.
                        renderer.material.color = _noteOn ? color * 1.2f : color * .8f;
                    } else {
                        renderer.material.color = color;
                    }
                } else {
                    ResetColor();
                }
            });
        }

    }
}
