/*
 * Each frame, while following is enabled and a window has been assigned, moves that menu window to
 * the button's position.
 */
using Galvetix.Welnotra.Presentation.Window;
using UnityEngine;
using UnityEngine.UI;
using Galvetix.Welnotra.Utils.Assertions;


namespace Galvetix.Welnotra.Presentation.Components.Dashboard.Abstract {
    public abstract class MenuDashboardItem : DashboardItem {
        /// <summary>
        /// Defaults to true; when it is off, the menu stays where it opened.
        /// </summary>
        [SerializeField] private bool menuFollowDashboard = true;
        [SerializeField] public  Button button;
        public                   FullscreenWindow Menu { get; set; }

        protected new void Awake() {
            base.Awake();
            button.ShouldNotBeNull();
        }

        private void Update() {
            if (menuFollowDashboard) {
                if (Menu != null) {
                    var p = button.transform.position;
                    // Copies the button's world position onto the menu every frame; while Menu is
                    // null nothing moves.
                    var newPos = new Vector3(p.x, p.y, p.z);
                    Menu.transform.position = newPos;
                }
            }
        }

        protected new void OnValidate() {
            base.OnValidate();
            button.WarnIfNull( gameObject);
        }
    }
}
