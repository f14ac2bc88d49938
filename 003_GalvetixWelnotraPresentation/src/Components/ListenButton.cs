/*
 * Plays a chord demo through MIDI. Play builds voices from note letters, stops any audio-store
 * playback and any demo this button is already running, and then starts a coroutine. The coroutine
 * arpeggiates up and back down and ends on a held block chord. Each button runs at most one demo
 * coroutine: StopIfPlaying cancels it and silences MIDI, and disabling the component does the
 * same.
 */
using System.Collections;
using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.App.Stores.Audio.Actions;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.FunctionalExtensions;
using Galvetix.Welnotra.Presentation.Components.ChordQuality;
using Galvetix.Welnotra.Presentation.MidiExtensions;
using Galvetix.Welnotra.Utils.ReadOnly;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components
{
    public class ListenButton : SelectableButton
    {
        /// <summary>
        /// When true, the pattern opens with the full chord struck and held for 2 seconds before
        /// the arpeggio.
        /// </summary>
        public bool strumFirst;
        
        private Coroutine _playVoicing;

        private void OnDisable()
        {
            StopIfPlaying();
        }

        public void Play(
            ReadOnlyList<Letter> letters, 
            ReadOnlyList<Letter> highlighted = null)
        {
            if (App.Cells.Audio.Cells.State.Value.Playing)
            {
                App.Cells.Audio.Cells.ActionToDispatch.Update(new StopAction());
            }
            
            StopIfPlaying();
            
            // Each letter is placed in octave 3, or in octave 4 if its common-equivalent index is
            // below the first letter's, so no note falls under the root; in a list starting at G,
            // any letter whose index is lower than G's moves up an octave.
            var voicing = letters.Select(x => 
                new Voice(x, 3 + (x.IndexOfCommonEquivalent() < letters[0].IndexOfCommonEquivalent() ? 1 : 0))).ToArray();
            // Highlighted letters get the same placement relative to their own first letter, and a
            // null list stays null.
            var highlightedVoicing = highlighted?.Select(x =>
                new Voice(x, 3 + (x.IndexOfCommonEquivalent() < highlighted[0].IndexOfCommonEquivalent() ? 1 : 0))).ToArray();
            
            _playVoicing = StartCoroutine(PlayVoicingPattern(voicing, highlightedVoicing));
        }

        public void StopIfPlaying()
        {
            if (_playVoicing != null)
            {
                StopCoroutine(_playVoicing);
                _playVoicing = null;
            
                Midi.AllSoundOff();
            }
        }

        private IEnumerator PlayVoicingPattern(
            Voice[] voicing, 
            Voice[] highlighted)
        {
            Debug.Log("Demoing: " + voicing.Display());

            // A single note is struck once with no pattern and then gets only the 2.5 s tail.
            if (voicing.Length == 1)
            {
                AudioUtils.PlayNote(1, voicing[0].Midi, 80);
            }
            else
            {
                // The bass is the root shifted by -1 and is always struck with first argument 0,
                // while voices use i + 1.
                var bassVoice = voicing[0].Shift(-1).Midi;
                // Struck chords use the highlighted voices when given, but the arpeggios always
                // walk the full voicing.
                var allVoicing = highlighted ?? voicing;

                if (strumFirst)
                {
                    AudioUtils.PlayNote(0, bassVoice, 80);
                    for (var i = 0; i < allVoicing.Length; i++)
                    {
                        AudioUtils.PlayNote(i + 1, allVoicing[i].Midi, 80);
                    }

                    yield return new WaitForSecondsRealtime(2f);
                }
                    
                AudioUtils.PlayNote(0, bassVoice, 80);

                // Ascending arpeggio at 0.5 s per note; with three voices the demo lasts 1.5 + 1.5
                // + 1.5 + 1 + 2.5 = 8 s, or 10 s when strumFirst is set.
                for (var i = 0; i < voicing.Length;)
                {
                    AudioUtils.PlayNote(i + 1, voicing[i].Midi, 80);
                    yield return new WaitForSecondsRealtime(0.5f);
                    i++;
                }

                // The root shifted by +1 is struck twice, 1 s apart, at the top of the pattern.
                AudioUtils.PlayNote(1, voicing[0].Shift(1).Midi, 80);
                yield return new WaitForSecondsRealtime(1f);
                AudioUtils.PlayNote(1, voicing[0].Shift(1).Midi, 80);
                yield return new WaitForSecondsRealtime(0.5f);

                // Descends back through the same voices to the root.
                for (var i = voicing.Length - 1; i >= 0;)
                {
                    AudioUtils.PlayNote(i + 1, voicing[i].Midi, 80);
                    yield return new WaitForSecondsRealtime(0.5f);
                    i--;
                }

                yield return new WaitForSecondsRealtime(1f);

                // The final block chord rings for 2.5 s before all sound is cut.
                AudioUtils.PlayNote(0, bassVoice, 80);
                for (int i = 0; i < allVoicing.Length; i++)
                {
                    AudioUtils.PlayNote(i+1, allVoicing[i].Midi, 80);
                }
            }
            
            yield return new WaitForSecondsRealtime(2.5f);
            
            Midi.AllSoundOff();
        }
    }
}
