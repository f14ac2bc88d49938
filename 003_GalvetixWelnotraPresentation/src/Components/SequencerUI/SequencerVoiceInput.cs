/*
 * One text field for one entry of the custom sequence, found by the row's sibling index under its
 * parent. Edits are parsed and written to that index of the active palette's custom sequence.
 * Changes to the sequence cell rewrite the field's text, with _ignoreUpdate set during the refresh
 * so its text change is not taken as an edit. Entries are stored zero-based, with -2 standing for
 * "b", and shown one-based.
 */
using Galvetix.Welnotra.App;
using static Galvetix.Welnotra.App.Cells.Db;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Utils.MathE;
using TMPro;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components.SequencerUI
{
    public class SequencerVoiceInput : MonoBehaviour
    {
        [SerializeField] TMP_InputField input;

        bool _ignoreUpdate;

        void Start()
        {
            Cells.CustomSequence.Subscribe(OnSequenceChanged);
            input.onEndEdit.AddListener(OnInputEdited);
        }

        void OnDestroy() => Cells.CustomSequence.Unsubscribe(OnSequenceChanged);


        /// <summary>
        /// The prefab must carry a SequencerVoiceInput component, or this returns null.
        /// </summary>
        public static SequencerVoiceInput Create(Transform parent, GameObject prefab)
        {
            return Instantiate(prefab, parent).GetComponent<SequencerVoiceInput>();
        }

        public void Remove()
        {
            var index = GetIndex();

            DbUtils.UpdateDb(rep => rep.ActivePalette.APSetting.Sequencer.Value.CustomSequence.RemoveAt(index));
        }

        public void Swap(int a, int b)
        {
            DbUtils.UpdateDb(rep => rep.ActivePalette.APSetting.Sequencer.Value.CustomSequence.Move(a, b));
        }

        /// <summary>
        /// The row's position among its siblings is its index into the sequence, so rows must stay
        /// in sequence order.
        /// </summary>
        int GetIndex() => transform.GetSiblingIndex();

        void OnInputEdited(string value)
        {
            if (_ignoreUpdate) return;

            // The index is read before the update so the lambda writes to this row's entry.
            var index = GetIndex();

            DbUtils.UpdateDb(rep =>
            {
                var ac = rep.ActivePalette.APSetting.Sequencer.Value.CustomSequence;

                // Examples: "B" stores -2 and shows "b"; "5" stores 4 and shows "5"; "20" clamps
                // to 11 and shows "12"; "x" fails to parse, leaving 0, so it stores -1 and shows
                // "0".
                var isBFlat = value.ToLower().StartsWith("b");
                int.TryParse(value.Trim(), out var index0);
                var indexVal = isBFlat ? -2 : MathE.Clamp(index0 - 1, -1, 11);

                input.text = isBFlat ? "b" : (indexVal + 1).ToString();

                ac.SetAt(index, indexVal);
            });
        }

        void OnSequenceChanged()
        {
            _ignoreUpdate = true;
            var index = GetIndex();
            var seq = Cells.CustomSequence.Value.Value;
            // A row past the end of the sequence, as while surplus rows are being removed, keeps
            // its text.
            if (index < seq.Count)
            {
                var noteIndex = seq[index];
                if (noteIndex == -2)
                    input.text = "b";
                else
                    input.text = (seq[index] + 1).ToString();
            }

            _ignoreUpdate = false;
        }
    }
}
