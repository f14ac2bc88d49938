/*
 * Sidebar button that opens a configured window through the CWindowManager singleton. Awake
 * asserts that the window is set, OnValidate warns in the editor when it is missing, and a click
 * opens it at normalized position x 0, y 0.98.
 */
using Galvetix.Welnotra.Presentation.Components.Sidebar.Abstract;
using Galvetix.Welnotra.Presentation.Window;
using Galvetix.Welnotra.Utils.Assertions;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Sidebar
{
    public class SidebarMenu : SidebarButton
    {
        [SerializeField] public GameObject window;

        private void Awake()
        {
            base.Awake();
            window.ShouldNotBeNull();
        }

        private void OnValidate()
        {
            base.OnValidate();
            window.WarnIfNull(gameObject);
        }

        protected override void OnClick()
        {
            CWindowManager.Instance.OpenWindow(window, normalizedPosX: 0f, normalizedPosY: .98f);
        }
    }
}
