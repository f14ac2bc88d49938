/*
 * Each frame divides the layout rect's width-to-height ratio by the reference aspect and scales
 * the object from initialScale by that factor, capped at 1.5. A 1920×1080 reference (1.78) against
 * a 1000×1000 rect gives 0.5625. A 3000×1000 rect gives 1.69, which is capped to 1.5.
 */
using Galvetix.Welnotra.Utils.PropertyAttributes;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.UnityLayout {
    /// <summary>
    /// A somewhat hacky component for scaling a 3d object
    /// with respect to a rectTransform, as well as to some
    /// initial "3d aspect ratio"
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    [ExecuteAlways]
    public class Map3DToLayout : MonoBehaviour
    {
        [SerializeField] public Vector2 aspect = new Vector2(1920f, 1080f);
        [SerializeField, RequireReference] public Transform object3D;
        [SerializeField, RequireReference] public RectTransform layoutElement;
        [SerializeField] public Vector3 initialScale = Vector3.zero;

        private float _aspectRatio;
        private float _prevDelta;

        private void Awake() {
            _aspectRatio = aspect.x / aspect.y;
        }

        private void Update() {
            Vector2 size = layoutElement.rect.size;
            float currentRatio = size.x / size.y;
            float delta = Mathf.Min(1.5f, currentRatio / _aspectRatio);
            // A 0×0 rect yields NaN, which is skipped, and the scale is rewritten only when the
            // factor changes.
            if (!float.IsNaN(delta) && !Mathf.Approximately(delta, _prevDelta)) {
                _prevDelta = delta;
                object3D.localScale = initialScale * delta;
            }
        }

        private void OnValidate() {
            // Setting both aspect components to zero captures the current rect size and object
            // scale as the new reference.
            if (aspect.x == 0f && aspect.y == 0f) {
                aspect = layoutElement.rect.size;
                initialScale = object3D.localScale;
            }
            _aspectRatio = aspect.x / aspect.y;
        }
    }
}
