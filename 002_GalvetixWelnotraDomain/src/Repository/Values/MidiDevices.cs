/*
 * Keeps two ordered lists of MIDI device names, inputs and outputs, which connect and disconnect
 * calls change. Connecting a name that is already present does nothing, so each list holds each
 * name once. Disconnecting removes the name, and a name that is not there is ignored. Copies,
 * equality and the binary form all work on the lists in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.Utils.Serialization;

namespace Galvetix.Welnotra.Domain.Repository.Values
{
    /// <summary>
    /// The names of the MIDI devices in use, as inputs and as outputs.
    /// </summary>
    public class MidiDevices : IEquatable<MidiDevices>, ISerializable
    {
        private readonly List<string> _inputs;
        private readonly List<string> _outputs;

        public IReadOnlyList<string> Inputs => _inputs;
        public IReadOnlyList<string> Outputs => _outputs;

        public int Version => 1;

        public MidiDevices() : this(new List<string>(), new List<string>()) { }

        private MidiDevices(List<string> inputs, List<string> outputs)
        {
            _inputs = inputs;
            _outputs = outputs;
        }

        /// <summary>
        /// Copies both lists, so the copy and the original can change independently.
        /// </summary>
        public MidiDevices(MidiDevices other) : this(other._inputs.ToList(), other._outputs.ToList()) { }

        public void ConnectInput(string name)
        {
            if (!_inputs.Contains(name)) _inputs.Add(name);
        }

        public void ConnectOutput(string name)
        {
            if (!_outputs.Contains(name)) _outputs.Add(name);
        }

        public void DisconnectInput(string name) => _inputs.Remove(name);
        public void DisconnectOutput(string name) => _outputs.Remove(name);

        public bool Equals(MidiDevices other) =>
            other != null && _inputs.SequenceEqual(other._inputs) && _outputs.SequenceEqual(other._outputs);

        public override bool Equals(object obj) => obj is MidiDevices other && Equals(other);
        /// <summary>
        /// Hashes only the two counts. Lists that are equal in order always have equal counts, so
        /// this stays consistent with Equals.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(_inputs.Count, _outputs.Count);

        public void Serialize(IStreamWriter writer)
        {
            writer.Write(_inputs.ToArray());
            writer.Write(_outputs.ToArray());
        }

        public static MidiDevices Deserialize(IStreamReader reader, int version)
        {
            // Inputs are read first and outputs second, the order Serialize wrote them.
            if (version == 1) return new MidiDevices(reader.ReadStringArray().ToList(), reader.ReadStringArray().ToList());
            throw new UnsupportedVersionException();
        }
    }
}
