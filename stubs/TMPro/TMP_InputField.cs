// Stands in for TextMeshPro's input field (TMPro.TMP_InputField): holds the text and raises its events as
// the real one does: onValueChanged when the text changes, onSelect/onDeselect with focus, onSubmit when
// Return is pressed while it has focus (single line), onEndEdit when editing ends, and Escape restores
// the text it had when focused if restoreOriginalTextOnEscape is set. Keys come from UnityEngine.Input.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum LineType
        {
            SingleLine,
            MultiLineSubmit,
            MultiLineNewline
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SelectionEvent : UnityEvent<string>
        {
        }

        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private LineType m_LineType = LineType.SingleLine;
        [SerializeField] private bool m_ReadOnly;
        [SerializeField] private bool m_RestoreOriginalTextOnEscape = true;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] private SelectionEvent m_OnSelect = new SelectionEvent();
        [SerializeField] private SelectionEvent m_OnDeselect = new SelectionEvent();

        private string _originalText = string.Empty;

        public TMP_Text textComponent
        {
            get => m_TextComponent;
            set => m_TextComponent = value;
        }

        public string text
        {
            get => m_Text;
            set => SetText(value, true);
        }

        public bool multiLine => m_LineType != LineType.SingleLine;

        public bool readOnly
        {
            get => m_ReadOnly;
            set => m_ReadOnly = value;
        }

        public bool restoreOriginalTextOnEscape
        {
            get => m_RestoreOriginalTextOnEscape;
            set => m_RestoreOriginalTextOnEscape = value;
        }

        public OnChangeEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public SubmitEvent onEndEdit
        {
            get => m_OnEndEdit;
            set => m_OnEndEdit = value;
        }

        public SubmitEvent onSubmit
        {
            get => m_OnSubmit;
            set => m_OnSubmit = value;
        }

        public SelectionEvent onSelect
        {
            get => m_OnSelect;
            set => m_OnSelect = value;
        }

        public SelectionEvent onDeselect
        {
            get => m_OnDeselect;
            set => m_OnDeselect = value;
        }

        public bool isFocused { get; private set; }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        private void SetText(string value, bool sendCallback)
        {
            value ??= string.Empty;
            if (m_Text == value) return;
            m_Text = value;
            if (m_TextComponent != null) m_TextComponent.text = value;
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
        }

        /// <summary>
        /// Focus starts at once here. TextMeshPro's field waits until its next LateUpdate to
        /// activate and also needs a text component, which this stub does not check, so here
        /// isFocused is true as soon as this returns.
        /// </summary>
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable() || isFocused) return;
            isFocused = true;
            _originalText = m_Text;
        }

        public void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            m_OnSelect.Invoke(m_Text);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            m_OnDeselect.Invoke(m_Text);
            base.OnDeselect(eventData);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            ActivateInputField();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            if (!isFocused)
            {
                ActivateInputField();
                return;
            }

            m_OnSubmit.Invoke(m_Text);
            DeactivateInputField();
        }

        /// <summary>
        /// Only Escape and Return are read. Typed characters, Backspace and arrow keys do not edit
        /// the text here, unlike TextMeshPro's field, so the text changes only through text and
        /// SetTextWithoutNotify.
        /// </summary>
        protected virtual void LateUpdate()
        {
            if (!isFocused || m_ReadOnly) return;
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (m_RestoreOriginalTextOnEscape) SetText(_originalText, true);
                DeactivateInputField();
            }
            else if (Input.GetKeyDown(KeyCode.Return) && m_LineType != LineType.MultiLineNewline)
            {
                m_OnSubmit.Invoke(m_Text);
                DeactivateInputField();
            }
        }
    }
}
