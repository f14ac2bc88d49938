/*
 * Turns mouse or first-touch presses on 3D key colliders into MIDI note-on and delayed note-off
 * messages, and separately lights keys with labels for the voices in the current audio state. Each
 * frame, Update raycasts the pointer. A newly entered key gets NoteOn and KeyDown, the previously
 * held key gets a note-off scheduled, and releasing the pointer schedules note-offs for held
 * notes. _noteOffRoutines keeps at most one pending note-off per MIDI number, so pressing a note
 * again cancels its pending release. AudioOnStateChanged runs on changes to the audio state or
 * display type, clearing every key and pressing the played voices with text chosen by the display
 * type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.App.Logging;
using Galvetix.Welnotra.App.Stores.Audio.States;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.Presentation.MidiExtensions;
using Galvetix.Welnotra.Presentation.Window;
using Galvetix.Welnotra.Utils.MathE;
using Galvetix.Welnotra.FunctionalExtensions;
using UnityEngine;
using Cymatic = Galvetix.Welnotra.Domain.Repository.Models.Cymatic;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.Piano {
    public class Piano : MonoBehaviour {
        [SerializeField]
        private PianoKey[] keys = Array.Empty<PianoKey>();
        
        [SerializeField]
        private Material keyMat;

        /// <summary>
        /// Indexed by MIDI note number, covering 0–126; a slot holds that note's pending note-off
        /// coroutine, or null.
        /// </summary>
        private readonly Coroutine[] _noteOffRoutines = new Coroutine[127];
        /// <summary>
        /// Notes started by pointer input whose note-off has not yet run; NoteOffAfterSeconds
        /// removes every copy of its note.
        /// </summary>
        private readonly List<int> _playingMidi = new();
        /// <summary>
        /// Note currently under the pointer, or -1 when none, so a slide onto a different key can
        /// be detected.
        /// </summary>
        private int _lastPlayedMidi = -1;

        private void Awake() {
            keys = GetComponentsInChildren<PianoKey>();
            foreach (var key in keys) {
                // very important: don't use MeshRenderer.material, this will actually create a new asset and screw things
                var r = key.GetComponent<MeshRenderer>();
                // When keyMat is not assigned, the key keeps its current material instead.
                r.sharedMaterial = keyMat ? keyMat : r.material;
            }
        }

        private void Start() {
            // Both cells share one handler, so a change to either the audio state or the display
            // type redraws all keys.
            Cells.Audio.Cells.State.Subscribe(AudioOnStateChanged, true);
            Cells.PDb.Cells.PianoDisplayType.Subscribe(AudioOnStateChanged, true);
        }

        private void Update() {
            // Pointer input is ignored while a window is visible, so taps on the window don't play
            // notes.
            if (CWindowManager.Instance.Visible)
                return;

            var pointActive = false;
            var activeAt = Vector3.zero;
            var pointerUp = false;

            // The mouse takes precedence, and touch is read only when no mouse button is held or
            // just released; only the first touch counts.
            if (Input.GetMouseButton(0)) {
                activeAt = Input.mousePosition;
                pointActive = true;
            }
            else if (Input.GetMouseButtonUp(0))
                pointerUp = true;
            else if (Input.touchCount > 0) {
                var touch = Input.GetTouch(0);
                if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved) {
                    activeAt = touch.position;
                    pointActive = true;
                }
                else {
                    // A stationary or cancelled touch sets neither flag, so that frame neither
                    // presses a key nor releases one.
                    pointerUp = touch.phase == TouchPhase.Ended;
                }
            }

            if (pointActive && Physics.Raycast(Camera.main.ScreenPointToRay(activeAt), out var hit)) {
                foreach (var key in keys) {
                    if (hit.collider != key.GetComponent<Collider>())
                        continue;
                    
                    // Staying on the same key does nothing. Example: sliding from 60 to 62
                    // schedules a note-off for 60 in 0.1 s, cancels any pending off for 62, then
                    // sends NoteOn 62 at velocity 80.
                    if (_lastPlayedMidi != key.Midi) {
                        if (_lastPlayedMidi > -1)
                            ScheduleNoteOff(_lastPlayedMidi);

                        // Cancelling the pending release keeps a quick retrigger from being cut
                        // off by the earlier note-off.
                        if (_noteOffRoutines[key.Midi] != null) {
                            StopCoroutine(_noteOffRoutines[key.Midi]);
                            _noteOffRoutines[key.Midi] = null;
                        }

                        Midi.NoteOn(key.Midi, 80);

                        _playingMidi.Add(key.Midi);
                        _lastPlayedMidi = key.Midi;
                        key.KeyDown();
                    }
                    break;
                }
            }

            // On release, the last note and any held note without a pending note-off are
            // scheduled. Notes that already have a pending note-off keep their running timer.
            if (pointerUp && _playingMidi.Count > 0) {
                foreach (var midi in _playingMidi)
                    if (midi == _lastPlayedMidi || _noteOffRoutines[midi] is null)
                        ScheduleNoteOff(midi);

                // Resetting to -1 makes the next press count as a new key, even if it is the same
                // key.
                _lastPlayedMidi = -1;
            }
        }

        private void OnDestroy() {
            Cells.Audio.Cells.State.Unsubscribe(AudioOnStateChanged);
            Cells.PDb.Cells.PianoDisplayType.Unsubscribe(AudioOnStateChanged);
        }

        private void AudioOnStateChanged() {
            var audioState = Cells.Audio.Cells.State.Value;

            // clear all keys from preexisting state
            foreach (var key in keys)
                key.KeyUp();

            if (!audioState.Playing)
                return;


            // Siblings of the last played cymatic. Solfege mode indexes this array by the voice's
            // semitone offset from the key.
            var bankCymatics = audioState.LastPlayedCymatic.Parent.Cymatics.ToArray();

            // Incremented before the null-key check, so skipped voices still advance it and it
            // stays aligned with ChordTones.
            var voiceIdx = -1;
            foreach (var voice in audioState.Played) {
                voiceIdx++;

                var letter = voice.Letter.ToCommonEquivalent();
                // Keys match by octave and common enharmonic letter, so a differently spelled
                // letter still finds its key.
                var key = keys.FirstOrDefault(k => k.octave == voice.Octave && k.letter.ToCommonEquivalent() == letter);

                if (key is null) {
                    Debug.LogWarning($"Piano does not have key {voice}");
                    continue;
                }

                string displayText = string.Empty;
                switch (Cells.PDb.Cells.PianoDisplayType.Value) {
                    case PianoDisplayType.Pitch:
                        displayText = voice.Letter.DisplayName();
                        break;
                    case PianoDisplayType.ChordTone:
                        displayText = audioState.GeneratedResult.Value.ChordTones[voiceIdx].ScaleName();
                        if (voice.Bass)
                            displayText = displayText == "R" ? "B" : $"{displayText} B";
                        break;
                    case PianoDisplayType.Solfege: {
                        // This difference can be negative; it goes through MathE.Wrap with bounds
                        // 0 and 11 before indexing bankCymatics.
                        var letterIndex = Data.LetterMidiValue[voice.Letter] - Data.LetterMidiValue[Cells.Db.Cells.Key.Value];
                        displayText = bankCymatics[
                                MathE.Wrap(letterIndex, 0, 11)]
                            .EnharmonicSolfege(Cells.Db.Cells.Key.Value).Name();
                        break;
                    }
                    case PianoDisplayType.Voice:
                        // Upper voices show voiceIdx when bass voices exist and voiceIdx + 1
                        // otherwise, so without a bass the first voice reads 1.
                        displayText = voice.Bass
                            ? "B"
                            : (audioState.Played.Bass.Count > 0 ? voiceIdx : voiceIdx + 1).ToString();
                        
                        break;
                }

                key.KeyDown(displayText);
            }
        }

        /// <summary>
        /// After the delay, drops the note and sends NoteOff. The key is raised only when playback
        /// is stopped or no longer contains this note, so labels drawn by AudioOnStateChanged
        /// survive.
        /// </summary>
        private IEnumerator NoteOffAfterSeconds(int midi, float seconds) {
            yield return new WaitForSeconds(seconds);
            _playingMidi.RemoveAll(x => x == midi);
            Midi.NoteOff(midi, 1);

            var audioState = Cells.Audio.Cells.State.Value;
            if (!audioState.Playing || audioState.Played.Value.FindAll(x => x.Midi == midi).Count == 0) {
                foreach (var key in keys) {
                    if (key.Midi != midi)
                        continue;

                    key.KeyUp();
                    break;
                }
            }

            // Cleared last, so Update treats the note as having no pending release.
            _noteOffRoutines[midi] = null;
        }

        /// <summary>
        /// Negative values, such as the -1 "no note" marker, are ignored. An existing timer is
        /// stopped, so scheduling again restarts the delay.
        /// </summary>
        private void ScheduleNoteOff(int midi, float seconds = 0.1f) {
            if (midi < 0)
                return;

            if (_noteOffRoutines[midi] != null)
                StopCoroutine(_noteOffRoutines[midi]);

            _noteOffRoutines[midi] = StartCoroutine(NoteOffAfterSeconds(midi, seconds));
        }
    }
}
