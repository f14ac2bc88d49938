/*
 * Handles the palette selector's window actions: switching to the template window to add a
 * palette, closing every related window, and deleting the active palette. Deletion clears layer 0
 * of the active layer and removes the palette inside one CellTree transaction, then makes a
 * neighbouring palette active.
 */
using Galvetix.Welnotra.Presentation;
using Galvetix.Welnotra.StateManagement.CellStructure;
using UnityEngine;
using UnityEngine.Serialization;
using Galvetix.Welnotra.Utils;

namespace Galvetix.Welnotra.Presentation.Components.Palette {
    using App;

    public class PaletteSelectorWindow : MonoBehaviour {
        [SerializeField] private PaletteFullscreenWindow window;
        [SerializeField] private Michsky.UI.ModernUIPack.ModalWindowManager editWindow;
        [SerializeField] private PaletteFullscreenWindow paletteTemplateWindow;


        public void AddPalette() {
            window.Hide();
            paletteTemplateWindow.Show();
        }

        public void CloseWindow() {
            window.Hide();
            paletteTemplateWindow.Hide();
            editWindow.CloseWindow();
        }

        public void DeletePalette() {
            // At least one palette must remain; the editor's delete button is disabled in the same
            // case.
            if (App.DbUtils.ActiveRepository.Palettes.Count <= 1) {
                throw new System.InvalidOperationException("Must always have 1 palette");
            }

            editWindow.CloseWindow();
            App.Services.Get<CellTree>().Transact(() => {
                // Layer 0 is cleared with the lock lifted, then the lock is set back to the value
                // the layer had on entry.
                App.Cells.PDb.UpdateActiveLayerTransaction(layer => layer
                    .SetLocked(false)
                    .SetLayer(0, null)
                    .SetLocked(layer.Locked));
                
                App.DbUtils.UpdateDbTransaction(rep =>
                {
                    // one before or 0
                    var nextPalette = System.Math.Max(0, rep.Palettes.IndexOf(rep.ActivePaletteId) - 1);
                    rep.RemovePalette(rep.ActivePalette.PaletteId);
                    rep.ActivePaletteId = rep.Palettes[nextPalette].PaletteId;
                });
            });
        }
    }
}
