/*
 * Dashboard menu item that shows the name of the selected entry's inversion value, refreshed on
 * every selection change.
 */
namespace Galvetix.Welnotra.Presentation.Components.Dashboard {

    [UnityEngine.RequireComponent(typeof(Galvetix.Welnotra.Presentation.Components.Settings.AvailabilityChecks.InversionAvailable))]
    public class InversionDashboardItem : Galvetix.Welnotra.Presentation.Components.Dashboard.Abstract.MenuDashboardItem {
        
        public InversionDashboardItem() {}
        protected override void HandleSelectedEntryChanged (Galvetix.Welnotra.Domain.Repository.Models.Abstract.SettingEntry entry) {
            // Reads entry.Setting directly, so this relies on the selection handler being given a
            // non-null entry.
            value.text = Galvetix.Welnotra.Domain.DataStructs.InversionExtensions.Name(entry.Setting.Inversion.Value);
        }
    }
    
}
