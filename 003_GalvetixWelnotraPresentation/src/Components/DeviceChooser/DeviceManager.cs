/*
 * Keeps a sorted list of DeviceItem rows in sync with the MIDI devices known to the Devices
 * singleton. Start subscribes to the MidiDevices cell and hooks the layer selector, then rescans.
 * A later enable rescans again, and destruction triggers device cleanup. Choosing the account or
 * the palette layer sets or clears the MidiDevices Follow flag in the database, and the cell
 * change updates the selector.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Galvetix.Welnotra.App;
using static Galvetix.Welnotra.App.Cells.Db;
using Galvetix.Welnotra.App.Logging;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Presentation.MidiExtensions;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components.DeviceChooser
{
    public class DeviceManager : MonoBehaviour
    {
        [SerializeField] private APLayerSelect apLayerSelect;
        [SerializeField] private GameObject deviceListItemPrefab;
        [SerializeField] private Transform list;
        [SerializeField] private GameObject demoDeviceItem;

        /// <summary>
        /// Holds one row per device; UpdateDevices is the only code that adds or removes entries.
        /// </summary>
        private readonly List<DeviceItem> _devices = new List<DeviceItem>();

        private bool _initialized;

        public void Awake()
        {
            // Removes the placeholder row left in the scene so only real devices are listed.
            Destroy(demoDeviceItem);
        }

        private async void Start()
        {
            Cells.MidiDevices.Subscribe(OnMidiDevicesChanged, true);

            apLayerSelect.accountSelected.AddListener(OnAccountSelected);
            apLayerSelect.paletteSelected.AddListener(OnPaletteSelected);

            await Refresh();

            // Set only after the first Refresh completes, so OnEnable, which Unity runs before
            // Start on first activation, skips a duplicate scan.
            _initialized = true;
        }

        private async void OnEnable()
        {
            if (!_initialized) return;

            await Refresh();
        }

        private async void OnDestroy()
        {
            Cells.MidiDevices.Unsubscribe(OnMidiDevicesChanged);

            // Runs after the component is gone; the awaited cleanup is not tied to this object's
            // lifetime.
            await Devices.Instance.Cleanup();
        }

        public async Task Refresh()
        {
            Debug.Log("Refreshing Devices");

            // Rescans devices through the singleton with the application logger before rebuilding
            // rows.
            await Devices.Instance.RefreshDevices(CLogger.Instance);

            UpdateDevices();
        }

        private void OnAccountSelected()
        {
            DbUtils.UpdateDb(rep => rep.ActivePalette.APSetting.MidiDevices.Follow = true);
        }

        private void OnMidiDevicesChanged()
        {
            var midiDevices = Cells.MidiDevices.Value;
            
            apLayerSelect.SetFollowing(midiDevices.Follow);

            UpdateDevices();
        }

        private void OnPaletteSelected()
        {
            DbUtils.UpdateDb(rep => rep.ActivePalette.APSetting.MidiDevices.Follow = false);
        }

        private void UpdateDevices()
        {
            var knownDevices = Devices.Instance.Devices().ToList();

            // remove ui for detached devices
            for (int i = _devices.Count - 1; i >= 0; i--)
            {
                if (!knownDevices.Contains(_devices[i].Device))
                {
                    Destroy(_devices[i].gameObject);
                    _devices.RemoveAt(i);
                }
            }

            // add ui for new devices
            foreach (var device in knownDevices)
            {
                // Skips devices that already have a row, so repeated calls never duplicate rows.
                if (_devices.Exists(d => d.Device.Equals(device))) continue;

                _devices.Add(DeviceItem.Create(deviceListItemPrefab, list, device));
            }

            // Sorts by name with invariant culture so the order does not depend on the user's
            // locale.
            _devices.Sort((a, b) => string.Compare(a.Device.Name, b.Device.Name, System.StringComparison.InvariantCulture));

            for (int i = 0; i < _devices.Count; i++)
            {
                var item = _devices[i];
                // Uses sibling index i + 1, so rows start after the list's first child. Status is
                // refreshed for every row, old ones included.
                item.transform.SetSiblingIndex(i + 1);
                item.UpdateConnectionStatus();
            }
        }
    }
}
