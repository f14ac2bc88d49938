/*
 * Opens the settings window through the window manager when this object's Button is clicked.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Presentation.Window;
using Galvetix.Welnotra.Utils.Assertions;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.SelectionMode {
    public class SelectionModeSettingsComponent : MonoBehaviour {
        public CWindowManager windowManager;
        public GameObject settingsWindow;

        private void Awake() {
            // Both references are checked in Awake, before the listener is added.
            windowManager.ShouldNotBeNull();
            settingsWindow.ShouldNotBeNull();
            GetComponent<Button>().onClick.AddListener(ShowSettings);
        }

        private void ShowSettings() {
            windowManager.OpenWindow(settingsWindow);
        }
    }
}
