using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.ButtonGroup {
    /// <summary>
    /// One button of a ButtonGroup: a click reports its id, and the group tells it whether it is
    /// highlighted.
    /// </summary>
    public class ButtonGroupItem : MonoBehaviour {
        public int id;

        public UnityEvent<int> selected = new UnityEvent<int>();

        public bool Highlighted { get; private set; }

        /// <summary>
        /// Wires the button on this object, if any, and draws the current highlight.
        /// </summary>
        protected void Start() {
            var button = GetComponent<Button>();
            if (button != null) {
                button.onClick.AddListener(OnClick);
            }

            Highlight(Highlighted);
        }

        public virtual void Highlight(bool highlighted) {
            Highlighted = highlighted;
        }

        public void OnClick() {
            selected.Invoke(id);
        }
    }
}
