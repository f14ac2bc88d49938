// Stands in for the BMIDI virtual MIDI port driver (namespaces BMIDI2 and MidiPro): ports live in
// memory; the app can add, connect, send through and disconnect them, and no message comes in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using MidiPro;

namespace BMIDI2
{
    public static class BMIDI
    {
        public enum RESULT
        {
            OK,
            PORT_IN_USE,
            UNKNOWN_ERROR,
            REQUIRES_LOCK
        }

        [Flags]
        public enum PORT_DIR
        {
            IN = 1,
            OUT = 2
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void CALLBACK_FUNC(IntPtr handle, IntPtr msg, int len, IntPtr userData);

        public static bool isLibAvailable() => true;

        public static int GetVersion() => 2;

        public static int GetDriverVersion() => 2;

        public static int GetPortIndexByName(string appId, string name) =>
            VirtualMidiPorts.IndexOf(appId, name);

        public static RESULT AddPort(string appId, string name, string description, ref int index)
        {
            index = VirtualMidiPorts.Add(appId, name);
            return RESULT.OK;
        }

        public static void UNLOCK_release()
        {
        }

        public static RESULT Connect(string appId, int portIndex, PORT_DIR dir, CALLBACK_FUNC callback,
            IntPtr userData, ref IntPtr handle)
        {
            var port = VirtualMidiPorts.Get(portIndex);
            if (port == null || port.AppId != appId) return RESULT.UNKNOWN_ERROR;
            if (port.Connected) return RESULT.PORT_IN_USE;
            port.Connected = true;
            port.Direction = (int) dir;
            handle = port.Handle;
            return RESULT.OK;
        }

        public static RESULT Disconnect(IntPtr handle, PORT_DIR dir)
        {
            var port = VirtualMidiPorts.ByHandle(handle);
            if (port == null) return RESULT.UNKNOWN_ERROR;
            port.Connected = false;
            return RESULT.OK;
        }

        public static RESULT Send(IntPtr handle, byte[] data, int len)
        {
            var port = VirtualMidiPorts.ByHandle(handle);
            return port == null || !port.Connected || (port.Direction & (int) PORT_DIR.OUT) == 0
                ? RESULT.UNKNOWN_ERROR
                : RESULT.OK;
        }
    }
}

namespace MidiPro
{
    /// <summary>The driver's ports, held in memory.</summary>
    public static class VirtualMidiPorts
    {
        private static readonly List<VirtualMidiPort> Ports = new List<VirtualMidiPort>();

        internal static int IndexOf(string appId, string name)
        {
            lock (Ports) return Ports.FindIndex(p => p.AppId == appId && p.Name == name);
        }

        internal static int Add(string appId, string name)
        {
            lock (Ports)
            {
                Ports.Add(new VirtualMidiPort(appId, name, new IntPtr(Ports.Count + 1)));
                return Ports.Count - 1;
            }
        }

        internal static VirtualMidiPort Get(int index)
        {
            lock (Ports) return index >= 0 && index < Ports.Count ? Ports[index] : null;
        }

        internal static VirtualMidiPort ByHandle(IntPtr handle)
        {
            lock (Ports) return Ports.FirstOrDefault(p => p.Handle == handle);
        }

        public static void Reset()
        {
            lock (Ports) Ports.Clear();
        }
    }

    public class VirtualMidiPort
    {
        internal VirtualMidiPort(string appId, string name, IntPtr handle)
        {
            AppId = appId;
            Name = name;
            Handle = handle;
        }

        public string AppId { get; }
        public string Name { get; }
        public IntPtr Handle { get; }
        public bool Connected { get; internal set; }
        internal int Direction { get; set; }
    }
}
