/*
 * An edit form for a palette's name and description inside a modal window, shared by the list
 * rows. Rows fill it through SetFields and read NewName and Description when the user confirms.
 * Field edits are copied into those properties, and the name field also controls whether the
 * confirm and save-template buttons can be pressed. The save-template button only raises the
 * saveTemplate event, which callers attach to while the form is open.
 */
using Galvetix.Welnotra.Utils;
using Michsky.UI.ModernUIPack;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Palette {
    public class PaletteEditor : MonoBehaviour {
        [SerializeField] private TMPro.TMP_InputField inputField;
        [SerializeField] private TMPro.TMP_InputField descriptionField;
        [SerializeField] private Button deleteButton;
        [SerializeField] private Button saveTemplateButton;
        [FormerlySerializedAs("editorWindow")] [SerializeField] public ModalWindowManager manager;
        public UnityEngine.Events.UnityEvent saveTemplate;
        public string NewName { get; private set; }
        public string Description { get; private set; }

        private void Start()
        {
            inputField.onValueChanged.AddListener(OnNewNameEdit);
            descriptionField.onValueChanged.AddListener(OnDescriptionEdit);
            saveTemplateButton.onClick.AddListener(saveTemplate.Invoke);
        }

        public void SetFields(string paletteName, string description) {
            // Delete is offered only while more than one palette exists, which matches the guard
            // in DeletePalette.
            deleteButton.interactable = App.DbUtils.ActiveRepository.Palettes.Count > 1;
            descriptionField.text = description;
            descriptionField.Select();
            inputField.text = paletteName;
            inputField.Select();
            // Confirm starts enabled; OnNewNameEdit turns it off again whenever the name becomes
            // empty.
            manager.confirmButton.interactable = true;
        }
        private void OnDescriptionEdit(string result)
        {
            Description = result;
        }

        private void OnNewNameEdit(string result)
        {
            NewName = result;
            // An empty name blocks both saving a template and confirming.
            var hasName = NewName.Length > 0;
            saveTemplateButton.interactable = hasName;
            manager.confirmButton.interactable = hasName;
        }
    }
}
