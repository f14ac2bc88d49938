using UnityEngine;

namespace Galvetix.Welnotra.Presentation.UnityLayout {
    [ExecuteAlways]
    public class PianoScaler : MonoBehaviour
    {
        // assign in Inspector
        public GameObject your3DObject;          // has a Renderer/Collider for bounds
        public Renderer rendererFor3DObject;     // MeshRenderer or SkinnedMeshRenderer
        public RectTransform rectTransform;      // target UI area
        public Camera mainCamera;                // your UI/Overlay camera if applicable

        public float padding = 0.05f;            // 5% breathing room in normalized [0..1]
        public Vector2 offset = Vector2.zero;

        public float ogWidth = 1624.691f;

        private readonly Vector3[] _corners = new Vector3[4];
        private Vector3 _prevMax = Vector3.zero;
        private Vector3 _prevMin = Vector3.zero;
        
        private void Update() {
            FitObject();
        }

        private void FitObject() {
            if (your3DObject == null || rendererFor3DObject == null || rectTransform == null || mainCamera == null) {
                return;
            }

            // 1) Get RectTransform corners in world space and map to screen
            rectTransform.GetWorldCorners(_corners);
            // Corners 0 and 2 are bottom-left and top-right, so together they give the rect's
            // screen extent.
            Vector2 uiMin = mainCamera.WorldToScreenPoint(_corners[0]); // bottom-left
            Vector2 uiMax = mainCamera.WorldToScreenPoint(_corners[2]); // top-right

            // 2) Measure the 3D object's bounds in world then project to screen extents (axis-aligned)
            Bounds wb = rendererFor3DObject.bounds; // AABB around mesh in world
            // Both corners use the bounds' centre depth, so the projected size is measured on one
            // plane.
            Vector2 objMinS = mainCamera.WorldToScreenPoint(new Vector3(wb.min.x, wb.min.y, wb.center.z));
            Vector2 objMaxS = mainCamera.WorldToScreenPoint(new Vector3(wb.max.x, wb.max.y, wb.center.z));
            float objW = objMaxS.x - objMinS.x;
            float objH = objMaxS.y - objMinS.y;

            // 3) Compute target screen size, no rotation
            float targetWidth = uiMax.x - uiMin.x;
            float targetHeight = uiMax.y - uiMin.y;

            // 4) Scale to fit entirely within the UI area
            float scaleX = targetWidth / Mathf.Max(objW, 1e-8f);
            float scaleY = targetHeight / Mathf.Max(objH, 1e-8f);
            // The smaller axis factor keeps the whole object inside the area. Padding 0.05 takes
            // 5% off, and the result is held in 0.01..10.
            float k = Mathf.Clamp(Mathf.Min(scaleX, scaleY) * (1f - padding), 0.01f, 10f); // uniform scale

            // Multiplies the current scale rather than a stored base, so each frame's factor
            // applies on top of the previous one.
            your3DObject.transform.localScale *= k;

            // 5) Place the object center at the UI center in world space
            Vector2 uiCenterS = (uiMax + uiMin) * 0.5f;
            Vector3 uiCenterW = mainCamera.ScreenToWorldPoint(new Vector3(uiCenterS.x, uiCenterS.y, 0f));

            // Horizontal offset shrinks in proportion once the area is narrower than ogWidth and
            // never grows past 1x. For example, 812 px wide gives about 0.5.
            float scale = Mathf.Min(1f, targetWidth / ogWidth);
            
            // Only the x offset is scaled; y is applied unchanged.
            Vector2 offSet = new Vector2(offset.x * scale, offset.y); 
            
            your3DObject.transform.position = new Vector3(
                uiCenterW.x + offSet.x,
                uiCenterW.y + offSet.y,
                your3DObject.transform.position.z // keep original depth (or choose your own)
            );
        }
    }
}
