/*
 * On Awake, swaps the sprites of its normal and selected content for the configured icons and
 * wires the Unity button so a click asks windowManager to open the panel named by text. The click
 * is wired only if windowManager and button are already assigned when Awake runs.
 */
using JetBrains.Annotations;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.MUIExtensions {
    [ExecuteAlways]
    public class TabButton : MonoBehaviour {
        [UsedImplicitly] public string text = string.Empty;

        [SerializeField] public WindowManager windowManager;

        [SerializeField] private Button button;
        [SerializeField] private TabButtonContent normal;
        [SerializeField] private TabButtonContent selected;

        [SerializeField] private Sprite normalIcon;
        [SerializeField] private Sprite selectedIcon;

        private void Awake() {
            if (normal != null && normalIcon != null)
                normal.Image = normalIcon;

            if (selected != null && selectedIcon != null)
                selected.Image = selectedIcon;

            //Unity Engine not MUI
            if (windowManager != null && button != null) {
                // Clearing first keeps repeated Awake calls from stacking duplicate click handlers
                // on the button.
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() => {
                    windowManager.OpenPanel(text);
                });
            }
        }
    }
}
