/*
 * A clickable Unity UI entry that shows one vibe's icon and an abbreviated count, and forwards
 * button clicks by passing itself to onClick listeners.
 */
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Utils.MathE;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Universe {
    public class VibeUI : MonoBehaviour {
        [SerializeField]
        private Button button;
        [SerializeField]
        private Image vibe;
        [SerializeField]
        private TMP_Text countText;

        [SerializeField]
        private Sprite[] vibeIcons;

        public Vibe Vibe { get; private set; }

        public UnityEvent<VibeUI> onClick;

        private void Start() {
            // Clicks are forwarded only once Start has registered this listener.
            button.onClick.AddListener(() => {
                onClick.Invoke(this);
            });
        }

        public void SetCount(int count) {
            countText.text = Formatting.ToAbbreviated(count);
        }

        public void SetIcon(int vibeIndex) {
            // The same index picks the sprite and is cast to Vibe, so vibeIcons must follow the
            // enum's numeric order; an out-of-range index throws here, leaving Vibe unchanged.
            vibe.sprite = vibeIcons[vibeIndex];
            Vibe = (Vibe)vibeIndex;
        }

        public void SetInteractable(bool interactable) {
            button.interactable = interactable;
        }
    }
}
