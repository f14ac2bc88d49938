/*
 * Lists desktop MIDI ports and skips the name the base class uses for its own device. It opens or
 * reopens each port and caches the open ports by Id. It then rebuilds the name-keyed device map,
 * merging an input and an output that share a name into one ManagedMidiDevice. Incoming messages
 * are matched back to a device by port name, split into status and channel, and raised through the
 * base event. Refreshing calls the base first, and cleanup closes inputs, then runs the base
 * cleanup, then closes outputs.
 */
using Commons.Music.Midi;
using Galvetix.Welnotra.App.Logging;
using Juce4Unity;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.Repository.Values;
using Object = UnityEngine.Object;

namespace Galvetix.Welnotra.Presentation.MidiExtensions
{
    public class DesktopDevices : SharedDevices
    {
        public override async Task RefreshDevices(ILogger logger)
        {
            await base.RefreshDevices(logger);
            
            var api = MidiAccessManager.Default;
            // Removes ports with the fixed name that SharedDevices passes when it creates its own
            // device, so that port is not wrapped a second time.
            var inputs = api.Inputs.Where(x => x.Name != "Cymasphere").ToList();
            var outputs = api.Outputs.Where(x => x.Name != "Cymasphere").ToList();
            
            // The map is rebuilt on every refresh, so ports that vanished drop out of it, but
            // their entries in ConnectedInputs and ConnectedOutputs stay.
            Devices.Clear();

            // Keyed by port name: an input and an output both named "Keys" become one device, and
            // an input alone gets a null output.
            Dictionary<string, (IMidiInput input, IMidiOutput output)> data = new();
            
            // Handle incoming devices
            foreach (var port in inputs)
            {
                if (!PortIsValid(port)) continue;

                // A new Id is opened once; a cached port whose state is Closed is disposed and
                // reopened; a failed reopen drops the Id, so the check below skips it.
                if (!ConnectedInputs.ContainsKey(port.Id))
                {
                    try
                    {
                        var input = await api.OpenInputAsync(port.Id);
                        ConnectedInputs.Add(port.Id, input);
                    }
                    catch (Exception ex)
                    {
                        logger.LogWarning($"Could not connect input {port.Name}: {ex.Message}");
                    }
                }
                else if (ConnectedInputs[port.Id].Connection == MidiPortConnectionState.Closed)
                {
                    try
                    {
                        ConnectedInputs[port.Id].Dispose();
                        ConnectedInputs[port.Id] = await api.OpenInputAsync(port.Id);
                    }
                    catch (Exception ex)
                    {
                        ConnectedInputs.Remove(port.Id);
                        logger.LogWarning($"Could not connect input {port.Name}: {ex.Message}");
                    }
                }
                if (ConnectedInputs.ContainsKey(port.Id))
                {
                    data[port.Name] = (ConnectedInputs[port.Id], null);
                    // Removing the handler before adding it keeps repeated refreshes from
                    // subscribing the same port twice.
                    ConnectedInputs[port.Id].MessageReceived -= OnMessageReceived;
                    ConnectedInputs[port.Id].MessageReceived += OnMessageReceived;
                }
            }
            
            // Handle outgoing devices
            foreach (var port in outputs)
            {
                if (!PortIsValid(port)) continue;

                if (!ConnectedOutputs.ContainsKey(port.Id))
                {
                    try
                    {
                        var output = await api.OpenOutputAsync(port.Id);
                        ConnectedOutputs.Add(port.Id, output);
                    }
                    catch (Exception ex)
                    {
                        logger.LogWarning($"Could not connect output {port.Name}: {ex.Message}");
                    }
                }
                else if (ConnectedOutputs[port.Id].Connection == MidiPortConnectionState.Closed)
                {
                    try
                    {
                        ConnectedOutputs[port.Id].Dispose();
                        ConnectedOutputs[port.Id] = await api.OpenOutputAsync(port.Id);
                    }
                    catch (Exception ex)
                    {
                        ConnectedOutputs.Remove(port.Id);
                        logger.LogWarning($"Could not connect output {port.Name}: {ex.Message}");
                    }
                }
                if (ConnectedOutputs.ContainsKey(port.Id))
                {
                    // When an input of the same name was seen, the output fills in its pair
                    // instead of adding a second entry.
                    if (data.ContainsKey(port.Name))
                    {
                        data[port.Name] = (data[port.Name].input, ConnectedOutputs[port.Id]);
                    }
                    else
                    {
                        data.Add(port.Name, (null, ConnectedOutputs[port.Id]));
                    }
                }
            }
            
            // Assign devices from connected pairs
            foreach (var kv in data)
            {
                // The keys of data are unique and Devices was just cleared, so Add cannot hit a
                // duplicate name here.
                Devices.Add(kv.Key, new ManagedMidiDevice(kv.Value.input, kv.Value.output));
            }
        }

        public override async Task Cleanup()
        {
            // A failed close is logged, and the loop moves on to the next port; the dictionaries
            // keep their entries.
            foreach (var input in ConnectedInputs.Values)
            {
                try
                {
                    await input.CloseAsync();
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogWarning(ex);
                }
            }

            await base.Cleanup();

            foreach (var output in ConnectedOutputs.Values)
            {
                try
                {
                    await output.CloseAsync();
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogWarning(ex);
                }
            }
        }

        /// <summary>
        /// Both values are required because the name keys Devices and the Id keys the open-port
        /// caches.
        /// </summary>
        private bool PortIsValid(IMidiPortDetails port)
        {
            if (string.IsNullOrEmpty(port.Name))
            {
                UnityEngine.Debug.LogWarning($"{port.Id}: Name is null");
                return false;
            }
            if (string.IsNullOrEmpty(port.Id))
            {
                UnityEngine.Debug.LogWarning($"{port.Name}: Id is null");
                return false;
            }
            return true;
        }

        private void OnMessageReceived(object sender, MidiReceivedEventArgs e)
        {
            if (sender is IMidiInput input)
            {
                // Devices is keyed by port name, so a message from a port missing in the last
                // refresh is dropped.
                if (!Devices.ContainsKey(input.Details.Name))
                {
                    UnityEngine.Debug.LogWarning($"Unknown device sending input: {input.Details.Name}");
                    return;
                }

                var data = e.Data;
                // A message longer than three bytes whose bytes 1 to 3 are all zero is cut to its
                // status byte, so {0xF8,0,0,0} becomes {0xF8}.
                if (data.Length > 3 && data[1] == 0 && data[2] == 0 && data[3] == 0)
                {
                    data = new[] {data[0]};
                }

                var channel = 0;
                // Multi-byte, non-timing messages carry the channel in the low nibble: 0x93 gives
                // channel 3 and status 0x90, and other messages report channel 0.
                if (data.Length > 1 && !data[0].IsTimingCommand())
                {
                    channel = data[0] & 0b00001111;
                    data[0] &= 0b11110000;
                }

                InvokeMidiInput(Devices[input.Details.Name], data, channel);
            }
            else
            {
                UnityEngine.Debug.LogWarning($"Sender is not IMidiInput: {sender}");
            }
        }
        
        /// <summary>
        /// Open input ports keyed by port Id, kept across refreshes so existing connections are
        /// reused.
        /// </summary>
        public Dictionary<string, IMidiInput> ConnectedInputs { get; } = new();
        
        public Dictionary<string, IMidiOutput> ConnectedOutputs { get; } = new();
    }
}
