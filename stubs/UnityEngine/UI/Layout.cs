// Stands in for UnityEngine.UI's auto layout (ILayoutElement, ILayoutController, LayoutGroup, LayoutElement,
// ContentSizeFitter, LayoutUtility, LayoutRebuilder). Layout runs as the engine's does, once a frame after
// LateUpdate: for each layout root, widths are asked for from the leaves up and set from the root down,
// then the same for heights. LayoutGroup gives its subclasses the engine's child placement arithmetic.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }

    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public interface ILayoutGroup : ILayoutController
    {
    }

    public interface ILayoutSelfController : ILayoutController
    {
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        private readonly List<RectTransform> m_RectChildren = new List<RectTransform>();
        private Vector2 m_TotalMinSize = Vector2.zero;
        private Vector2 m_TotalPreferredSize = Vector2.zero;
        private Vector2 m_TotalFlexibleSize = Vector2.zero;

        /// <summary>
        /// Setting padding or childAlignment here does not mark the layout for rebuild, unlike
        /// Unity's LayoutGroup. LayoutDriver still lays out every active group at the end of the
        /// next frame.
        /// </summary>
        public RectOffset padding
        {
            get => m_Padding;
            set => m_Padding = value;
        }

        public TextAnchor childAlignment
        {
            get => m_ChildAlignment;
            set => m_ChildAlignment = value;
        }

        protected RectTransform rectTransform => transform as RectTransform;

        /// <summary>The active children with a RectTransform that take part in layout.</summary>
        protected List<RectTransform> rectChildren => m_RectChildren;

        /// <summary>Collects rectChildren; subclasses call it first.</summary>
        public virtual void CalculateLayoutInputHorizontal()
        {
            m_RectChildren.Clear();
            foreach (Transform child in transform)
            {
                // Unlike Unity, no child is left out for ignoreLayout, since this stub's
                // LayoutElement has no such setting, so every active child with a RectTransform is
                // collected.
                if (!(child is RectTransform rect) || !child.gameObject.activeInHierarchy) continue;
                m_RectChildren.Add(rect);
            }
        }

        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        public virtual float minWidth => GetTotalMinSize(0);
        public virtual float preferredWidth => GetTotalPreferredSize(0);
        public virtual float flexibleWidth => GetTotalFlexibleSize(0);
        public virtual float minHeight => GetTotalMinSize(1);
        public virtual float preferredHeight => GetTotalPreferredSize(1);
        public virtual float flexibleHeight => GetTotalFlexibleSize(1);
        public virtual int layoutPriority => 0;

        protected float GetTotalMinSize(int axis) => axis == 0 ? m_TotalMinSize.x : m_TotalMinSize.y;
        protected float GetTotalPreferredSize(int axis) => axis == 0 ? m_TotalPreferredSize.x : m_TotalPreferredSize.y;
        protected float GetTotalFlexibleSize(int axis) => axis == 0 ? m_TotalFlexibleSize.x : m_TotalFlexibleSize.y;

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            if (axis == 0)
            {
                m_TotalMinSize.x = totalMin;
                m_TotalPreferredSize.x = totalPreferred;
                m_TotalFlexibleSize.x = totalFlexible;
            }
            else
            {
                m_TotalMinSize.y = totalMin;
                m_TotalPreferredSize.y = totalPreferred;
                m_TotalFlexibleSize.y = totalFlexible;
            }
        }

        /// <summary>
        /// Places a child along one axis: pos is measured from the parent's left (axis 0) or top (axis 1)
        /// edge to the child's edge, and size is its width or height.
        /// </summary>
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect == null) return;
            rect.SetInsetAndSizeFromParentEdge(axis == 0 ? RectTransform.Edge.Left : RectTransform.Edge.Top, pos, size);
        }

        protected override void OnEnable() => SetDirty();

        protected override void OnDisable() => SetDirty();

        protected void SetDirty()
        {
            if (IsActive()) LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }
    }

    public class LayoutElement : UIBehaviour, ILayoutElement
    {
        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }

        /// <summary>
        /// These are plain properties: setting one does not mark the layout for rebuild as Unity's
        /// LayoutElement does.
        /// </summary>
        public virtual float minWidth { get; set; } = -1;
        public virtual float minHeight { get; set; } = -1;
        public virtual float preferredWidth { get; set; } = -1;
        public virtual float preferredHeight { get; set; } = -1;
        public virtual float flexibleWidth { get; set; } = -1;
        public virtual float flexibleHeight { get; set; } = -1;
        public virtual int layoutPriority { get; set; } = 1;

        protected override void OnEnable() => LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour, ILayoutSelfController
    {
        /// <summary>
        /// Unity's FitMode also has MinSize between these two, so PreferredSize is 1 here but 2 in
        /// Unity, and the same integer names different modes in the two.
        /// </summary>
        public enum FitMode
        {
            Unconstrained,
            PreferredSize
        }

        [SerializeField] protected FitMode m_HorizontalFit = FitMode.Unconstrained;
        [SerializeField] protected FitMode m_VerticalFit = FitMode.Unconstrained;

        public FitMode horizontalFit
        {
            get => m_HorizontalFit;
            set => m_HorizontalFit = value;
        }

        public FitMode verticalFit
        {
            get => m_VerticalFit;
            set => m_VerticalFit = value;
        }

        public virtual void SetLayoutHorizontal() => Fit(0);

        public virtual void SetLayoutVertical() => Fit(1);

        private void Fit(int axis)
        {
            var fit = axis == 0 ? m_HorizontalFit : m_VerticalFit;
            if (fit == FitMode.Unconstrained || !(transform is RectTransform rect)) return;
            rect.SetSizeWithCurrentAnchors((RectTransform.Axis) axis, LayoutUtility.GetPreferredSize(rect, axis));
        }

        protected override void OnEnable() => LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
    }

    public static class LayoutUtility
    {
        public static float GetPreferredSize(RectTransform rect, int axis) =>
            axis == 0 ? GetPreferredWidth(rect) : GetPreferredHeight(rect);

        public static float GetPreferredWidth(RectTransform rect) =>
            Mathf.Max(GetLayoutProperty(rect, e => e.minWidth, 0), GetLayoutProperty(rect, e => e.preferredWidth, 0));

        public static float GetPreferredHeight(RectTransform rect) =>
            Mathf.Max(GetLayoutProperty(rect, e => e.minHeight, 0), GetLayoutProperty(rect, e => e.preferredHeight, 0));

        /// <summary>
        /// The value from the enabled layout elements on the object: the highest priority wins, negative
        /// values are ignored, and among equal priorities the largest value is taken.
        /// </summary>
        public static float GetLayoutProperty(RectTransform rect, System.Func<ILayoutElement, float> property,
            float defaultValue)
        {
            if (rect == null) return 0;
            var min = defaultValue;
            var maxPriority = int.MinValue;
            foreach (var element in rect.GetComponents<ILayoutElement>())
            {
                if (element is Behaviour b && !b.isActiveAndEnabled) continue;
                var priority = element.layoutPriority;
                if (priority < maxPriority) continue;
                var value = property(element);
                if (value < 0) continue;
                if (priority > maxPriority)
                {
                    min = value;
                    maxPriority = priority;
                }
                else if (value > min)
                {
                    min = value;
                }
            }

            return min;
        }
    }

    public static class LayoutRebuilder
    {
        private static readonly HashSet<RectTransform> Dirty = new HashSet<RectTransform>();
        private static LayoutDriver _driver;

        /// <summary>Lays out the layout root above rect at the end of this frame.</summary>
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect == null) return;
            // Unlike Unity, which drops the request when rect is its own layout root and has no
            // enabled layout controller, the rect is always queued here.
            Dirty.Add(rect);
            if (_driver == null)
            {
                var go = new GameObject("[Layout]");
                Object.DontDestroyOnLoad(go);
                _driver = go.AddComponent<LayoutDriver>();
            }
        }

        /// <summary>Lays out rect and everything under it now.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform rect)
        {
            if (rect == null || !rect.gameObject.activeInHierarchy) return;
            Calculate(rect, e => e.CalculateLayoutInputHorizontal());
            Control(rect, c => c.SetLayoutHorizontal());
            Calculate(rect, e => e.CalculateLayoutInputVertical());
            Control(rect, c => c.SetLayoutVertical());
        }

        internal static void RebuildDirty()
        {
            var roots = Dirty.Where(r => r != null).Select(LayoutRoot).Distinct().ToList();
            Dirty.Clear();
            foreach (var root in roots) ForceRebuildLayoutImmediate(root);
        }

        // The topmost rect above this one whose parent is still laid out by a layout group.
        private static RectTransform LayoutRoot(RectTransform rect)
        {
            var root = rect;
            while (root.parent is RectTransform parent && parent.GetComponents<ILayoutGroup>()
                       .Any(g => !(g is Behaviour b) || b.isActiveAndEnabled))
                root = parent;
            return root;
        }

        private static void Calculate(RectTransform rect, System.Action<ILayoutElement> action)
        {
            // Every active descendant is visited here and in Control. Unity's rebuilder skips a
            // subtree whose rect has no enabled layout element or group, and its control pass
            // skips rects with no enabled controller.
            foreach (Transform child in rect)
                if (child is RectTransform r && child.gameObject.activeInHierarchy)
                    Calculate(r, action);
            foreach (var element in rect.GetComponents<ILayoutElement>())
                if (!(element is Behaviour b) || b.isActiveAndEnabled)
                    action(element);
        }

        private static void Control(RectTransform rect, System.Action<ILayoutController> action)
        {
            var controllers = rect.GetComponents<ILayoutController>()
                .Where(c => !(c is Behaviour b) || b.isActiveAndEnabled).ToList();
            foreach (var c in controllers.Where(c => c is ILayoutSelfController)) action(c);
            foreach (var c in controllers.Where(c => !(c is ILayoutSelfController))) action(c);
            foreach (Transform child in rect)
                if (child is RectTransform r && child.gameObject.activeInHierarchy)
                    Control(r, action);
        }
    }

    /// <summary>The hidden object that runs the frame's layout after LateUpdate, as the engine's canvas update does.</summary>
    internal class LayoutDriver : MonoBehaviour
    {
        private void LateUpdate()
        {
            // Unlike Unity, which lays out only what was marked, every active layout group and
            // size fitter is marked again each frame, so changes that were never marked still take
            // effect.
            foreach (var group in FindObjectsOfType<LayoutGroup>())
                if (group.isActiveAndEnabled)
                    LayoutRebuilder.MarkLayoutForRebuild(group.transform as RectTransform);
            foreach (var fitter in FindObjectsOfType<ContentSizeFitter>())
                if (fitter.isActiveAndEnabled)
                    LayoutRebuilder.MarkLayoutForRebuild(fitter.transform as RectTransform);
            LayoutRebuilder.RebuildDirty();
        }
    }
}
