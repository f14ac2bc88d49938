/*
 * A numbered chip paired with an invisible placeholder in layoutList. The placeholder carries a
 * 36-wide LayoutElement and an AnimateToLayout that moves the visible chip toward the placeholder,
 * so reordering placeholders with SetIndex animates the chips. Enabling, disabling and destroying
 * the chip is mirrored onto its placeholder.
 */
using Galvetix.Welnotra.Presentation.Animation.AnimatedLayout;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.SequencerUI {
    public class ShuffleItem : MonoBehaviour {
        [SerializeField] private TMP_Text label;
        public int Value { get; private set; }
        private GameObject _layoutItem;

        /// <summary>
        /// Instantiate runs OnEnable before Create assigns the placeholder, so the null check is
        /// needed.
        /// </summary>
        private void OnEnable() {
            if (_layoutItem != null) {
                _layoutItem.SetActive(true);
            }
        }

        private void OnDisable() {
            if (_layoutItem != null) {
                _layoutItem.SetActive(false);
            }
        }

        private void OnDestroy() {
            Destroy(_layoutItem);
        }

        public static ShuffleItem Create(GameObject prefab, int value, Transform layoutList, Transform itemList) {
            var shuffleItem = Instantiate(prefab, itemList).GetComponent<ShuffleItem>();
            shuffleItem.Value = value;
            // The label is one-based: a value of 0 shows "1".
            shuffleItem.label.text = (value + 1).ToString();

            shuffleItem._layoutItem = new GameObject(value.ToString());
            shuffleItem._layoutItem.AddComponent<LayoutElement>().preferredWidth = 36;
            var layoutAnimator = shuffleItem._layoutItem.AddComponent<AnimateToLayout>();
            layoutAnimator.layoutElement = shuffleItem.transform as RectTransform;
            layoutAnimator.AnimateMove = true;
            // SetParent keeps the world position, so the local z is reset to 0 afterwards to keep
            // the placeholder flat in the list.
            shuffleItem._layoutItem.transform.SetParent(layoutList);
            var pos = shuffleItem._layoutItem.transform.localPosition;
            pos.z = 0;
            shuffleItem._layoutItem.transform.localPosition = pos;
            return shuffleItem;
        }

        /// <summary>
        /// The sibling index sets the placeholder's slot in layoutList, which the chip then
        /// animates toward.
        /// </summary>
        public void SetIndex(int index) {
            _layoutItem.transform.SetSiblingIndex(index);
        }
    }
}
