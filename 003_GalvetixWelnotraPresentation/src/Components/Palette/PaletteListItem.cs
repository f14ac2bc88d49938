/*
 * One row of the palette list. It shows a palette's name, highlights the row when that palette is
 * active, selects the palette on click, and opens the shared PaletteEditor from the edit button.
 * Rows are made only through Create, which instantiates the prefab, wires the buttons and
 * subscribes to the ActivePalette cell that OnDestroy later releases. Because one editor serves
 * every row, OnEdit attaches this row's handlers to the editor's events, and each exit path
 * (confirm, cancel, save template) removes them again.
 */
using Michsky.UI.ModernUIPack;
using Galvetix.Welnotra.StateManagement.CellStructure;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Galvetix.Welnotra.Utils.Assertions;

namespace Galvetix.Welnotra.Presentation.Components.Palette {
    using App;
    using StateManagement.CellStructure.Abstract;
    using Domain.Repository.Models;
    using Domain.Repository.Models.Ids;
    using Domain.Repository.Values.Immutable;
    using EntryGameObjectList;
    
    public class PaletteListItem : EntryGameObject {
        [SerializeField] public Button button; 
        [SerializeField] public TMPro.TMP_Text nameField;
        [SerializeField] public Image background;
        [SerializeField] public Button editButton;
        private PaletteEditor _editWindow;
        
        protected void OnDestroy() {
            App.Cells.Db.Cells.ActivePalette.Unsubscribe(OnActivePaletteChanged);
            base.OnDestroy();
        }
        
        public static PaletteListItem Create(
            GameObject prefab,
            Transform parent,
            Palette palette,
            PaletteEditor editWindow
        ) {
            // The prefab must carry a PaletteListItem component; the assertions that follow check
            // its serialized references.
            var item = Instantiate(prefab, parent).GetComponent<PaletteListItem>();
            
            item.button.ShouldNotBeNull();
            item.nameField.ShouldNotBeNull();
            item.background.ShouldNotBeNull();
            item.editButton.ShouldNotBeNull();
            item._editWindow = editWindow;
            item.Entry = palette;
            
            App.Cells.Db.Cells.ActivePalette.Subscribe(item.OnActivePaletteChanged);
            item.button.onClick.AddListener(item.OnSelected);
            item.editButton.onClick.AddListener(item.OnEdit);
            
            return item;
        }
        
        /// <summary>
        /// Moves the palette found at index a, by its id, to position b, all inside one repository
        /// update.
        /// </summary>
        public void Swap(int a, int b) {
            App.DbUtils.UpdateDb(rep => 
            {
                var items = rep.Palettes;
                items.Move(items[a].PaletteId, b);
            });
        }
        
        protected override void UpdateUI() {
            var palette = Entry as Palette;
            palette.ShouldNotBeNull();
            nameField.text = palette.Name;
            OnActivePaletteChanged();
        }
        
        #region Editor
        
        /// <summary>
        /// The active row gets white text on an opaque background; any other row gets gray text on
        /// a background at 10% alpha.
        /// </summary>
        private void OnActivePaletteChanged()
        {
            var activePalette = App.Cells.Db.Cells.ActivePalette.Value;
            var isActive = Entry.Id.Equals(activePalette.Id);
            nameField.color = isActive ? Color.white : Color.gray;
            background.color = background.color.SetA(isActive ? 1 : .1f);
        }

        private void OnEdit() 
        {
            // Editing also makes this palette the active one, so the editor always works on the
            // highlighted palette.
            SelectPalette();
            var palette = Entry as Palette;
            _editWindow.manager.windowTitle.text = palette!.Name;
            _editWindow.SetFields(palette.Name, palette.Description);
            // These handlers stay on the shared editor until RemoveListeners runs. If they were
            // left in place, confirming from another row would also save into this palette.
            _editWindow.saveTemplate.AddListener(SaveTemplate);
            _editWindow.manager.onConfirm.AddListener(OnEditSave);
            _editWindow.manager.onCancel.AddListener(RemoveListeners);
            _editWindow.manager.OpenWindow();
        }

        /// <summary>
        /// On confirm, the listeners are removed first. The editor's NewName and Description are
        /// then stored on the repository palette that has this entry's id.
        /// </summary>
        private void OnEditSave() {
            RemoveListeners();
            var entry = Entry as Palette;
            App.DbUtils.UpdateDb(rep => {
                var palette = rep.Palettes[entry!.PaletteId];
                palette.Name = _editWindow.NewName;
                palette.Description = _editWindow.Description;
            });
        }
        
        private void OnSelected() {
            SelectPalette();
        }
        
        private void RemoveListeners() {
            _editWindow.saveTemplate.RemoveListener(SaveTemplate);
            _editWindow.manager.onConfirm.RemoveListener(OnEditSave);
            _editWindow.manager.onCancel.RemoveListener(RemoveListeners);
        }
        
        /// <summary>
        /// Unlike the confirm path, this one closes the window itself. It then stores the name and
        /// description on the palette and also on the snapshot built from it, so the template
        /// carries the edited values.
        /// </summary>
        private void SaveTemplate() {
            RemoveListeners();
            _editWindow.manager.CloseWindow();
            var entry = Entry as Palette;
            App.DbUtils.UpdateDb(rep => {
                var palette = rep.Palettes[entry!.PaletteId];
                palette.Name = _editWindow.NewName;
                palette.Description = _editWindow.Description;
                var snapshot = rep.BuildSnapshot(entry, true);
                snapshot.Palette.Name = _editWindow.NewName;
                snapshot.Palette.Description = _editWindow.Description;
            });
        }
        #endregion
        
        private void SelectPalette() {
            var entry = Entry.ShouldBeA<Palette>();
            
            // The layer selection and ActivePaletteId are set in one Transact call so the layer
            // and the repository agree on the active palette.
            App.Services.Get<CellTree>().Transact(() => {
                App.Cells.PDb.UpdateActiveLayerTransaction(l => l
                    .SetSelectedEntryId(entry.PaletteId));
                
                App.DbUtils.UpdateDbTransaction(rep =>
                {
                    rep.ActivePaletteId = entry.PaletteId;
                });
            });
        }
    }
}
