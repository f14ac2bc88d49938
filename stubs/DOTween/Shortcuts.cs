// Stands in for DOTween's shortcut extensions (ShortcutExtensions, DOTweenModuleUI, ShortcutExtensionsTMPText):
// each builds a tween over the target's property and registers it to run with the frames.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue,
            float duration, bool snapping = false) =>
            DOTween.To(() => target.position, x => target.position = x, endValue, duration).SetTarget(target);

        /// <summary>
        /// Here x and z are also tweened, back to their values at call time; DOTween's version
        /// tweens only y.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue,
            float duration, bool snapping = false) =>
            DOTween.To(() => target.localPosition, x => target.localPosition = x,
                new Vector3(target.localPosition.x, endValue, target.localPosition.z), duration).SetTarget(target);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue,
            float duration) =>
            DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration).SetTarget(target);

        /// <summary>Shakes the scale around its start value, ending where it began.</summary>
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f,
            int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            // This stub shakes with a regular sine and ignores randomness; DOTween's shake is
            // random.
            var tween = DOTween.To(() => target.localScale, x => target.localScale = x, target.localScale, duration)
                .SetTarget(target).SetEase(Ease.Linear);
            tween.Shake = (start, t) =>
            {
                if (t >= 1f) return start;
                var amount = strength * Mathf.Sin(t * vibrato * 2f * Mathf.PI) * (fadeOut ? 1f - t : 1f);
                return start + Vector3.one * amount;
            };
            return tween;
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Material target, Color endValue,
            float duration) =>
            DOTween.To(() => target.color, x => target.color = x, endValue, duration).SetTarget(target);
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target,
            Vector2 endValue, float duration, bool snapping = false) =>
            DOTween.To(() => target.sizeDelta, x => target.sizeDelta = x, endValue, duration).SetTarget(target);

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue,
            float duration) =>
            DOTween.To(() => target.color, x => target.color = x, endValue, duration).SetTarget(target);

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue,
            float duration) =>
            DOTween.To(() => target.color, x => target.color = x,
                new Color(target.color.r, target.color.g, target.color.b, endValue), duration).SetTarget(target);
    }

    public static class ShortcutExtensionsTMPText
    {
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this TMP_Text target, float endValue,
            float duration) =>
            DOTween.To(() => target.color, x => target.color = x,
                new Color(target.color.r, target.color.g, target.color.b, endValue), duration).SetTarget(target);
    }
}
