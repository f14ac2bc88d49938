/*
 * Masks everything around one UI element with four panels placed at its edges. Update calls
 * HighlightItem again every frame, so the panels follow the element as it moves or scrolls. When
 * the target changes, the previous target is released. The nearest ScrollRect above the new target
 * is stopped, scrolled to show it and disabled. StopHighlighting re-enables that ScrollRect and
 * hides the panels.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Tutorial.UI {
    public class HighlightManager : MonoBehaviour
    {
        [SerializeField] RectTransform left;
        [SerializeField] RectTransform right;
        [SerializeField] RectTransform up;
        [SerializeField] RectTransform down;

        private RectTransform _highlighted;
        
        public static HighlightManager Instance { get; private set; }
        private void Awake() {
            if (Instance != null) {
                UnityEngine.Debug.LogError("There are multiple instances of HighlightManager");
                return;
            }
            Instance = this;
        }

        private void Update() {
            if (_highlighted != null) {
                HighlightItem(_highlighted);
            }
        }

        public void HighlightItem(RectTransform item) {
            //Set up
            if (item != _highlighted) {
                StopHighlighting();
                _highlighted = item;
                HandleScrollRect(item, false);
            }
            
            // Get variables
            RectTransform rectTransform = GetComponent<RectTransform>();
            Rect rect = rectTransform.rect;
            Vector3[] rectCorners = new Vector3[4];
            rectTransform.GetWorldCorners(rectCorners);
            
            Vector3[] itemWorldCorners = new Vector3[4];
            item.GetWorldCorners(itemWorldCorners);
            Vector3[] itemLocalCorners = new Vector3[4];
            item.GetLocalCorners(itemLocalCorners);
            
            //Show highlight pop ups
            left.gameObject.SetActive(true);
            right.gameObject.SetActive(true);
            up.gameObject.SetActive(true);
            down.gameObject.SetActive(true);

            //calculate sizes
            float totalScale = item.localScale.y;
            Transform parent = item.parent;
            while (parent != null && parent.GetComponent<Canvas>() == null)
            {
                totalScale *= parent.localScale.y;
                parent = parent.parent;
            }
            
            float height = Mathf.Abs(itemLocalCorners[0].y - itemLocalCorners[1].y) * totalScale + 2;

            //Assign left
            left.position = new Vector3(itemWorldCorners[0].x, itemWorldCorners[0].y, rectCorners[0].z);
            left.sizeDelta = new Vector2(rect.width, height);
        
            //Assign right
            right.position = new Vector3(itemWorldCorners[3].x, itemWorldCorners[3].y, rectCorners[0].z);
            right.sizeDelta = new Vector2(rect.width, height);
            
            //Assign up
            up.position = new Vector3(rectCorners[1].x, itemWorldCorners[1].y, rectCorners[1].z);
            up.sizeDelta = new Vector2(rect.width, rect.height);
            
            //Assign down
            down.position = new Vector3(rectCorners[0].x, itemWorldCorners[0].y, rectCorners[0].z);
            down.sizeDelta = new Vector2(rect.width, rect.height);
        }

        public void StopHighlighting()
        {
            if (_highlighted != null) {
                HandleScrollRect(_highlighted, true);
                _highlighted = null;
            }

            left.gameObject.SetActive(false);
            right.gameObject.SetActive(false);
            up.gameObject.SetActive(false);
            down.gameObject.SetActive(false);
        }

        /// <summary>
        /// Checks the item itself first, then each ancestor, and returns the nearest ScrollRect, or
        /// null once the root is passed.
        /// </summary>
        static ScrollRect FindScrollRectInHierarchy(Transform item)
        {
            Transform t = item;
            do
            {
                ScrollRect sr = t.GetComponent<ScrollRect>();
                if (sr != null)
                    return sr;
                t = t.parent;
            } while (t != null);

            return null;
        }

        static void HandleScrollRect(RectTransform item, bool canScroll) {
            ScrollRect scrollRect = FindScrollRectInHierarchy(item);
            {
                if (scrollRect != null) {
                    // Movement is stopped before the item is brought into view, so leftover scroll
                    // velocity does not carry it away. The ScrollRect's enabled state then follows
                    // canScroll.
                    scrollRect.StopMovement();
                    PresentationUtils.BringChildIntoView(scrollRect, item, 0.25f);
                    scrollRect.enabled = canScroll;
                }
            }
        }
    }
}
