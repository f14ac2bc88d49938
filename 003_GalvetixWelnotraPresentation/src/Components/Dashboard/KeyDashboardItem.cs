/*
 * Shows the current key's display name, independent of the selected entry. Awake subscribes
 * OnKeyChanged to the key cell and OnDestroy unsubscribes the same method. The empty selection
 * handler leaves the label to key changes alone.
 */
namespace Galvetix.Welnotra.Presentation.Components.Dashboard {

    [UnityEngine.RequireComponent(typeof(Galvetix.Welnotra.Presentation.Components.Settings.AvailabilityChecks.KeyAvailable))]
    public class KeyDashboardItem : Galvetix.Welnotra.Presentation.Components.Dashboard.Abstract.MenuDashboardItem {
        
        public KeyDashboardItem() {}
        protected void Awake () {
            base.Awake();
            Galvetix.Welnotra.App.Cells.Db.Cells.Key.Subscribe(OnKeyChanged, true);
        }
        protected void OnDestroy () {
            Galvetix.Welnotra.App.Cells.Db.Cells.Key.Unsubscribe(OnKeyChanged);
            base.OnDestroy();
        }
        protected override void HandleSelectedEntryChanged (Galvetix.Welnotra.Domain.Repository.Models.Abstract.SettingEntry entry) {}
        private void OnKeyChanged () {
            Galvetix.Welnotra.Domain.DataStructs.Letter key = Galvetix.Welnotra.App.Cells.Db.Cells.Key.Value;
            value.text = Galvetix.Welnotra.Domain.DataStructs.LetterExtensions.DisplayName(key);
        }
    }
    
}
