/*
 * Extends the toggle item with a second window. The sub-menu button, or a right click on the main
 * toggle button, queues the sub-menu. Each frame, the most recently opened instance is moved to
 * the sub-menu button's position. Left-click toggling is handled by the base class.
 */
using Galvetix.Welnotra.Presentation.Components.Dashboard.Abstract;
using Galvetix.Welnotra.Presentation.Window;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Galvetix.Welnotra.Utils.Assertions;

namespace Galvetix.Welnotra.Presentation.Components.Dashboard.Abstract {
    public class ToggleSubmenuDashboardItem : ToggleDashboardItem {
        [SerializeField] public  GameObject         subMenu;
        [SerializeField] public  Button             subMenuButton;
        private                  FullscreenWindow _subMenuInstance;

        protected new void Awake() {
            base.Awake();
            subMenuButton.ShouldNotBeNull();
            subMenu.ShouldNotBeNull();
            subMenuButton.onClick.AddListener(OpenWindow);
            // Receives clicks from every pointer button on the main button; OnPointerClick reacts
            // only to the right one.
            button.OnPointerClickAsObservable().Subscribe(OnPointerClick);
        }

        protected new void Update() {
            // Only the newest window is tracked; earlier instances stay wherever they were last
            // moved.
            if (_subMenuInstance != null) {
                var p = subMenuButton.transform.position;
                var newPos = new Vector3(p.x, p.y, p.z);
                _subMenuInstance.transform.position = newPos;
            }
        }

        protected new void OnDestroy() {
            subMenuButton.onClick.RemoveListener(OpenWindow);
            base.OnDestroy();
        }

        protected new void OnValidate() {
            base.OnValidate();
            subMenuButton.WarnIfNull( gameObject);
            subMenu.WarnIfNull( gameObject);
        }

        public void OnPointerClick(PointerEventData data) {
            // open right when we right click
            if (data.button == PointerEventData.InputButton.Right) {
                OpenWindow();
            }
        }

        private void OpenWindow() {
            // Overwrites the tracked instance on each open, so position updates move to the new
            // window.
            _subMenuInstance =  CWindowManager.Instance.QueueWindow(subMenu);
        }
    }
}
