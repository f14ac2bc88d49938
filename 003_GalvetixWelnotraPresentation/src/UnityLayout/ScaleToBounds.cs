/*
 * Holds settings for fitting a 3D object to this RectTransform through a display camera: a
 * starting scale, bounds, cached colliders, a dirty flag and the last rect seen. It also runs in
 * edit mode.
 */
using Galvetix.Welnotra.Utils.PropertyAttributes;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.UnityLayout {
    [ExecuteAlways] 
    [RequireComponent(typeof(RectTransform))]
    public class ScaleToBounds : MonoBehaviour
    {
        [SerializeField, RequireReference] public Camera displayCamera;
        [SerializeField, RequireReference] public Transform object3D;
        [SerializeField] public Vector3 initialScale = new Vector3(870f, 1300f, 500f);
        [SerializeField] public Bounds initialBounds;
        
        private Collider[] _colliders;
        private bool _dirty;
        private Rect _prevRect;
        private RectTransform _rectTransform;
    }
}
