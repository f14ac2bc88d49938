/*
 * Two dropdowns, letter and octave, edit one reactive Voice. A dropdown change builds a new Voice
 * that keeps the other part. A Voice change sets both dropdowns without notifying them, so the two
 * directions do not loop.
 */
using System;
using System.Linq;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using TMPro;
using UniRx;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components.VoiceLead
{
    public class LetterOctaveSelector : MonoBehaviour
    {
        [SerializeField] private TMP_Dropdown letters;
        [SerializeField] private TMP_Dropdown octaves;

        public ReactiveProperty<Voice> Voice { get; } = new(new Voice(Letter.C, -1));

        private void Awake()
        {
            letters.ClearOptions();
            letters.AddOptions(Data.Letters.Select(l => l.Name()).ToList());
            octaves.ClearOptions();
            // Octaves run from -1 to 9, eleven entries, so the dropdown index equals the octave
            // plus one.
            octaves.AddOptions(Enumerable.Range(-1, 9 + Math.Abs(-1) + 1)
                .Select(o => o.ToString()).ToList());
            Voice.Subscribe(VoiceChanged);

            letters.onValueChanged.AddListener(LetterChanged);
            octaves.onValueChanged.AddListener(OctaveChanged);
        }

        private void OnDestroy()
        {
            Voice.Dispose();
        }

        private void LetterChanged(int index)
        {
            Voice.Value = new Voice(Data.Letters[index], Voice.Value.Octave);
        }

        private void OctaveChanged(int index)
        {
            // dropdown list is 0 based but octaves are -1 based
            Voice.Value = new Voice(Voice.Value.Letter, -1 + index);
        }

        private void VoiceChanged(Voice voice)
        {
            // Octave 4 selects index 5. The letter index is its position in Data.Letters, the same
            // list that filled the dropdown.
            letters.SetValueWithoutNotify(Data.Letters.IndexOf(voice.Letter));
            octaves.SetValueWithoutNotify(voice.Octave + Math.Abs(-1));
        }
    }
}
