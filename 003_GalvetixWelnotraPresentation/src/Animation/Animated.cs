/*
 * Keeps track of every DOTween tweener started through Animate so that all of them can be killed
 * together, which happens automatically in OnDestroy. Animate marks a tween recyclable and adds it
 * to a list. An onKill hook removes it from that list again, and onComplete kills it and runs the
 * caller's callback once the last loop ends. The height and move helpers build a tween and route
 * it through Animate. Fadeable builds on this: Fade stops its running tweens, fades images and
 * texts, sets button interactivity, recurses into child Fadeables and raises onFade.
 */
using DG.Tweening;
using Galvetix.Welnotra.Utils.MathE;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
///     UI element that can do recyclable animations that can be killed when GameObject is destroyed
/// </summary>
namespace Galvetix.Welnotra.Presentation.Animation {
    public class Animated : MonoBehaviour {
        /// <summary>
        /// Holds only live tweens, because each one removes itself in its onKill hook, so Animating
        /// is true exactly while something is still running.
        /// </summary>
        private readonly List<Tweener> _animations = new List<Tweener>();

        public bool Animating => _animations.Count > 0;

        protected void OnDestroy() {
            StopAnimating();
        }

        public Tweener Animate(Tweener tweener, Action onComplete = null) {
            tweener.SetRecyclable();
            _animations.Add(tweener);

            // Killing from anywhere, whether through StopAnimating, completion or DOTween itself,
            // drops the tween from the list.
            tweener.onKill += () => _animations.Remove(tweener);
            tweener.onComplete += () => {
                // onComplete also fires per loop on looping tweens, so the kill and the callback
                // wait until CompletedLoops reaches Loops.
                if (!tweener.hasLoops || tweener.CompletedLoops() >= tweener.Loops()) {
                    // Passing false kills the tween without forcing it to its end state; the kill
                    // then triggers the removal hook above.
                    tweener.Kill(false);
                    onComplete?.Invoke();
                }
            };

            return tweener;
        }

        /// <summary>
        /// This overload defaults to 0.5 seconds, while the GameObject overload defaults to 0.25.
        /// </summary>
        public Tweener AnimateHeight(float height, float duration = 0.5f, Ease ease = Ease.OutQuad) {
            return AnimateHeight(gameObject, height, duration, ease);
        }

        /// <summary>
        /// Needs a RectTransform on go. The width is kept from the current sizeDelta and only the
        /// height is tweened.
        /// </summary>
        public Tweener AnimateHeight(GameObject go, float height, float duration = 0.25f, Ease ease = Ease.OutQuad) {
            var rectT = go.GetComponent<RectTransform>();
            var animation = rectT.DOSizeDelta(new Vector2(rectT.sizeDelta.x, height), duration).SetEase(ease);

            Animate(animation);
            return animation;
        }

        public Tweener AnimateMove(Vector3 position, float duration = 0.15f, Ease ease = Ease.InOutCirc) {
            return AnimateMove(gameObject, position, duration, ease);
        }

        public Tweener AnimateMove(GameObject go, Vector3 position, float duration = 0.15f,
            Ease ease = Ease.InOutCirc) {
            // DOMove tweens the world-space position, not the local one.
            var animation = go.transform.DOMove(position, duration).SetEase(ease);

            Animate(animation);
            return animation;
        }

        public void StopAnimating() {
            // The loop works on a copy because each Kill fires onKill, which removes items from
            // _animations while it is being iterated.
            var delete = _animations.ToList();

            foreach (var animation in delete) {
                animation?.Kill();
            }
        }
    }

    public sealed class Fadeable : Animated {
        [SerializeField] private Button[] buttons;
        [SerializeField] private Image[] images;
        [SerializeField] private TMPro.TMP_Text[] texts;
        [SerializeField] private Fadeable[] fadeables;

        [SerializeField] private UnityEvent<float> onFade;

        private bool _inView;
        public bool InView { 
            get {
                return _inView;
            }
            set {
                _inView = value;
                foreach (var f in fadeables) {
                    // Setting the flag cascades recursively down the whole tree of child
                    // Fadeables.
                    f.InView = InView;
                }
            }
        }

        public void Fade(float value, float duration = 0.5f) {
            // When not in view, the requested value is ignored and everything fades to 0.
            var targetAlpha = InView ? value : 0f;

            // Kills fades that are still running so that an old tween cannot fight the new target
            // alpha.
            StopAnimating();

            foreach (var image in images) {
                Animate(image.DOFade(targetAlpha, duration));
            }

            foreach (var text in texts) {
                Animate(text.DOFade(targetAlpha, duration));
            }

            foreach (var button in buttons) {
                // Example: Fade(0.3f) while in view makes buttons interactable, and the same call
                // while out of view targets 0 and disables them.
                button.interactable = targetAlpha != 0f;
            }

            foreach (var fadeable in fadeables) {
                // Children get the already resolved alpha and always a 0.5 second duration,
                // whatever duration was passed; each child still applies its own InView.
                fadeable.Fade(targetAlpha, 0.5f);
            }

            onFade?.Invoke(targetAlpha);
        }
    }
}
