/*
 * Keeps a list of PaletteSnapshotItem entries in step with snapshots from local storage, uploads
 * and subscriptions. It turns a chosen snapshot, or a blank start, into a new active palette and
 * then hides its fullscreen window. The list is refreshed whenever the local snapshot cell or the
 * subscription cell changes, and that subscription is disposed on destroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.Domain.Repository;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.StateManagement.CellStructure;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;
using Galvetix.Welnotra.Utils;
using Galvetix.Welnotra.Utils.Assertions;
using Galvetix.Welnotra.FunctionalExtensions;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Palette {
    public class PaletteTemplateMenu : MonoBehaviour {
        [UsedImplicitly] [SerializeField] private GameObject paletteListItemPrefab;
        [UsedImplicitly] [SerializeField] private Transform list;
        [UsedImplicitly] [SerializeField] private PaletteFullscreenWindow window;
        [UsedImplicitly] [SerializeField] private Toggle includeSettingsToggle;

        private readonly List<PaletteSnapshotItem> _snapshotItems = new List<PaletteSnapshotItem>();

        private Stream _updateTemplates;
        
        private void Awake() {
            paletteListItemPrefab.ShouldNotBeNull();
            list.ShouldNotBeNull();
            window.ShouldNotBeNull();
            includeSettingsToggle.ShouldNotBeNull();

            _updateTemplates = CellExtensions.SubscribeAll(UpdateTemplates, true, Db.Cells.Snapshots, PDb.Cells.Subscriptions);
        }

        private void OnDestroy() {
            _updateTemplates.Dispose();
        }

        /// <summary>
        /// Builds a palette named "New Palette" and makes it active. The layer update then reads
        /// the new id back from the active repository, so it must run after UpdateDb.
        /// </summary>
        public void CreateEmptyPalette() {
            DbUtils.UpdateDb(rep => {
                var palette = rep.BuildPalette("New Palette");
                rep.ActivePaletteId = palette.PaletteId;
            });
                
            PDb.UpdateActiveLayer(layer => layer.SetLayer(Domain.DataStructs.Layer.Palette, DbUtils.ActiveRepository.ActivePaletteId));
            CloseWindow();
        }

        private void CloseWindow() {
            window.Hide();
        }

        /// <summary>
        /// The repository change and the layer selection both run inside one CellTree transaction.
        /// The include-settings toggle is read at the moment of selection.
        /// </summary>
        private void CreatePaletteFromSnapshot(Snapshot snapshot) {
            Services.Get<CellTree>().Transact(() => {
                DbUtils.UpdateDbTransaction(rep => {
                    var palette = rep.BuildPaletteFromSnapshot(snapshot, includeSettingsToggle.isOn);
                    rep.ActivePaletteId = palette.PaletteId;
                    PDb.UpdateActiveLayerTransaction(l => l.SetSelectedEntryId(rep.ActivePaletteId));
                });
            });
            CloseWindow();
        }

        /// <summary>
        /// Diffs items against current snapshots by id. With items A and B and snapshots now B and
        /// C, C gets a new item appended, A is unhooked and destroyed, and B is untouched. When
        /// anything changed, items are reordered in list order starting at child index 2, leaving
        /// the container's first two children in front; the third item lands at index 4.
        /// </summary>
        private void UpdateTemplates() {
            var snapshots =
                Db.Cells.Snapshots.Value
                    .Concat(PDb.Cells.Uploaded.Value.Where(s => s is Snapshot).Cast<Snapshot>())
                    .Concat(PDb.Cells.Subscriptions.Value.Where(s => s is Snapshot).Cast<Snapshot>())
                    .ToList();

            var newSnapsToAdd = snapshots
                .Where(t => !_snapshotItems.Any(ti => ti.SnapshotId.Equals(t.Id))).ToArray();
            
            var itemsThatNoLongerExist = _snapshotItems
                .Where(ti => !snapshots.Any(t => ti.SnapshotId.Equals(t.Id))).ToArray();

            foreach (var snap in newSnapsToAdd) {
                var item = PaletteSnapshotItem.Create(paletteListItemPrefab, list, snap);
                item.selected.AddListener(CreatePaletteFromSnapshot);
                _snapshotItems.Add(item);
            }

            foreach (var snapshot in itemsThatNoLongerExist) {
                var item = _snapshotItems.First(ti => ti.SnapshotId.Equals(snapshot.SnapshotId));
                item.selected.RemoveListener(CreatePaletteFromSnapshot);
                _snapshotItems.Remove(item);
                // DestroyImmediate removes the object from the container at once, before sibling
                // indexes are reassigned.
                DestroyImmediate(item.gameObject);
            }
            
            //Update sibling indexes on each new SnapshotItem in order
            if (newSnapsToAdd.Any() || itemsThatNoLongerExist.Any())
                for (var i = 0; i < _snapshotItems.Count; i++)
                    _snapshotItems[i].transform.SetSiblingIndex(i + 2);
        }
    }
}
