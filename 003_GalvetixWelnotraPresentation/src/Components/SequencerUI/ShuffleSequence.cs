/*
 * Shows the shuffle order as numbered chips and refreshes when the sequencer settings or the audio
 * state change. For the Locked, Random and OrderedChaos directions all chips are hidden. Otherwise
 * the sequencer's algorithm orders the indices 0 to length−1. Existing chips are reused by value,
 * missing ones are created, each is placed in shuffle order, and chips not in the result are
 * hidden. Chips are kept in _shuffleItems and hidden rather than destroyed, so the pool only
 * grows.
 */
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.App;
using static Galvetix.Welnotra.App.Cells.Audio;
using static Galvetix.Welnotra.App.Cells.Db;
using Galvetix.Welnotra.App.Stores.Audio.States;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values.Sequencer;
using Galvetix.Welnotra.StateManagement.CellStructure;
using Galvetix.Welnotra.Utils;
using JetBrains.Annotations;
using System;
using TMPro;
using UnityEngine;
using Stream = Galvetix.Welnotra.StateManagement.CellStructure.Abstract.Stream;

namespace Galvetix.Welnotra.Presentation.Components.SequencerUI {
    public class ShuffleSequence : MonoBehaviour {
        [SerializeField] private GameObject shuffleItemPrefab;
        [SerializeField] private Transform layoutList;
        [SerializeField] private Transform itemList;

        private readonly List<ShuffleItem> _shuffleItems = new();

        private Stream _onArpChanged;

        private void Awake() {
            // One subscription covers both cells; the returned Stream is disposed in OnDestroy.
            _onArpChanged = CellExtensions.SubscribeAll(OnArpChanged, true, App.Cells.Db.Cells.Sequencer,
                App.Cells.Audio.Cells.State);
        }

        /// <summary>
        /// Refreshes on enable so the chips reflect changes made while the object was inactive.
        /// </summary>
        private void OnEnable() {
            OnArpChanged();
        }

        private void OnDestroy() {
            _onArpChanged.Dispose();
        }

        private void OnArpChanged() {
            var seq = App.Cells.Db.Cells.Sequencer.Value.Value;
            var audioState = App.Cells.Audio.Cells.State.Value;
            // While playing with a played list, its count sets the length, for example 4 notes
            // give indices 0–3; otherwise 12 indices are used.
            var length = audioState.Playing && audioState.Played != null ? audioState.Played.Count : 12;
            List<ShuffleItem> availableItems;

            switch (seq.Direction) {
                case SortOrder.Locked:
                case SortOrder.Random:
                case SortOrder.OrderedChaos:

                    foreach (var item in _shuffleItems) {
                        item.gameObject.SetActive(false);
                    }

                    return;
            }

            var shuffle = seq.Algorithm.GenerateSequence(Enumerable.Range(0, length).ToList(),
                seq.IncludeBass).ToList();
            // Working copy: matched chips are removed from it, so what remains at the end are
            // chips not in this sequence.
            availableItems = _shuffleItems.ToList();
            for (var i = 0; i < shuffle.Count; i++) {
                // Because matched chips leave availableItems, each existing chip is used at most
                // once per refresh.
                var shuffleItem = availableItems.FirstOrDefault(item => item.Value == shuffle[i]);
                if (shuffleItem == null) {
                    shuffleItem = ShuffleItem.Create(shuffleItemPrefab, shuffle[i], layoutList, itemList);
                    _shuffleItems.Add(shuffleItem);
                }
                else {
                    shuffleItem.gameObject.SetActive(true);
                    availableItems.Remove(shuffleItem);
                }

                // Slots are assigned from sibling index 1 upward in shuffle order.
                shuffleItem.SetIndex(i + 1);
            }

            // Leftover chips are hidden, which also hides their placeholders through OnDisable.
            foreach (var item in availableItems) {
                item.gameObject.SetActive(false);
            }
        }
    }
}
