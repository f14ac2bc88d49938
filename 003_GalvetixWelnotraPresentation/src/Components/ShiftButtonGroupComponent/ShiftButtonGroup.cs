/*
 * Keeps one of several ShiftButtons marked active, like a tab strip. Start wires each button's
 * click to set ActiveButton to that button's index. The setter stores the index, restyles the
 * buttons through UpdateUI and raises activeButtonChanged. Editing activeButton in the inspector
 * restyles the buttons through OnValidate but raises no event.
 */
using Michsky.UI.Shift;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.ShiftButtonGroupComponent
{
    public class ShiftButtonGroup : MonoBehaviour
    {
        [SerializeField] private ShiftButton[] buttons;
        
        [SerializeField] private int activeButton;
        public int ActiveButton
        {
            get => activeButton;
            set
            {
                // Setting the current index again does nothing, so clicking the already active
                // button raises no event.
                if (value == activeButton)
                    return;
                activeButton = value;
                UpdateUI();
                activeButtonChanged?.Invoke(activeButton);
            }
        }
            
        public UnityEvent<int> activeButtonChanged;

        private void Start()
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                // ButtonClicked receives i as an argument, so each lambda captures its own copy. A
                // lambda written inline here would share the single loop variable and see
                // buttons.Length.
                buttons[i].button.onClick.AddListener(ButtonClicked(i));
            }
            UpdateUI();
        }
        
        private void OnValidate()
        {
            UpdateUI();
        }
        
        private UnityAction ButtonClicked(int index) => () =>
        {
            ActiveButton = index;
        };

        private void UpdateUI()
        {
            if(buttons == null)
                return;
            for (int i = 0; i < buttons.Length; i++)
            {
                // An index outside the array leaves every button in the default style.
                var isActive = i == activeButton;

                var button = buttons[i];
                button.text.colorType = isActive ? UIManagerText.ColorType.Menu : UIManagerText.ColorType.Default;
                button.text.fontType = isActive ? UIManagerText.FontType.Bold : UIManagerText.FontType.Regular;
            }
        }
    }
}
