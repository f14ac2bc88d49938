/*
 * Makes a separate RectTransform, layoutElement, copy this object's size every frame and follow
 * its position. Vertical changes snap at once, and horizontal changes restart an accelerating
 * catch-up. The component also runs in edit mode, but the lagged motion only happens in play mode.
 * When animateMove is off, the element is pinned to this object's position. Enabling or disabling
 * this component shows or hides the element.
 */
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Animation.AnimatedLayout {
    [ExecuteAlways]
    [RequireComponent(typeof(RectTransform))]
    public class AnimateToLayout : MonoBehaviour {
        [SerializeField] private bool animateMove = true;
        [SerializeField] public RectTransform layoutElement;

        private float _animTime;
        private float _delayTime;
        private Vector3 _movingTo;
        private Transform _ogParent;
        private RectTransform _transform;
        private float _velocity;

        /// <summary>
        /// Turning animation off reparents layoutElement under this transform and remembers its old
        /// parent. Turning it back on restores that parent.
        /// </summary>
        public bool AnimateMove {
            get {
                return animateMove;
            }
            set {
                if (animateMove == value) {
                    return;
                }

                if (animateMove && layoutElement != null) {
                    _ogParent = layoutElement.parent;
                    layoutElement.SetParent(_transform);
                } else if (layoutElement != null && _ogParent != null) {
                    layoutElement.SetParent(_ogParent);
                }

                animateMove = value;
            }
        }

        /// <summary>
        /// Seeds _movingTo with the current position so that the first frame is not read as a move.
        /// </summary>
        private void Start() {
            _transform = GetComponent<RectTransform>();

            if (layoutElement != null) {
                layoutElement.position = _transform.position;
                layoutElement.sizeDelta = _transform.sizeDelta;
            }

            _movingTo = _transform.position;
        }

        private void Update() {
            if (layoutElement != null) {
                layoutElement.sizeDelta = _transform.sizeDelta;

                var parentPos = _transform.position;
                var childPos = layoutElement.position;

                if (Application.isPlaying && animateMove) {
                    // Movement is detected against the last recorded target, not against the
                    // element's own position.
                    var xMoving = !Mathf.Approximately(parentPos.x, _movingTo.x);

                    // if layout is the same as parent y, just assume they have the same y all the time and move it there
                    if (!Mathf.Approximately(parentPos.y, _movingTo.y)) {
                        // Vertical moves are applied immediately and are never animated.
                        _movingTo = parentPos;

                        var pos = layoutElement.position;
                        pos.y = parentPos.y;
                        layoutElement.position = pos;
                    }

                    // if the parent position has changed, reset delay and animation time
                    if (xMoving) {
                        // Any horizontal move restarts the acceleration from zero.
                        _movingTo = parentPos;
                        _delayTime = 0;
                        _animTime = 0;
                    }

                    if (!Mathf.Approximately(childPos.x, parentPos.x)) {
                        // _delayTime is only ever set to 0, so the factor is
                        // deltaTime*20*animTime²/0.15. At 60 fps this gives about 0.022 after 0.1
                        // s and 0.2 after 0.3 s, clamped to the range 0.001 to 1.
                        _animTime += Time.deltaTime;

                        // get lag amount
                        _velocity = Mathf.Clamp(Time.deltaTime * 20 * (_animTime * _animTime / (_delayTime + 0.15f)), 0.001f, 1f);

                        // snap into place when close enough
                        if (Mathf.Abs(childPos.x - parentPos.x) < 0.1f) {
                            // Within 0.1 units the element snaps fully into place, and the return
                            // skips the lerp for this frame.
                            layoutElement.position = parentPos;
                            return;
                        }

                        // Move \ wait for delay
                        if (_animTime >= _delayTime) {
                            layoutElement.position = new Vector3(Mathf.Lerp(childPos.x, parentPos.x, _velocity),
                                parentPos.y, parentPos.z);
                        }
                    }
                } else if (!animateMove) {
                    // In edit mode with animateMove on, only the size is synced and the position
                    // is left alone.
                    layoutElement.position = parentPos;
                }
            }
        }

        /// <summary>
        /// The element's active state mirrors this component's enabled state.
        /// </summary>
        private void OnEnable() {
            if (layoutElement != null) {
                layoutElement.gameObject.SetActive(true);
            }
        }

        private void OnDisable() {
            if (layoutElement != null) {
                layoutElement.gameObject.SetActive(false);
            }
        }
    }
}
