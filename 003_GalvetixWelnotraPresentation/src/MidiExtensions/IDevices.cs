/*
 * Abstracts MIDI hardware. IDevice describes one device: its input and output ids, name, direction
 * flags, and note-on and note-off sending. IDevices lists devices, refreshes and cleans them up
 * asynchronously, and queries and toggles input or output per device. Incoming data is raised
 * through MidiInputEvent with the source device, the raw bytes and the channel.
 */
using Galvetix.Welnotra.App.Logging;
using System.Collections.Generic;
using System.Threading.Tasks;
using Commons.Music.Midi;

namespace Galvetix.Welnotra.Presentation.MidiExtensions {
    public interface IDevice {
        public string InputId { get; }
        public string OutputId { get; }
        public string Name { get; }

        public bool IsInput { get; }
        public bool IsOutput { get; }

        public void NoteOn(int note, int velocity, int channel);
        public void NoteOff(int note, int channel);
    }

    public interface IDevices {
        public delegate void MidiInputEventCallback(IDevice input, byte[] data, int channel);

        public event MidiInputEventCallback MidiInputEvent;

        public IEnumerable<IDevice> Devices();
        public Task RefreshDevices(ILogger logger);
        public Task Cleanup();
        public bool IsInputConnected(IDevice device);
        public bool IsOutputConnected(IDevice device);
        public void SetInputEnabled(IDevice device, bool enabled);
        public void SetOutputEnabled(IDevice device, bool enabled);
    }
}
