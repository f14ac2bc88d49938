/*
 * Wraps a TMP input field in an edit session with accept and reject buttons. Selecting a writable
 * field snapshots its text and shows the buttons. Accept fires onSubmitted with the current text,
 * and reject restores the snapshot and fires onRejected. Both end the session by hiding the
 * buttons again, and the session also ends silently if the field turns read-only.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Galvetix.Welnotra.Presentation.Components.Universe
{
    public class EditableField : MonoBehaviour
    {
        [SerializeField]
        public TMP_InputField input;
        [SerializeField]
        public Button accept;
        [SerializeField]
        public Button reject;

        public UnityEvent<string> onSubmitted;
        public UnityEvent onRejected;

        private bool _editing;
        
        private string _ogText = string.Empty;

        private void Start()
        {
            accept.gameObject.SetActive(false);
            reject.gameObject.SetActive(false);
            accept.onClick.AddListener(SubmitEdit);
            reject.onClick.AddListener(RejectEdit);
            // Escape must not revert the text on its own; restoring the snapshot is left to
            // RejectEdit.
            input.restoreOriginalTextOnEscape = false;
            input.onSelect.AddListener(BeginEditing);
        }

        private void Update()
        {
            // Ends the session without raising any event and without restoring the text.
            if(_editing && input.readOnly)
                SetEditing(false);
        }

        public void RejectEdit()
        {
            SetEditing(false);
            input.text = _ogText;
            onRejected.Invoke();
        }

        public void SubmitEdit()
        {
            SetEditing(false);
            onSubmitted.Invoke(input.text);
        }

        private void BeginEditing(string arg0)
        {
            if(!_editing && !input.readOnly)
            {
                SetEditing(true);
                // The snapshot is taken only on entering a session, so selecting the field again
                // while editing keeps the original text.
                _ogText = input.text;
                SetEditing(true);
            }
        }

        private void SetEditing(bool editing)
        {
            _editing = editing;
            accept.gameObject.SetActive(editing);
            reject.gameObject.SetActive(editing);
        }
    }
}
