/*
 * Shows the active palette's name on a dashboard button, steps the active palette backward or
 * forward with the left and right buttons, and opens the fullscreen palette window from the main
 * button. The label follows the ActivePaletteName cell, which Awake subscribes to and OnDestroy
 * releases, so it refreshes after any change to the active palette, including changes made here.
 * Arrow presses write the new active id to the repository and the matching selection to the active
 * layer, both inside one CellTree transaction.
 */
using Michsky;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Palette
{
    using App;
    using StateManagement.CellStructure;
    using Utils.Assertions;
    using Utils.MathE;

    public class PaletteDashboardButton : MonoBehaviour {
        [SerializeField] private GameObject layout;
        [SerializeField] private Button button;
        [SerializeField] private TMPro.TMP_Text activePaletteName;
        [SerializeField] private Button left, right;
        [SerializeField] private PaletteFullscreenWindow window;
        
        private void Awake() {
            layout.ShouldNotBeNull();
            button.ShouldNotBeNull();
            left.ShouldNotBeNull();
            right.ShouldNotBeNull();
            activePaletteName.ShouldNotBeNull();
            window.ShouldNotBeNull();
            
            button.onClick.AddListener(OnButtonClicked);
            left.onClick.AddListener(OnLeftClicked);
            right.onClick.AddListener(OnRightClicked);

            // Paired with the Unsubscribe in OnDestroy; without it a destroyed component would
            // keep receiving name changes.
            App.Cells.Db.Cells.ActivePaletteName.Subscribe(OnActivePaletteNameChanged);
        }
        
        private void OnDestroy()
        {
            App.Cells.Db.Cells.ActivePaletteName.Unsubscribe(OnActivePaletteNameChanged);
        }

        /// <summary>
        /// The left button passes -1 and the right button passes +1. With three palettes, max is 2,
        /// so pressing right at index 2 gives 3, which is handed to Wrap together with the 0..max
        /// range.
        /// </summary>
        private static void IncrementActivePalette(int direction)
        {
            // The repository write and the layer selection are issued inside one Transact call so
            // both stores point at the same palette.
            App.Services.Get<CellTree>().Transact(() => 
                App.DbUtils.UpdateDbTransaction(rep =>
                { 
                    // update selection
                    var max = rep.Palettes.Count - 1;
                    var activeId = rep.ActivePaletteId;
                    var activeIndex = rep.Palettes.IndexOf(activeId);
                    var nextIndex = (activeIndex + direction).Wrap(0, max);
                    rep.ActivePaletteId = rep.Palettes[nextIndex].PaletteId;
            
                    // update cymatic
                    App.Cells.PDb.UpdateActiveLayerTransaction(l => l
                        .SetSelectedEntryId(rep.ActivePaletteId));
                })
            );
        }

        private void OnActivePaletteNameChanged()
        {
            string newName = App.Cells.Db.Cells.ActivePaletteName.Value;
            activePaletteName.text = newName;
        }
        
        private void OnButtonClicked()
        {
            // Points the active layer at the repository's current active palette before opening
            // the window, keeping the two in step.
            App.Cells.PDb.UpdateActiveLayer(l => l
                .SetSelectedEntryId((App.Cells.Db.Cells.ActivePalette.Value).PaletteId));
            
            window.Show();
        }

        private static void OnLeftClicked() => IncrementActivePalette(-1);

        private static void OnRightClicked() => IncrementActivePalette(1);
    }
}
