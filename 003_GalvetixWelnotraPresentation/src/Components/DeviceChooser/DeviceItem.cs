/*
 * Represents one MIDI device as a row with input and output toggle buttons, coloured green when
 * connected and red otherwise. Create builds the row from a prefab, and each toggle flips the
 * connection through the Devices singleton before recolouring.
 */
using Galvetix.Welnotra.Presentation.MidiExtensions;
using Michsky.UI.Shift;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.DeviceChooser
{
    public class DeviceItem : MonoBehaviour
    {
        [SerializeField] private Button input;
        [SerializeField] private Button output;
        [SerializeField] private TMP_Text inputText;
        [SerializeField] private TMP_Text outputText;
        [SerializeField] private UIManagerImage inputManager;
        [SerializeField] private UIManagerText inputTextManager;
        [SerializeField] private UIManagerImage outputManager;
        [SerializeField] private UIManagerText outputTextManager;

        /// <summary>
        /// Declared but never read or written in these methods.
        /// </summary>
        private bool _ignoreToggleEvents;

        public IDevice Device { get; private set; }

        /// <summary>
        /// The prefab's root must carry a DeviceItem, since GetComponent is called on the
        /// instantiated root. Both labels show the device name, in grey.
        /// </summary>
        public static DeviceItem Create(GameObject prefab, Transform parent, IDevice device)
        {
            var item = Instantiate(prefab, parent).GetComponent<DeviceItem>();
            item.Device = device;
            item.inputText.text = device.Name;
            item.outputText.text = device.Name;
            item.inputTextManager.colorType = UIManagerText.ColorType.Grey;
            item.outputTextManager.colorType = UIManagerText.ColorType.Grey;
            item.input.onClick.AddListener(item.ToggleInput);
            item.output.onClick.AddListener(item.ToggleOutput);

            // Sets the colours and button visibility right away, so a new row never shows default
            // inspector colours.
            item.UpdateConnectionStatus();

            return item;
        }

        public void UpdateConnectionStatus()
        {
            // Connection state is queried from Devices.Instance on every call rather than cached,
            // so each call reflects the current state.
            inputManager.colorType = Devices.Instance.IsInputConnected(Device) ? UIManagerImage.ColorType.Green : UIManagerImage.ColorType.Red;
            outputManager.colorType = Devices.Instance.IsOutputConnected(Device) ? UIManagerImage.ColorType.Green : UIManagerImage.ColorType.Red;
            // A device that is only an input hides the output button, and the reverse.
            input.gameObject.SetActive(Device.IsInput);
            output.gameObject.SetActive(Device.IsOutput);
        }

        private void ToggleInput()
        {
            // The new state is the inverse of the current connection, so a press connects a
            // disconnected device and disconnects a connected one.
            Devices.Instance.SetInputEnabled(Device, !Devices.Instance.IsInputConnected(Device));

            UpdateConnectionStatus();
        }

        private void ToggleOutput()
        {
            Devices.Instance.SetOutputEnabled(Device, !Devices.Instance.IsOutputConnected(Device));

            UpdateConnectionStatus();
        }
    }
}
