/*
 * Makes a button need two clicks to confirm a deletion. The first click colors it red and starts a
 * two-second timer that reverts it. A second click within that time restores the colors and raises
 * deleteConfirmed. Start must run before OnClick, because it caches the button and builds both
 * color blocks.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components
{
    public class DeleteButton : MonoBehaviour
    {
        public UnityEvent deleteConfirmed;

        private Button _button;

        private ColorBlock _initialBlock;
        private bool _selected;
        private ColorBlock _selectedBlock;

        private void Start()
        {
            _button = GetComponent<Button>();
            // Removing the handler before adding it keeps it from being registered twice if it was
            // already wired.
            _button.onClick.RemoveListener(OnClick);
            _button.onClick.AddListener(OnClick);
            _initialBlock = _button.colors;
            _selectedBlock = new ColorBlock
            {
                normalColor = Color.red,
                disabledColor = new Color(1.0f, 0.0f, 0.0f, 0.8f),
                highlightedColor = new Color(1.0f, 0.0f, 0.2f),
                selectedColor = Color.red,
                colorMultiplier = _initialBlock.colorMultiplier,
                fadeDuration = _initialBlock.fadeDuration,
                pressedColor = _initialBlock.pressedColor
            };
        }

        public void OnClick()
        {
            if (!_selected)
            {
                _selected = true;
                UpdateUI();
                StartCoroutine(ResetSelected());
            }
            else
            {
                _selected = false;
                UpdateUI();
                deleteConfirmed.Invoke();
            }
        }

        private IEnumerator ResetSelected()
        {
            // After two seconds the button returns to its initial colors. A click after that
            // starts a new confirmation instead of deleting.
            yield return new WaitForSeconds(2);
            _selected = false;
            UpdateUI();
        }

        private void UpdateUI()
        {
            _button.colors = _selected ? _selectedBlock : _initialBlock;
        }
    }
}
