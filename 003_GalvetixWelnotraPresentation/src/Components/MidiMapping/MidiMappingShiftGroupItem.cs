/*
 * Turns a MIDI mapping row into a selectable button-group item whose title can be renamed in
 * place. A first SelectName on an unhighlighted item selects it through OnClick, and a second one,
 * once highlighted, swaps the label for an input field. SaveEdit commits the typed text and raises
 * nameChanged, which MidiMappingShiftItem stores in the database before pushing titles back
 * through SetTitle.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Presentation.Components.ButtonGroup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping
{
    /// <summary>
    /// A component of MidiMappingItem for making it into a button group item
    /// </summary>
    public class MidiMappingShiftGroupItem : ButtonGroupItem
    {
        [SerializeField] private Image image = default;
        [SerializeField] private GameObject nameDisplayContainer = default;
        [SerializeField] private GameObject nameEditContainer = default;
        [SerializeField] private TMP_Text nameDisplay = default;
        [SerializeField] private TMP_InputField nameEdit = default;
        public bool Editing
        {
            get;
            private set;
        }
        public UnityEvent<string> nameChanged;

        /// <summary>
        /// The base Start is hidden by new, so it is called explicitly; the three input events
        /// share one handler, and the Editing check in SaveEdit stops one edit from raising
        /// nameChanged twice.
        /// </summary>
        protected new void Start()
        {
            base.Start();
            nameEdit.onSubmit.AddListener(OnNameEditSubmitted);
            nameEdit.onEndEdit.AddListener(OnNameEditSubmitted);
            nameEdit.onDeselect.AddListener(OnNameEditSubmitted);
            SetEditMode(false);
        }

        public override void Highlight(bool highlighted)
        {
            base.Highlight(highlighted);
            image.color = highlighted ? image.color.SetA(0.2f) : image.color.SetA(0.02f);
            // Losing the highlight leaves edit mode without SaveEdit, so nameChanged is not raised
            // and the field reverts to the shown title.
            if (!highlighted) {
                SetEditMode(false);
            }
        }

        public void SelectName()
        {
            if (Highlighted) {
                SetEditMode(true);
            } else {
                OnClick();
            }
        }

        public void SetTitle(string title)
        {
            nameDisplay.text = title;
            nameEdit.SetTextWithoutNotify(title);
        }

        private void OnNameEditSubmitted(string a)
        {
            SaveEdit();
        }

        public void SaveEdit()
        {
            if (Editing) {
                var title = nameEdit.text;
                SetTitle(title);
                SetEditMode(false);
                nameChanged.Invoke(title);
            }
        }

        public void SetEditMode(bool editMode)
        {
            Editing = editMode;
            nameDisplayContainer.SetActive(!editMode);
            nameEditContainer.SetActive(editMode);
            nameEdit.ActivateInputField();
            // Entering edit starts from the current title, and leaving drops uncommitted text.
            nameEdit.SetTextWithoutNotify(nameDisplay.text);
        }
    }
}
