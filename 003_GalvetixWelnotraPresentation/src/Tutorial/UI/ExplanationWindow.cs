/*
 * Shows a tutorial explanation popup through one static instance and forwards its button click to
 * confirmButtonPressed. Show sets the message, the target item, the snap side and a target size.
 * Update reads these each frame, eases the size toward the target and places the window beside the
 * item, kept inside the parent rectangle. With no item, or a spot outside the parent, the window
 * eases back to its starting position.
 */
using System;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Utils.MathE;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Tutorial.UI {
    public class ExplanationWindow : MonoBehaviour {
        [SerializeField] private TMP_Text content;
        [SerializeField] private Button stepCompleteButton;

        [SerializeField] private float minWidth = 400f;
        [SerializeField] private float maxWidth = 920f;
        [SerializeField] private float maxHeight = 1200f;

        [SerializeField] public float offset = 10f;
        [SerializeField] private float animSpeed = 0.2f;
        
        public UnityEvent confirmButtonPressed = new UnityEvent();

        private SnapDir _dir;

        private Vector3 _initialPosition = Vector3.zero;

        public static ExplanationWindow Instance { get; private set; }

        private void Awake() {
            // A second instance logs an error and returns before registering, recording its
            // position or wiring its button.
            if(Instance != null) {
                Debug.LogError("There are multiple instances of ExplanationWindow");
                return;
            }

            Instance = this;

            _initialPosition = transform.position;
            
            stepCompleteButton.onClick.AddListener(confirmButtonPressed.Invoke);
        }

        private Vector2 _expectedSize;
        private RectTransform _item;

        private void Update() {
            var rect = GetComponent<RectTransform>();
            
            // A fixed lerp factor per frame: with animSpeed 0.2 the size closes 20% of the
            // remaining gap each frame, so the easing depends on frame rate.
            rect.sizeDelta = Vector2.Lerp(rect.sizeDelta, _expectedSize, animSpeed);

            if(_item == null) {
                transform.position = Vector3.Lerp(transform.position, _initialPosition, animSpeed);
                return;
            }

            var vec = new Vector3[4];
            rect.GetWorldCorners(vec);

            // World corners come as bottom-left, top-left, top-right, bottom-right, so corner 3
            // minus corner 1 is (width, -height) and halfSize.y is negative.
            var halfSize = (vec[3] - vec[1]) * 0.5f;

            // The distance from the item's edge to the window centre along the snap axis is half
            // the window's extent plus offset.
            var radialOffset = _dir switch {
                SnapDir.Left or SnapDir.Right => Mathf.Abs(vec[3].x - vec[0].x) * 0.5f + offset,
                SnapDir.Up or SnapDir.Down => Mathf.Abs(vec[1].y - vec[0].y) * 0.5f + offset,
                _ => throw new ArgumentOutOfRangeException()
            };

            var itemVec = new Vector3[4];
            _item.GetWorldCorners(itemVec);

            // This value is negative, so for Up/Down posX lands on the item's horizontal centre:
            // with x 100..300, 100 - (-100) = 200.
            var itemHalfSize = (itemVec[0] - itemVec[2]) * 0.5f;

            var posX = _dir switch {
                SnapDir.Left => itemVec[0].x - radialOffset,
                SnapDir.Right => itemVec[3].x + radialOffset,
                _ => itemVec[0].x - itemHalfSize.x
            };

            var posY = _dir switch {
                SnapDir.Up => itemVec[1].y + radialOffset,
                SnapDir.Down => itemVec[0].y - radialOffset,
                _ => itemVec[1].y + itemHalfSize.y
            };
            
            var parVec = new Vector3[4];
            transform.parent.GetComponent<RectTransform>().GetWorldCorners(parVec);

            // These are the gaps between the window's edges and the parent's edges, and a negative
            // value means overflow.
            var start = posX - halfSize.x - parVec[0].x;
            var end = parVec[2].x - (posX + halfSize.x);

            var bot = posY + halfSize.y - parVec[0].y;
            var top = parVec[2].y - (posY - halfSize.y);
            
            // The overflow is pushed back inside, so start = -30 moves posX right by 30.
            if (start < 0) posX -= start;
            if (end < 0) posX += end;

            if (bot < 0) posY -= bot;
            if (top < 0) posY += top;

            // If the centre still lies outside the parent after clamping, the window falls back to
            // its initial position.
            if (posX < parVec[0].x || posX > parVec[3].x || posY < parVec[0].y || posY > parVec[1].y) {
                transform.position = Vector3.Lerp(transform.position, _initialPosition, animSpeed);
                return;
            }

            transform.position = Vector3.Lerp(transform.position, new Vector3(posX, posY, parVec[0].z), animSpeed);
        }

        public void Hide() {
            gameObject.SetActive(false);
        }

        public void SetStepCompleteEnabled(bool isEnabled) {
            stepCompleteButton.gameObject.SetActive(isEnabled);
        }

        public void Show(RectTransform item, SnapDir dir, string message, bool showButton) {
            content.text = message;
            
            gameObject.SetActive(true);

            _item = item;
            _dir = dir;

            // Text width plus 60 padding, clamped to 400..920: 300 becomes 360, then 400.
            var width = MathE.Clamp(content.GetPreferredValues().x + 60, minWidth, maxWidth);
            
            // The height is the wrapped text height plus 120 with the button or 50 without, and
            // the text box is 40 narrower and 80 or 20 shorter.
            var height = content.GetPreferredValues(width, maxHeight).y + (showButton ? 120 : 50);
            content.rectTransform.sizeDelta = new Vector2(width - 40, height - (showButton ? 80 : 20));
            
            _expectedSize = new Vector2(width, height);
        }
    }
}
