/*
 * A singleton overlay image that is shown or hidden and sized over its parent or over a given
 * RectTransform. Dark mode dims what lies under it; otherwise the alpha is nearly zero, so the
 * image is almost invisible but still covers the area.
 */
using Galvetix.Welnotra.App;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Tutorial.UI {
    public class ClickBlocker : MonoBehaviour {
        [SerializeField] private UnityEngine.UI.Image image;

        public static ClickBlocker Instance { get; private set; }

        /// <summary>
        /// A second instance logs an error and leaves the first one registered.
        /// </summary>
        private void Awake() {
            if (Instance != null) {
                UnityEngine.Debug.LogError("There are multiple instances of ClickBlocker");
                return;
            }

            Instance = this;
        }

        public void SetEnabled(bool isEnabled, bool dark, RectTransform rect = null) {
            image.color = image.color.SetA(dark ? 0.9f : 0.001f);
            gameObject.SetActive(isEnabled);
            // The blocker is resized even when it is being disabled.
            Cover(rect);
        }

        private void Cover(RectTransform rect) {
            Transform t = transform;
            if (rect == null) {
                Vector3[] corners = new Vector3[4];
                RectTransform parentRect = t.parent.GetComponent<RectTransform>();
                parentRect.GetWorldCorners(corners);
                t.position = corners[0];
                ((RectTransform)t).sizeDelta = parentRect.sizeDelta;
                return;
            }

            Vector3[] corners2 = new Vector3[4];
            rect.GetWorldCorners(corners2);
            t.position = corners2[0];
            Vector3 worldSize = corners2[2] - corners2[0];
            Vector3 scale = t.lossyScale;
            ((RectTransform)t).sizeDelta = new Vector2(worldSize.x / scale.x, worldSize.y / scale.y);
        }
    }
}
