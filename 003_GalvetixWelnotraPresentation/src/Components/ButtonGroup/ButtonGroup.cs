/*
 * Keeps a single highlighted selection among the ButtonGroupItem components under this object.
 * Awake collects them, and Start subscribes to each item's selected event. A click then highlights
 * every button against the clicked id and raises selectedButtonChanged. AddButton registers items
 * created later.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Galvetix.Welnotra.Presentation.Components.ButtonGroup {
    public class ButtonGroup : MonoBehaviour {
        public List<ButtonGroupItem> buttons;
        
        public UnityEvent<int> selectedButtonChanged;

        public int SelectedId { get; private set; }

        private void Awake() {
            buttons = GetComponentsInChildren<ButtonGroupItem>().ToList();
        }

        private void Start() {
            foreach (ButtonGroupItem button in buttons) {
                button.selected.AddListener(OnButtonClicked);
            }
        }

        public void AddButton(ButtonGroupItem item) {
            buttons.Add(item);
            item.selected.AddListener(OnButtonClicked);
        }

        /// <summary>
        /// Matches on each item's id field, not its list position. An id that matches no item still
        /// becomes SelectedId, but leaves every button unhighlighted. With notify false, the
        /// selection changes silently.
        /// </summary>
        public void SetSelectedButton(int id, bool notify = true) {
            SelectedId = id;
            
            foreach (ButtonGroupItem button in buttons) {
                button.Highlight(button.id == id);
            }

            if (notify) selectedButtonChanged.Invoke(id);
        }

        public void SetSelectedButtonWithoutNotify(int id) {
            SetSelectedButton(id, false);
        }
        
        private void OnButtonClicked(int id) {
            SetSelectedButton(id);
        }
    }
}
