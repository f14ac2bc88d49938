// Stands in for the Michsky UI Shift asset pack (Michsky.UI.Shift): themed images and texts that keep the
// colour and font kind they are set to, a main button with a label, a sliding panel that is in or out,
// a slider with a value label, and its modal window.
using TMPro;
using UnityEngine;

namespace Michsky.UI.Shift
{
    public class UIManagerImage : MonoBehaviour
    {
        public enum ColorType
        {
            Default,
            Normal,
            Primary,
            Tertiary,
            BasicColor,
            UnfocusedColor,
            AccentedItem,
            IconActive,
            Background4,
            Background5,
            Enabled,
            Disabled,
            DisabledItem,
            Green,
            Red
        }

        public ColorType colorType = ColorType.Default;
    }

    public class UIManagerText : MonoBehaviour
    {
        public enum ColorType
        {
            Default,
            Normal,
            Menu,
            Grey,
            BasicColor,
            UnfocusedColor,
            AccentedText,
            TextPrimary,
            DisabledText,
            white,
            wildWatermelon
        }

        public enum FontType
        {
            Light,
            Regular,
            Medium,
            Bold
        }

        public ColorType colorType = ColorType.Default;
        public FontType fontType = FontType.Regular;
    }

    /// <summary>A button whose label shows buttonText once UpdateUI is called.</summary>
    public class MainButton : MonoBehaviour
    {
        public string buttonText = "Button";
        public TMP_Text normalText;

        private void Awake()
        {
            if (normalText == null) normalText = GetComponentInChildren<TMP_Text>(true);
        }

        public void UpdateUI()
        {
            if (normalText != null) normalText.text = buttonText;
        }
    }

    /// <summary>A panel that slides in and out; the stand-in keeps whether it is in.</summary>
    public class FriendsPanelManager : MonoBehaviour
    {
        public bool isOn;

        public void WindowIn() => isOn = true;

        public void WindowOut() => isOn = false;
    }

    /// <summary>A slider; no label is drawn, so useRoundValue is only kept.</summary>
    public class SliderManager : ModernUIPack.SliderManager
    {
    }

    /// <summary>A modal window that opens and closes and raises onConfirm and onCancel from its buttons.</summary>
    public class ModalWindowManager : ModernUIPack.ModalWindowManager
    {
    }
}
