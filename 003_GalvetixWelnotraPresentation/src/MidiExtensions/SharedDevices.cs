/*
 * Provides the shared part of the device registry: a name-keyed map filled by subclasses, plus one
 * BMidiDevice created on the first refresh under a fixed port name. Enabled state is read from and
 * written to the active palette's MIDI settings, keyed by device name. For ordinary devices,
 * enabling input removes the output entry and enabling output removes the input entry. The
 * BMidiDevice toggles each direction on its own. Input from both sources reaches MidiInputEvent
 * through InvokeMidiInput.
 */
using Galvetix.Welnotra.App;
using static Galvetix.Welnotra.App.Cells.Db;
using Galvetix.Welnotra.App.Logging;
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.Repository.Values;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Galvetix.Welnotra.Domain.Repository.Models;
using Object = UnityEngine.Object;

namespace Galvetix.Welnotra.Presentation.MidiExtensions
{
    public abstract class SharedDevices : IDevices
    {
        private const string PortName = "Cymasphere";
        
        private BMidiDevice BMidiDevice { get; set; }
        
        public event IDevices.MidiInputEventCallback MidiInputEvent;

        IEnumerable<IDevice> IDevices.Devices()
        {
            // When the BMidiDevice exists, it always comes first in the list.
            if (BMidiDevice != null) return Devices.Values.Prepend(BMidiDevice);
            return Devices.Values;
        }

        public virtual async Task RefreshDevices(ILogger logger)
        {
            // The device is created only once; if Create returns null, the next refresh tries
            // again.
            if (BMidiDevice == null)
            {
                UnityEngine.Debug.Log("Initializing BMidi Device");
                BMidiDevice = BMidiDevice.Create(PortName);
                if (BMidiDevice != null)
                {
                    UnityEngine.Debug.Log("Connecting to BMidi Device");
                    // The handler is attached before Connect so that messages arriving while it
                    // connects are forwarded too.
                    BMidiDevice.MidiReceivedEvent += InvokeMidiInput;
                    await BMidiDevice.Connect();
                }
            }
        }

        public virtual Task Cleanup()
        {
            if (BMidiDevice != null)
            {
                UnityEngine.Debug.Log("Cleaning up BMidi Device");
                BMidiDevice.MidiReceivedEvent -= InvokeMidiInput;
                try
                {
                    if (!BMidiDevice.Disconnect())
                    {
                        UnityEngine.Debug.LogWarning("Unable to remove BMidi Device");
                    }
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogWarning(ex);
                }
                finally
                {
                    // Cleared even when disconnecting fails, so the next refresh creates a fresh
                    // device.
                    BMidiDevice = null;
                }
            }
            
            return Task.CompletedTask;
        }
        
        public bool IsInputConnected(IDevice device)
        {
            // Membership is checked by name, so devices that share a name also share their enabled
            // state.
            return Cells.MidiDevices.Value.Value.Inputs.Contains(device.Name);
        }

        public bool IsOutputConnected(IDevice device)
        {
            return Cells.MidiDevices.Value.Value.Outputs.Contains(device.Name);
        }

        public void SetInputEnabled(IDevice device, bool enabled)
        {
            if (device is BMidiDevice)
            {
                DbUtils.UpdateDb(rep =>
                {
                    var settings = rep.ActivePalette.APSetting.MidiDevices.Value;
                    if (enabled)
                    {
                        settings.ConnectInput(device.Name);
                    }
                    else
                    {
                        settings.DisconnectInput(device.Name);
                    }
                });
                return;
            }
            
            // Stops this device's voices before its role changes, so notes sent earlier are
            // released.
            Midi.AllSoundOff(device);
            if (enabled)
            {
                DbUtils.UpdateDb(rep =>
                {
                    var settings = rep.ActivePalette.APSetting.MidiDevices.Value!;
                    // The output entry is removed first, which keeps an ordinary device in at most
                    // one role.
                    settings.DisconnectOutput(device.Name);
                    settings.ConnectInput(device.Name);
                });
            }
            else
            {
                DbUtils.UpdateDb(rep =>
                {
                    rep.ActivePalette.APSetting.MidiDevices.Value!.DisconnectInput(device.Name);
                });
            }
        }

        public void SetOutputEnabled(IDevice device, bool enabled)
        {
            // Runs before the BMidiDevice branch, so toggling that device's output also silences
            // its voices.
            Midi.AllSoundOff(device);
            if (device is BMidiDevice)
            {
                DbUtils.UpdateDb(rep =>
                {
                    var settings = rep.ActivePalette.APSetting.MidiDevices.Value;
                    if (enabled)
                    {
                        settings.ConnectOutput(device.Name);
                    }
                    else
                    {
                        settings.DisconnectOutput(device.Name);
                    }
                });
                return;
            }
            if (enabled)
            {
                DbUtils.UpdateDb(rep =>
                {
                    var settings = rep.ActivePalette.APSetting.MidiDevices.Value;
                    settings!.DisconnectInput(device.Name);
                    settings.ConnectOutput(device.Name);
                });
            }
            else
            {
                DbUtils.UpdateDb(rep =>
                {
                    rep.ActivePalette.APSetting.MidiDevices.Value!.DisconnectOutput(device.Name);
                });
            }
        }
        
        /// <summary>
        /// A single funnel for subclass handlers and the BMidiDevice event; the channel is passed
        /// in separately from data.
        /// </summary>
        protected void InvokeMidiInput(IDevice input, byte[] data, int channel)
        {
            MidiInputEvent?.Invoke(input, data, channel);
        }

        /// <summary>
        /// Keyed by device name and rebuilt by subclasses; the explicit Devices() method exposes
        /// its values.
        /// </summary>
        protected Dictionary<string, IDevice> Devices { get; } = new();
    }
}
