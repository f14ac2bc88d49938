// Stands in for managed-midi (Commons.Music.Midi): the OS MIDI ports become in-memory ports.
// An output keeps every message sent to it; an input can be fed messages, which it raises
// as MessageReceived. Tests and the player add ports with AddInput/AddOutput.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Commons.Music.Midi
{
    public enum MidiPortConnectionState
    {
        Open,
        Closed
    }

    /// <summary>
    /// Has only Id and Name, while the library's IMidiPortDetails also has Manufacturer and
    /// Version.
    /// </summary>
    public interface IMidiPortDetails
    {
        string Id { get; }
        string Name { get; }
    }

    /// <summary>
    /// Carries no Timestamp, unlike the library's MidiReceivedEventArgs.
    /// </summary>
    public class MidiReceivedEventArgs : EventArgs
    {
        public byte[] Data { get; set; }
        public int Start { get; set; }
        public int Length { get; set; }
    }

    public interface IMidiPort : IDisposable
    {
        IMidiPortDetails Details { get; }
        MidiPortConnectionState Connection { get; }
        Task CloseAsync();
    }

    public interface IMidiInput : IMidiPort
    {
        event EventHandler<MidiReceivedEventArgs> MessageReceived;
    }

    public interface IMidiOutput : IMidiPort
    {
        void Send(byte[] mevent, int offset, int length, long timestamp);
    }

    public interface IMidiAccess
    {
        IEnumerable<IMidiPortDetails> Inputs { get; }
        IEnumerable<IMidiPortDetails> Outputs { get; }
        Task<IMidiInput> OpenInputAsync(string portId);
        Task<IMidiOutput> OpenOutputAsync(string portId);
    }

    public class MidiPortDetails : IMidiPortDetails
    {
        public MidiPortDetails(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }
        public string Name { get; }
    }

    /// <summary>An in-memory input port: Feed raises MessageReceived on every open handle.</summary>
    public class MemoryMidiInputPort
    {
        private readonly List<MemoryMidiInput> _open = new List<MemoryMidiInput>();

        public MemoryMidiInputPort(IMidiPortDetails details) => Details = details;

        public IMidiPortDetails Details { get; }

        internal MemoryMidiInput Open()
        {
            var input = new MemoryMidiInput(this);
            lock (_open) _open.Add(input);
            return input;
        }

        internal void Close(MemoryMidiInput input)
        {
            lock (_open) _open.Remove(input);
        }

        public void Feed(params byte[] data)
        {
            MemoryMidiInput[] open;
            lock (_open) open = _open.ToArray();
            foreach (var input in open)
                input.Raise(data);
        }
    }

    /// <summary>An in-memory output port: keeps every message sent to it through any handle.</summary>
    public class MemoryMidiOutputPort
    {
        private readonly List<byte[]> _sent = new List<byte[]>();

        public MemoryMidiOutputPort(IMidiPortDetails details) => Details = details;

        public IMidiPortDetails Details { get; }

        public IReadOnlyList<byte[]> Sent
        {
            get { lock (_sent) return _sent.ToList(); }
        }

        internal void Keep(byte[] data)
        {
            lock (_sent) _sent.Add(data);
        }
    }

    public class MemoryMidiInput : IMidiInput
    {
        private readonly MemoryMidiInputPort _port;

        internal MemoryMidiInput(MemoryMidiInputPort port) => _port = port;

        public event EventHandler<MidiReceivedEventArgs> MessageReceived;
        public IMidiPortDetails Details => _port.Details;
        public MidiPortConnectionState Connection { get; private set; } = MidiPortConnectionState.Open;

        internal void Raise(byte[] data)
        {
            if (Connection != MidiPortConnectionState.Open) return;
            var copy = (byte[]) data.Clone();
            MessageReceived?.Invoke(this, new MidiReceivedEventArgs
            {
                Data = copy, Start = 0, Length = copy.Length
            });
        }

        public Task CloseAsync()
        {
            Connection = MidiPortConnectionState.Closed;
            _port.Close(this);
            return Task.CompletedTask;
        }

        public void Dispose() => CloseAsync();
    }

    public class MemoryMidiOutput : IMidiOutput
    {
        private readonly MemoryMidiOutputPort _port;

        internal MemoryMidiOutput(MemoryMidiOutputPort port) => _port = port;

        public IMidiPortDetails Details => _port.Details;
        public MidiPortConnectionState Connection { get; private set; } = MidiPortConnectionState.Open;

        /// <summary>
        /// Keeps a copy of the bytes on the port and ignores the timestamp, where the library's
        /// output sends the message on to a device.
        /// </summary>
        public void Send(byte[] mevent, int offset, int length, long timestamp)
        {
            if (Connection != MidiPortConnectionState.Open)
                throw new InvalidOperationException($"MIDI output {Details.Name} is closed");
            var data = new byte[length];
            Array.Copy(mevent, offset, data, 0, length);
            _port.Keep(data);
        }

        public Task CloseAsync()
        {
            Connection = MidiPortConnectionState.Closed;
            return Task.CompletedTask;
        }

        public void Dispose() => CloseAsync();
    }

    /// <summary>The machine's MIDI ports, held in memory.</summary>
    public class MemoryMidiAccess : IMidiAccess
    {
        private readonly List<MemoryMidiInputPort> _inputs = new List<MemoryMidiInputPort>();
        private readonly List<MemoryMidiOutputPort> _outputs = new List<MemoryMidiOutputPort>();
        private int _nextId;

        public IEnumerable<IMidiPortDetails> Inputs
        {
            get { lock (this) return _inputs.Select(p => p.Details).ToList(); }
        }

        public IEnumerable<IMidiPortDetails> Outputs
        {
            get { lock (this) return _outputs.Select(p => p.Details).ToList(); }
        }

        public MemoryMidiInputPort AddInput(string name)
        {
            lock (this)
            {
                var port = new MemoryMidiInputPort(new MidiPortDetails((++_nextId).ToString(), name));
                _inputs.Add(port);
                return port;
            }
        }

        public MemoryMidiOutputPort AddOutput(string name)
        {
            lock (this)
            {
                var port = new MemoryMidiOutputPort(new MidiPortDetails((++_nextId).ToString(), name));
                _outputs.Add(port);
                return port;
            }
        }

        public Task<IMidiInput> OpenInputAsync(string portId)
        {
            MemoryMidiInputPort port;
            lock (this) port = _inputs.FirstOrDefault(p => p.Details.Id == portId);
            if (port == null) throw new ArgumentException($"No MIDI input port {portId}");
            return Task.FromResult<IMidiInput>(port.Open());
        }

        public Task<IMidiOutput> OpenOutputAsync(string portId)
        {
            MemoryMidiOutputPort port;
            lock (this) port = _outputs.FirstOrDefault(p => p.Details.Id == portId);
            if (port == null) throw new ArgumentException($"No MIDI output port {portId}");
            return Task.FromResult<IMidiOutput>(new MemoryMidiOutput(port));
        }
    }

    public static class MidiAccessManager
    {
        /// <summary>
        /// Gives the in-memory ports, whereas the library's Default picks the platform's MIDI
        /// backend.
        /// </summary>
        public static IMidiAccess Default => Memory;

        /// <summary>The in-memory ports behind Default.</summary>
        public static MemoryMidiAccess Memory { get; set; } = new MemoryMidiAccess();
    }
}
