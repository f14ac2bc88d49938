/*
 * Wraps a BMIDI virtual MIDI port as a `Device` that is both input and output. `Create` looks up a
 * port by name under a fixed app ID, or adds one, and builds an instance that registers itself in
 * a static list. `Connect` must then succeed before anything else works: it stores the native
 * handle that `NoteOn` and `NoteOff` send through. The static receive callback uses that same
 * handle to find the owning instance. Incoming bytes are copied into a managed array, the channel
 * is split out of the status byte, and the result is raised through `MidiReceivedEvent`. The
 * finalizer removes the instance from the list and disconnects it.
 */
using System;
using System.Collections.Generic;
using Juce4Unity;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using BMIDI2;
using MidiPro;
using UnityEngine;
using AOT;
using Galvetix.Welnotra.Utils.Assertions;

namespace Galvetix.Welnotra.Presentation.MidiExtensions
{
    public class BMidiDevice : Device
    {
        private const string AppID = "com.galvetix.cymasphere";
        /// <summary>
        /// Every constructed device is added here. The static native callback has no instance of
        /// its own, so it matches entries by `_handle` to route data; entries are removed only by
        /// the finalizer.
        /// </summary>
        private static readonly List<BMidiDevice> _instances = new List<BMidiDevice>();
        private readonly int _portIndex;
        /// <summary>
        /// Stays zero until `BMIDI.Connect` writes a handle through its ref argument.
        /// </summary>
        private IntPtr _handle = IntPtr.Zero;

        public event IDevices.MidiInputEventCallback MidiReceivedEvent;
        /// <summary>
        /// The same port index serves as both the input ID and the output ID, because one port
        /// carries both directions.
        /// </summary>
        public override string InputId => _portIndex.ToString();
        public override string OutputId => _portIndex.ToString();
        public override string Name { get; }
        public override bool IsInput => true;
        public override bool IsOutput => true;

        private BMidiDevice(string name, int portIndex)
        {
            Name = name;
            _portIndex = portIndex;
            _instances.Add(this);
        }

        ~BMidiDevice()
        {
            _instances.Remove(this);
            Debug.LogWarning("Destroying BMidi Device Instance");
            Disconnect();
        }

        /// <summary>
        /// Returns null when the library is unavailable or the port cannot be added. If a port with
        /// this name already exists, its index is reused rather than a second port being added.
        /// </summary>
        public static BMidiDevice Create(string name)
        {
            if (BMIDI.isLibAvailable())
            {
                Debug.Log($"BMIDI version: {BMIDI.GetVersion()} | driver: {BMIDI.GetDriverVersion()}");

                // A negative index means no port with this name exists yet under the app ID.
                int index = BMIDI.GetPortIndexByName(AppID, name);

                if (index < 0)
                {
                    Debug.Log("Adding BMIDI port: " + name);

                    // On success `AddPort` writes the new port's index into `index` through the
                    // ref argument.
                    BMIDI.RESULT r = BMIDI.AddPort(AppID, name, name, ref index);

                    if (r != BMIDI.RESULT.OK)
                    {
                        Debug.LogWarning($"Unable to create {name} port: {r}");
                        return null;
                    }
                }

                // Reached both when an existing port was found and when a new port was added.
                BMIDI.UNLOCK_release();
                return new BMidiDevice(name, index);
            }

            Debug.LogWarning("Unable to load BMidi");
            return null;
        }

        /// <summary>
        /// The callback attribute lets AOT builds hand this static method to native code. That is
        /// why routing goes through the static instance list rather than an instance method.
        /// </summary>
        [MonoPInvokeCallback(typeof(BMIDI.CALLBACK_FUNC))]
        private static void OnBmidiData(IntPtr handle, IntPtr nativeMsg, int len, IntPtr userData)
        {
            // Copies `len` bytes out of the native buffer into a managed array before any
            // inspection.
            byte[] arr = new byte[len];
            Marshal.Copy(nativeMsg, arr, 0, len);
            var channel = 0;

            // For multi-byte, non-timing messages the low nibble is the channel and the high
            // nibble is the status. For example, 0x93 yields channel 3 and `arr[0]` becomes 0x90.
            // Single-byte and timing messages report channel 0 with the byte unchanged.
            if (arr.Length > 1 && !arr[0].IsTimingCommand())
            {
                channel = arr[0] & 0x0F;
                arr[0] = (byte) (arr[0] & 0xF0);
            }

            // Linear search by native handle; an instance that has not connected still holds
            // `IntPtr.Zero`.
            BMidiDevice device = _instances.Find(i => i._handle == handle);

            if (device != null)
                device.MidiReceivedEvent?.Invoke(device, arr, channel);
            else
                Debug.LogWarning("BMidiDevice instance is null here for some reason");
        }


        /// <summary>
        /// Sends a three-byte note-on whose status is 0x90 ORed with the channel, so channel 2
        /// gives 0x92. The channel is not masked, so it is expected to be in the range 0–15.
        /// </summary>
        public override void NoteOn(int note, int velocity, int channel)
        {
            BMIDI.Send(_handle,
                new[]
                {
                    (byte) (0x90 | channel),
                    (byte) note, (byte) velocity
                }
                , 3);
        }

        /// <summary>
        /// Sends a note-off as status 0x80 ORed with the channel, with velocity fixed at 0.
        /// </summary>
        public override void NoteOff(int note, int channel)
        {
            BMIDI.Send(_handle,
                new[]
                {
                    (byte) (0x80 | channel),
                    (byte) note, (byte) 0
                }
                , 3);
        }

        /// <summary>
        /// Tries up to 60 times. PORT_IN_USE and UNKNOWN_ERROR wait 500 ms between attempts, about
        /// 30 s in total, while REQUIRES_LOCK retries after 20 ms. OK returns true, and any other
        /// result returns false at once. Running out of attempts, or finding the port removed, also
        /// returns false.
        /// </summary>
        public async Task<bool> Connect()
        {
            for (var i = 0; i < 60; i++)
            {
                BMIDI.RESULT r = BMIDI.Connect(AppID, _portIndex, BMIDI.PORT_DIR.IN | BMIDI.PORT_DIR.OUT,
                    OnBmidiData,
                    IntPtr.Zero, ref _handle);

                if (r == BMIDI.RESULT.PORT_IN_USE || r == BMIDI.RESULT.UNKNOWN_ERROR)
                {
                    // If the port no longer exists by name, further retries cannot succeed, so the
                    // loop stops.
                    if (BMIDI.GetPortIndexByName(AppID, Name) < 0)
                    {
                        Debug.LogWarning("BMIDI " + Name + " was removed externally");
                        break;
                    }

                    // The waiting message is logged only on the first busy attempt, not on every
                    // retry.
                    if (i == 0)
                        Debug.Log("BMIDI Waiting for " + Name + " to connect...");
                    await Task.Delay(500);
                }
                else if (r == BMIDI.RESULT.REQUIRES_LOCK)
                {
                    await Task.Delay(20);
                }
                else if (r == BMIDI.RESULT.OK)
                {
                    Debug.Log("BMIDI " + Name + " connected");
                    return true;
                }
                else
                {
                    Debug.LogWarning($"BMIDI {Name} failed to connect: {r}");
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Disconnects both directions on the current handle and reports whether BMIDI returned OK.
        /// </summary>
        public bool Disconnect()
        {
            BMIDI.RESULT r = BMIDI.Disconnect(_handle, BMIDI.PORT_DIR.IN | BMIDI.PORT_DIR.OUT);

            return r == BMIDI.RESULT.OK;
        }
    }
}
