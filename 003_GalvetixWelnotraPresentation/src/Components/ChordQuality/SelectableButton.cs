/*
 * Wraps a Unity Button that reports its configured index through onClick and shows selected,
 * normal or disabled colours using Shift colour types on an optional text and image. Setting
 * Selected or Interactable re-applies the colours immediately.
 */
using Michsky.UI.Shift;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.ChordQuality {
    public class SelectableButton : MonoBehaviour {
        public int index;

        public UnityEvent<int> onClick;

        [SerializeField] private Button button;

        [SerializeField] private UIManagerText text;

        [SerializeField] private UIManagerImage image;

        private bool _selected;

        public bool Selected {
            get => _selected;
            set {
                _selected = value;
                UpdateUI();
            }
        }

        public bool Interactable {
            get => button.interactable;
            set {
                button.interactable = value;
                UpdateUI();
            }
        }

        private void Awake() {
            // The lambda reads index at click time, so later changes to index are reported.
            button.onClick.AddListener(() => onClick.Invoke(index));
            UpdateUI();
        }

        private void UpdateUI() {
            // Disabled colours win, whatever Selected holds; a missing text or image is simply
            // skipped.
            if (!Interactable) {
                if (text != null) text.colorType = UIManagerText.ColorType.DisabledText;

                if (image != null) image.colorType = UIManagerImage.ColorType.DisabledItem;

                return;
            }

            if (text != null) text.colorType = Selected ? UIManagerText.ColorType.AccentedText : UIManagerText.ColorType.Normal;

            if (image != null) image.colorType = Selected ? UIManagerImage.ColorType.AccentedItem : UIManagerImage.ColorType.Normal;
        }
    }
}
