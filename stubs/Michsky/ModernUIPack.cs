// Stands in for the Michsky Modern UI Pack (Michsky.UI.ModernUIPack): a modal window that opens and closes
// and raises onConfirm and onCancel from its buttons, a window manager that shows one named panel at a
// time, an on/off switch that raises OnEvents or OffEvents when clicked, and a slider (no label is drawn).
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Michsky.UI.ModernUIPack
{
    public class ModalWindowManager : MonoBehaviour
    {
        public TMP_Text windowTitle;
        public Button confirmButton;
        public Button cancelButton;
        public UnityEvent onConfirm = new UnityEvent();
        public UnityEvent onCancel = new UnityEvent();
        public bool isOn;

        private void Awake()
        {
            if (confirmButton != null) confirmButton.onClick.AddListener(onConfirm.Invoke);
            if (cancelButton != null) cancelButton.onClick.AddListener(onCancel.Invoke);
        }

        public void OpenWindow()
        {
            isOn = true;
            gameObject.SetActive(true);
        }

        public void CloseWindow()
        {
            isOn = false;
            gameObject.SetActive(false);
        }
    }

    public class WindowManager : MonoBehaviour
    {
        [Serializable]
        public class WindowItem
        {
            public string windowName = "My Window";
            public GameObject windowObject;
            public GameObject buttonObject;
        }

        public List<WindowItem> windows = new List<WindowItem>();

        /// <summary>Shows the named window and hides the others.</summary>
        public void OpenPanel(string newPanel)
        {
            var index = windows.FindIndex(w => w.windowName == newPanel);
            if (index < 0) return;
            for (var i = 0; i < windows.Count; i++)
                if (windows[i].windowObject != null)
                    windows[i].windowObject.SetActive(i == index);
        }
    }

    public class SwitchManager : MonoBehaviour
    {
        public bool isOn = true;
        public string switchTag = "Switch";
        public UnityEvent OnEvents = new UnityEvent();
        public UnityEvent OffEvents = new UnityEvent();
        public Button switchButton;

        private void Awake()
        {
            if (switchButton == null) switchButton = GetComponent<Button>();
            if (switchButton != null) switchButton.onClick.AddListener(AnimateSwitch);
        }

        /// <summary>Flips the switch and raises the events for its new state.</summary>
        public void AnimateSwitch()
        {
            isOn = !isOn;
            UpdateUI();
            if (isOn) OnEvents.Invoke();
            else OffEvents.Invoke();
        }

        /// <summary>Shows the current state; the stand-in draws nothing.</summary>
        public void UpdateUI()
        {
        }
    }

    public class SliderManager : MonoBehaviour
    {
        public Slider mainSlider;
        public bool useRoundValue;

        private void Awake()
        {
            if (mainSlider == null) mainSlider = GetComponent<Slider>();
        }
    }
}
