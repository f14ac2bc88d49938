/*
 * Binds a ValueScroller to the length of the shuffle sequence. Database changes are pushed into
 * the scroller while _ignoreUpdate is set, so they are not written back; changes made with the
 * scroller write Shuffle.Length into the active palette's sequencer. A length of 0 is displayed as
 * "Chord".
 */
using Galvetix.Welnotra.App;
using static Galvetix.Welnotra.App.Cells.Db;
using Galvetix.Welnotra.Domain.Repository.Values.Sequencer;
using Galvetix.Welnotra.Presentation.Components.ValueScroller;
using JetBrains.Annotations;
using System;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.SequencerUI {
    [RequireComponent(typeof(ValueScroller.ValueScroller))]
    public class ShuffleLength : MonoBehaviour {
        /// <summary>
        /// While true, scroller changes come from the database side and must not be written back.
        /// </summary>
        private bool _ignoreUpdate;
        private ValueScroller.ValueScroller _scroller;

        private void Awake() {
            _scroller = GetComponent<ValueScroller.ValueScroller>();
            // Both subscriptions may call back at once, such as the scroller emitting its current
            // value, and the flag keeps those calls from writing to the database.
            _ignoreUpdate = true;
            App.Cells.Db.Cells.ShuffleSequence.Subscribe(OnArpeggiatorShuffleChanged, true);
            _scroller.Value.Subscribe(ValueChanged);
            _ignoreUpdate = false;
        }

        private void OnEnable() {
            OnArpeggiatorShuffleChanged();
            UpdateDisplay();
        }

        private void OnDestroy() {
            App.Cells.Db.Cells.ShuffleSequence.Unsubscribe(OnArpeggiatorShuffleChanged);
        }

        private void OnArpeggiatorShuffleChanged() {
            _ignoreUpdate = true;
            _scroller.Value.Value = App.Cells.Db.Cells.ShuffleSequence.Value.Length;
            _ignoreUpdate = false;
        }

        private void UpdateDisplay() {
            // Only the zero case gets a custom display here.
            if (_scroller.Value.Value == 0) {
                _scroller.Display = "Chord";
            }
        }

        private void ValueChanged(int value) {
            UpdateDisplay();
            if (!_ignoreUpdate) {
                // The write goes through UpdateDbMainThread and only for changes that did not come
                // from the database.
                DbUtils.UpdateDbMainThread(rep => {
                    rep.ActivePalette.APSetting.Sequencer.Value.Shuffle.Length = value;
                });
            }
        }
    }
}
