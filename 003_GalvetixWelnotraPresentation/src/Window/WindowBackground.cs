using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Utils.MathE;
using Galvetix.Welnotra.Utils.PropertyAttributes;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Window {
    /// <summary>
    /// CWindow controls the scale and clickability of windows via canvas group,
    /// which is convenient for a lot of things but causes one issue: the
    /// cursor outline is inaccurate for close/browse/etc buttons!
    /// Using a button matching the canvas that's always at the back
    /// provides a minimal extra layer, which helps with dynamic layouts
    /// because all that's needed if is the window events so it can
    /// match the window transform
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class WindowBackground : MonoBehaviour
    {
        [SerializeField, RequireReference] private Button button;
        [SerializeField] public bool showInEditor;

        public UnityEvent clicked;

        /// <summary>
        /// Kept in 0..1 so the setter always writes a valid alpha to the image colour.
        /// </summary>
        private float _alpha;
        public float Alpha {
            get => _alpha;
            set {
                _alpha = value.Clamp(0f, 1f);
                button.image.color = button.image.color.SetA(_alpha);
            }
        }

        /// <summary>
        /// The image is switched on for play mode regardless of the editor flag, and the backdrop
        /// starts hidden until a window shows it.
        /// </summary>
        private void Awake() {
            button.onClick.AddListener(Close);
            button.image.enabled = true;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The image is only visible in the editor when showInEditor is set, so the backdrop does
        /// not cover the scene while editing layouts.
        /// </summary>
        private void OnValidate() {
            if (button == null) {
                button = GetComponent<Button>();
            }
            
            button.image.enabled = (Application.isPlaying || showInEditor);
        }

        /// <summary>
        /// Only raises the clicked event; whoever listens decides what closing means.
        /// </summary>
        public void Close() {
            clicked?.Invoke();
        }
    }
}
