/*
 * Shows or hides the shuffle and custom-sequence controls according to the sequencer direction
 * cell. Awake checks every serialized reference, subscribes to the direction cell and wires the
 * shuffle button, whose click writes a reshuffle of the active algorithm to the database. On each
 * direction change, the shuffle-length button shows only for Shuffle and the shuffle button for
 * Shuffle or Sequence. The shuffle area shows for the four ascending/descending orders and for
 * Shuffle, while the sequence area and the add button show only for Sequence.
 */
using Galvetix.Welnotra.App;
using static Galvetix.Welnotra.App.Cells.Db;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Utils.Assertions;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.SequencerUI
{
    public class SequencerDirectionConfig : MonoBehaviour
    {
        [SerializeField] Button shuffleButton;
        [SerializeField] GameObject shuffleLengthButton;
        [SerializeField] GameObject shuffleArea;

        [SerializeField] GameObject sequenceArea;
        [SerializeField] GameObject addSequenceItemButton;

        void Awake()
        {
            // References are checked before the subscription is made, so a missing reference fails
            // here rather than inside the change handler.
            shuffleButton.ShouldNotBeNull();
            shuffleLengthButton.ShouldNotBeNull();
            shuffleArea.ShouldNotBeNull();
            sequenceArea.ShouldNotBeNull();
            addSequenceItemButton.ShouldNotBeNull();

            Cells.SequencerDirection.Subscribe(OnArpDirectionChanged);
            shuffleButton.onClick.AddListener(OnShuffleClicked);
        }

        void OnDestroy() => Cells.SequencerDirection.Unsubscribe(OnArpDirectionChanged);

        void OnArpDirectionChanged()
        {
            var arpDirection = Cells.SequencerDirection.Value;
            shuffleLengthButton.SetActive(arpDirection == SortOrder.Shuffle);
            // Example: for Sequence, the shuffle button is shown, the shuffle-length button and
            // the shuffle area are hidden, and the sequence area is shown.
            shuffleButton.gameObject.SetActive(arpDirection is SortOrder.Shuffle or SortOrder.Sequence);

            SetShuffleAreaEnabled(arpDirection is SortOrder.Ascending or SortOrder.Descending
                or SortOrder.DescendingAscending or SortOrder.AscendingDescending
                or SortOrder.Shuffle);

            SetSequenceEnabled(arpDirection is SortOrder.Sequence);
        }

        static void OnShuffleClicked() =>
            DbUtils.UpdateDb(rep => rep.ActivePalette.APSetting.Sequencer.Value.ShuffleActiveAlgorithm());

        void SetSequenceEnabled(bool sequenceEnabled)
        {
            sequenceArea.SetActive(sequenceEnabled);
            addSequenceItemButton.SetActive(sequenceEnabled);
        }

        void SetShuffleAreaEnabled(bool shuffleEnabled) => shuffleArea.SetActive(shuffleEnabled);
    }
}
