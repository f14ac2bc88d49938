using System.Collections.Generic;
using Galvetix.Welnotra.Utils.Assertions;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Window {
    /// <summary>
    /// Shows one window at a time over a dimmed background; a click on the background closes it.
    /// Windows queued while another is open are shown, in order, as each one closes.
    /// </summary>
    public class CWindowManager : MonoBehaviour {
        [SerializeField] public WindowBackground background;

        private readonly Queue<GameObject> _queuedWindows = new Queue<GameObject>();

        public static CWindowManager Instance { get; private set; }

        /// <summary>
        /// The window shown now, or null when none is.
        /// </summary>
        public GameObject ActiveWindow { get; private set; }

        public bool Visible => ActiveWindow != null;

        private void Awake() {
            Instance = this;
            background.ShouldNotBeNull();
            background.clicked.AddListener(CloseWindow);
        }

        private void OnDestroy() {
            background.clicked.RemoveListener(CloseWindow);
            if (Instance == this) {
                Instance = null;
            }
        }

        /// <summary>
        /// Closes the open window, if it is another one, and shows this one where it last was.
        /// </summary>
        public void OpenWindow(GameObject window) {
            // The window being replaced closes first, so its Close runs before the new one opens.
            if (ActiveWindow != null && ActiveWindow != window) {
                Hide(ActiveWindow);
            }

            Show(window);
        }

        /// <summary>
        /// Anchors the window at a point given as a fraction of its parent's size: 0, 0 is the
        /// bottom left and 1, 1 the top right; the window's own matching corner sits on that point.
        /// </summary>
        public void OpenWindow(GameObject window, float normalizedPosX, float normalizedPosY) {
            if (window.transform is RectTransform rect) {
                var point = new Vector2(normalizedPosX, normalizedPosY);
                rect.anchorMin = point;
                rect.anchorMax = point;
                rect.pivot = point;
                rect.anchoredPosition = Vector2.zero;
            }

            OpenWindow(window);
        }

        /// <summary>
        /// Shows the window now when none is open, or after the windows before it have closed.
        /// </summary>
        public FullscreenWindow QueueWindow(GameObject window) {
            if (ActiveWindow == null) {
                Show(window);
            }
            else {
                _queuedWindows.Enqueue(window);
            }

            return window.GetComponent<FullscreenWindow>();
        }

        /// <summary>
        /// Closes the open window and shows the next queued one, if any.
        /// </summary>
        public void CloseWindow() {
            if (ActiveWindow != null) {
                Hide(ActiveWindow);
            }

            ActiveWindow = null;
            background.gameObject.SetActive(false);

            if (_queuedWindows.Count > 0) {
                Show(_queuedWindows.Dequeue());
            }
        }

        private void Show(GameObject window) {
            ActiveWindow = window;
            background.gameObject.SetActive(true);
            background.Alpha = 0.25f;

            // Windows without a FullscreenWindow are plain objects that are switched on and off.
            var fullscreenWindow = window.GetComponent<FullscreenWindow>();
            if (fullscreenWindow != null) {
                fullscreenWindow.Open();
            }
            else {
                window.SetActive(true);
            }
        }

        private static void Hide(GameObject window) {
            var fullscreenWindow = window.GetComponent<FullscreenWindow>();
            if (fullscreenWindow != null) {
                fullscreenWindow.Close();
            }
            else {
                window.SetActive(false);
            }
        }
    }
}
