/*
 * Dashboard menu item for spacing that requires the SpacingAvailable component and adds no
 * behavior of its own. Its selection handler is empty.
 */
namespace Galvetix.Welnotra.Presentation.Components.Dashboard {

    [UnityEngine.RequireComponent(typeof(Galvetix.Welnotra.Presentation.Components.Settings.AvailabilityChecks.SpacingAvailable))]
    public class SpacingDashboardItem : Galvetix.Welnotra.Presentation.Components.Dashboard.Abstract.MenuDashboardItem {
        
        public SpacingDashboardItem() {}
        protected override void HandleSelectedEntryChanged (Galvetix.Welnotra.Domain.Repository.Models.Abstract.SettingEntry entry) {}
    }
    
}
