/*
 * Dashboard menu item whose follow button is enabled only when the selected entry is not a
 * cymatic.
 */
namespace Galvetix.Welnotra.Presentation.Components.Dashboard {

    public class ExpressionMenuDashboardItem : Galvetix.Welnotra.Presentation.Components.Dashboard.Abstract.MenuDashboardItem {
        
        public ExpressionMenuDashboardItem() {}
        protected override void HandleSelectedEntryChanged (Galvetix.Welnotra.Domain.Repository.Models.Abstract.SettingEntry entry) {
            followButton.Interactable = !(entry is Galvetix.Welnotra.Domain.Repository.Models.Cymatic);
        }
    }
    
}
