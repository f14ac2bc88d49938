/*
 * Shows and hides a fullscreen panel by switching four things together: its parent Canvas, its
 * GraphicRaycaster, a dim background, and the window object. Clicking the background hides the
 * window, and Start hides it once so the panel begins closed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Palette
{
    using Utils;
    using Utils.Assertions;
    using Window;

    public class PaletteFullscreenWindow : MonoBehaviour 
    {
        [SerializeField] private WindowBackground windowBackground;
        [SerializeField] private GameObject window;

        private void Start() {
            windowBackground.clicked.AddListener(Hide);
            Hide();
        }

        private void OnDestroy() {
            windowBackground.clicked.RemoveListener(Hide);
        }

        /// <summary>
        /// In the editor, an unset window falls back to this component's own game object.
        /// </summary>
        private void OnValidate() {
            if (window == null) {
                window = gameObject;
            }
        }
        public void Hide() {
            // Returns early when the window is already hidden, so repeated calls leave the canvas
            // and raycaster untouched.
            if (!Visible()) return;
            GetComponentInParent<Canvas>().enabled = false;
            GetComponentInParent<GraphicRaycaster>().enabled = false;
            windowBackground.gameObject.SetActive(false);
            window.gameObject.Hide();
        }

        public void SetVisible(bool visible) {
            if (visible) { Show(); }
            else { Hide(); }
        }

        public void Show() {
            GetComponentInParent<Canvas>().enabled = true;
            GetComponentInParent<GraphicRaycaster>().enabled = true;
            windowBackground.gameObject.SetActive(true);
            // The background is reset to quarter opacity on every Show.
            windowBackground.Alpha = 0.25f;
            window.gameObject.Show();
        }

        public bool Visible() => window.gameObject.Visible();
    }
}
