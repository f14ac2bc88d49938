/*
 * Shows the last selected cymatic's scale name and enables the menu button only when the scale
 * availability check passes. Awake asserts the value label exists, then subscribes
 * LastSelectedCymaticChanged to the last-selected-cymatic cell. OnDestroy unsubscribes it.
 */
namespace Galvetix.Welnotra.Presentation.Components.Dashboard {

    [UnityEngine.RequireComponent(typeof(Galvetix.Welnotra.Presentation.Components.Settings.AvailabilityChecks.ScaleAvailable))]
    public class ScaleDashboardItem : Galvetix.Welnotra.Presentation.Components.Dashboard.Abstract.MenuDashboardItem {
        
        public ScaleDashboardItem() {}
        protected void Awake () {
            base.Awake();
            Galvetix.Welnotra.Utils.Assertions.PreconditionExtensions.ShouldNotBeNull(value, null);
            Galvetix.Welnotra.App.Cells.PDb.Cells.LastSelectedCymatic.Subscribe(LastSelectedCymaticChanged, true);
        }
        protected void OnDestroy () {
            Galvetix.Welnotra.App.Cells.PDb.Cells.LastSelectedCymatic.Unsubscribe(LastSelectedCymaticChanged);
            base.OnDestroy();
        }
        protected override void HandleSelectedEntryChanged (Galvetix.Welnotra.Domain.Repository.Models.Abstract.SettingEntry entry) {}
        private void LastSelectedCymaticChanged () {
            Galvetix.Welnotra.Domain.Repository.Models.Cymatic cymatic = Galvetix.Welnotra.App.Cells.PDb.Cells.LastSelectedCymatic.Value;
            UpdateDisplay(cymatic);
            // This assignment runs after UpdateDisplay and decides the final text. It clears the
            // label to null when no cymatic is selected.
            value.text = cymatic != null ? Galvetix.Welnotra.Domain.DataStructs.ScaleExtensions.Name(cymatic.Scale) : null;
        }
        private void UpdateDisplay (Galvetix.Welnotra.Domain.Repository.Models.Cymatic cymatic) {
            // With no cymatic the button is disabled, and the text is left for the caller to set.
            if (cymatic == null) {
                button.interactable = false;
                value.color = UnityEngine.Color.white;
                return;
            }
            button.interactable = available.Available(cymatic);
            value.color = UnityEngine.Color.white;
            value.text = Galvetix.Welnotra.Domain.DataStructs.ScaleExtensions.Name(cymatic.Scale);
        }
    }
    
}
