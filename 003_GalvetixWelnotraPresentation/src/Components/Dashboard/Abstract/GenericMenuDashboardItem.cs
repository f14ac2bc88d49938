/*
 * Opens a menu window from a button and hands the opened window to a separate MenuDashboardItem,
 * which then keeps it positioned. Editor validation finds that item on this object and copies the
 * shared fields and the button onto it.
 */
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Presentation.Window;
using UnityEngine;
using UnityEngine.UI;
using Galvetix.Welnotra.Utils.Assertions;

namespace Galvetix.Welnotra.Presentation.Components.Dashboard.Abstract {
    public class GenericMenuDashboardItem : DashboardItem {
        [SerializeField] public MenuDashboardItem dashboardItem;
        [SerializeField] public GameObject        menu;
        [SerializeField] public Button            button;

        protected new void Awake() {
            base.Awake();
            button.ShouldNotBeNull();
            dashboardItem.ShouldNotBeNull();
            
            // Without a menu prefab no listener is added, so the button opens nothing.
            if (menu != null) {
                button.onClick.AddListener(OpenWindow);
            }
        }

        protected new void OnValidate() {
            base.OnValidate();

            if (dashboardItem == null) {
                dashboardItem = GetComponent<MenuDashboardItem>();
            }

            if (dashboardItem != null) {
                CopyFields(dashboardItem);
                dashboardItem.button = button;
            }
            button.WarnIfNull(gameObject);
            dashboardItem.WarnIfNull( gameObject);
        }
        
        protected override void HandleSelectedEntryChanged(SettingEntry entry) {}

        private void OpenWindow() {
            // Each click queues a new window and overwrites the stored reference, so only the
            // latest window follows the dashboard.
            dashboardItem.Menu =  CWindowManager.Instance.QueueWindow(menu);
        }
    }
}
