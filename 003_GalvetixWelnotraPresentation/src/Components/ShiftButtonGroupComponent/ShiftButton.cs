/*
 * Holds the parts that ShiftButtonGroup styles: the Button, the background image and the text. In
 * the editor, OnValidate fills any unassigned field, taking the button and background from this
 * object and the text from its children.
 */
using Michsky.UI.Shift;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.ShiftButtonGroupComponent
{
    public class ShiftButton : MonoBehaviour
    {
        public Button button;
        public UIManagerImage background;
        public UIManagerText text;

        private void OnValidate()
        {
            if (button == null)
                button = GetComponent<Button>();
            if (background == null)
                background = GetComponent<UIManagerImage>();
            if (text == null)
                text = GetComponentInChildren<UIManagerText>();
        }
    }
}
