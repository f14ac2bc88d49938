/*
 * A singleton arrow that points at a UI element from one side. Show sets the target and direction
 * and swaps the sprite. Each Update recomputes where the arrow should sit beside the target, eases
 * it toward that point and bobs the image along the pointing axis. Hide only disables the image,
 * so the target and the movement are kept.
 */
using Galvetix.Welnotra.Domain.DataStructs;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Tutorial.UI {
    public class TutorialArrow : MonoBehaviour {
        [SerializeField] UnityEngine.UI.Image image;

        [SerializeField] Sprite left;
        [SerializeField] Sprite right;
        [SerializeField] Sprite up;
        [SerializeField] Sprite down;

        [SerializeField] private float offset = 50;
        [SerializeField] private float speed = 5;
        [SerializeField] private float amplitude = 5;
        [SerializeField] private float animSpeed = .2f;
        [SerializeField] private SnapDir dir;
        
        /// <summary>
        /// Set by UpdateExpectedPosition and approached a fraction at a time in Update.
        /// </summary>
        private Vector3 _expectedPosition;
        private Vector3 _initialLocalImagePos;

        
        RectTransform _item;

        public static TutorialArrow Instance { get; private set; }

        void Awake() {
            if (Instance != null) {
                Debug.LogError("There is multiple TutorialArrows in the scene");
                return;
            }

            Instance = this;

            // Bobbing is added to this starting local position, so the image oscillates around
            // where it was placed in the scene.
            _initialLocalImagePos = image.transform.localPosition;
            UpdateImage();
        }

        private void Update() {
            if (_item != null) {
                UpdateExpectedPosition();
            }

            switch (dir) {
                case SnapDir.Left:
                case SnapDir.Right:
                    // Each frame the arrow closes animSpeed of the remaining distance, 20% with
                    // the field default. The bob is sin(π·speed·t)·amplitude, so speed 5 and
                    // amplitude 5 swing the image 5 units either side every 0.4 seconds. For any
                    // other dir value, neither step runs.
                    transform.position = Vector3.Lerp(transform.position, _expectedPosition, animSpeed);
                    image.transform.localPosition = _initialLocalImagePos +
                                                    Mathf.Sin(Mathf.PI * speed * Time.timeSinceLevelLoad) * amplitude *
                                                    Vector3.right;
                    break;
                case SnapDir.Up:
                case SnapDir.Down:
                    transform.position = Vector3.Lerp(transform.position, _expectedPosition, animSpeed);
                    image.transform.localPosition = _initialLocalImagePos +
                                                    Mathf.Sin(Mathf.PI * speed * Time.timeSinceLevelLoad) * amplitude *
                                                    Vector3.up;
                    break;
            }
        }

        private void OnValidate() {
            UpdateImage();
        }

        public void Hide() {
            image.enabled = false;
        }

        public void Show(RectTransform item, SnapDir snapDir) {
            image.enabled = true;
            dir = snapDir;
            _item = item;
            UpdateImage();
        }

        private void UpdateExpectedPosition()
        {
            Vector3[] itemWorldCorners = new Vector3[4];
            _item.GetWorldCorners(itemWorldCorners);

            RectTransform rectTransform = GetComponent<RectTransform>();
            Vector3[] rectCorners = new Vector3[4];
            rectTransform.GetWorldCorners(rectCorners);

            float absOffset;
            switch (dir) {
                case SnapDir.Left:
                case SnapDir.Right:
                    // Half the arrow's own world width or height plus offset, so the arrow's near
                    // edge stays offset away from the item's edge.
                    absOffset = Mathf.Abs(rectCorners[3].x - rectCorners[0].x) * 0.5f + offset;
                    break;
                case SnapDir.Up:
                case SnapDir.Down:
                    absOffset = Mathf.Abs(rectCorners[1].y - rectCorners[0].y) * 0.5f + offset;
                    break;
                default:
                    absOffset = 0;
                    break;
            } 
            
            // Corner 0 minus corner 2 is minus half the item's size, so the default branches land
            // on the item's centre. Example: with item corners (0,0) to (100,40), Up, an arrow 30
            // tall and offset 50, x = 0 + 50 = 50 and y = 40 + 15 + 50 = 105.
            Vector3 halfHeight = (itemWorldCorners[0] - itemWorldCorners[2]) * 0.5f;
            
            float x = dir switch {
                SnapDir.Left => itemWorldCorners[0].x - absOffset,
                SnapDir.Right => itemWorldCorners[3].x + absOffset,
                _ => itemWorldCorners[0].x - halfHeight.x
            };

            float y = dir switch {
                SnapDir.Up => itemWorldCorners[1].y + absOffset,
                SnapDir.Down => itemWorldCorners[0].y - absOffset,
                _ => itemWorldCorners[1].y + halfHeight.y
            };
            
            _expectedPosition =
                new Vector3(x, y, transform.parent.position.z);
        }

        private void UpdateImage()
        {
            // Uses the sprite field named for the side opposite dir. Right and any unlisted value
            // fall to the left field.
            image.sprite = dir switch {
                SnapDir.Left => right,
                SnapDir.Up => down,
                SnapDir.Down => up,
                _ => left
            };
        }
    }
}
