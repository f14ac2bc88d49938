/*
 * Lets the user step one spacing value of the selected entry up or down. Each button listens to
 * the selected spacing cell to grey itself out when a step would leave the allowed range. On click
 * it writes the stepped value back through a database update.
 */
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.App;
using UnityEngine;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.SpacingMenu
{
    public class SpacingButton : MonoBehaviour
    {
        [SerializeField] private UnityEngine.UI.Button button;
        /// <summary>
        /// Which slot of the spacing value this button steps; SpacingElement sets it in its own
        /// Awake.
        /// </summary>
        [SerializeField] public int index;
        [SerializeField] private int direction;
        
        // INITIALIZATION

        private void Awake()
        {
            Cells.PDb.Cells.SelectedSpacing.Subscribe(SelectedSpacingChanged, true);
        }

        private void OnDestroy()
        {
            Cells.PDb.Cells.SelectedSpacing.Unsubscribe(SelectedSpacingChanged);
        }
        
        // INPUT HANDLING
        
        public void OnClick()
        {
            DbUtils.UpdateDb(
                rep =>
                {
                    var spacing = Cells.PDb.GetDbSelectedEntry(rep).Setting.Spacing;
                    // The stepped value is not clamped here; the range check in
                    // SelectedSpacingChanged is what keeps it between -3 and 3.
                    var value = spacing.Value[index] + direction;
                    // Clearing Follow makes the entry keep its own spacing instead of a followed
                    // one.
                    spacing.Follow = false;
                    spacing.Value.Update(index, value);
                });
        }

        private void SelectedSpacingChanged()
        {
            var spacing = Cells.PDb.Cells.SelectedSpacing.Value?.Value;
            if (spacing == null) return;
            var value = spacing[index] + direction;
            // The button is enabled only if one more step stays in range: with slot value 3 and
            // direction +1, 4 fails, so the button turns grey.
            button.enabled = value >= -3 && value <= 3;
            button.image.color = button.enabled ? Color.white : Color.gray;
        }
    }
}
