/*
 * Keeps one voice-input row under the list transform for each entry of the custom sequence cell,
 * adding or removing rows at the end whenever the cell changes. AddVoice only writes a new entry
 * to the database and creates no row itself; rows are created and destroyed only in the
 * subscription handler, so the row count follows the sequence length.
 */
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.App;
using static Galvetix.Welnotra.App.Cells.Db;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components.SequencerUI
{
    public class CustomSequenceUI : MonoBehaviour
    {
        [SerializeField] GameObject voiceInputPrefab;

        [SerializeField] Transform list;

        readonly List<SequencerVoiceInput> _inputs = new();

        void Awake() => Cells.CustomSequence.Subscribe(OnArpSequenceChanged);

        void OnDestroy()
        {
            Cells.CustomSequence.Unsubscribe(OnArpSequenceChanged);
            _inputs.Clear();
        }

        public void AddVoice() => DbUtils.UpdateDb(r => r.ActivePalette.APSetting.Sequencer.Value.CustomSequence.Add());


        void OnArpSequenceChanged()
        {
            // Example: a sequence of 5 entries with 3 rows gives 2, so two rows are created; 2
            // entries with 3 rows gives -1, so the last row is destroyed.
            var difference =
                Cells.CustomSequence.Value.Value.Count - _inputs.Count;
            if (difference > 0)
            {
                for (var i = 0; i < difference; i++) _inputs.Add(SequencerVoiceInput.Create(list, voiceInputPrefab));

                return;
            }

            if (difference < 0)
            {
                difference = -difference;
                // Rows are removed from the end so the rows that stay keep their sibling order,
                // which SequencerVoiceInput uses as its index into the sequence.
                var lastItems = _inputs.TakeLast(difference);
                foreach (var item in lastItems) Destroy(item.gameObject);

                _inputs.RemoveRange(_inputs.Count - difference, difference);
            }
        }
    }
}
