/*
 * Keeps a list of palette rows in step with the repository's palette collection. Awake registers
 * Factory with the base list and clears any children left in the list container. It then maps the
 * repository cell to a read-only palette list and subscribes to it, so each change is passed to
 * SetData. Factory builds every row as a PaletteListItem that shares the one PaletteEditor.
 */
using Galvetix.Welnotra.Presentation.EntryGameObjectList;
using UnityEngine;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;
using Galvetix.Welnotra.Domain.Repository.Interface;

namespace Galvetix.Welnotra.Presentation.Components.Palette {
    using Domain.Repository.Models;
    using Domain.Repository.Models.Ids;
    using Domain.Repository.Values.Immutable;
    using StateManagement.CellStructure;
    using Utils;
    using Utils.Assertions;
    using Utils.ReadOnly;

    public class PaletteEntryList : EntryGameObjectList.EntryGameObjectList {
        [SerializeField] private GameObject palettePrefab;
        [SerializeField] private PaletteEditor editWindow;
        private Cell<ReadOnlyList<Palette>> _palettes;
        
        private void Awake()
        {
            Initialize(Factory);
            palettePrefab.ShouldNotBeNull();
            editWindow.ShouldNotBeNull();
            list.DestroyAllChildren();
            
            _palettes = App.Cells.Db.Cells.Repository.Map(a => new ReadOnlyList<Palette>(a.Palettes));
            _palettes.Subscribe(PalettesChanged, true);
        }

        protected void OnDestroy() {
            // The mapped cell is disposed here, before the base teardown runs.
            _palettes.Dispose();
            base.OnDestroy();
        }

        private EntryGameObject Factory(IEntry entry) {
            // Entries must be palettes; the assertion rejects any other entry type.
            var palette = entry.ShouldBeA<Palette>();
            return PaletteListItem.Create(palettePrefab, list, palette, editWindow);
        }
        
        
        private void PalettesChanged()
        {
            SetData(_palettes.Value);
        }
    }
}
