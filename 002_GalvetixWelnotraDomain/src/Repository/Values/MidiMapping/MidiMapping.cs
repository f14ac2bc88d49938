/*
 * Describes one MIDI control binding: which device and command it listens to, how the incoming
 * control is read, and which setting on which layer it drives, within a Min to Max range. All
 * properties are publicly settable and marked for JSON. Serialize and Deserialize give a separate
 * versioned binary form that writes and reads the fourteen fields in one fixed order. Equals
 * compares all fourteen fields. The copy constructor passes each field through the main
 * constructor.
 */
using System;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Utils.Serialization;
using Juce4Unity;
using Newtonsoft.Json;

namespace Galvetix.Welnotra.Domain.Repository.Values.MidiMapping
{
    public class MidiMapping : IEquatable<MidiMapping>, ISerializable
    {
        /// <summary>
        /// Every property has a public setter and most of them feed GetHashCode, so changing one
        /// while the instance is a dictionary key or set member leaves it filed under its old hash.
        /// </summary>
        [JsonProperty] public bool Enabled { get; set; }
        [JsonProperty] public string Title { get; set; }
        [JsonProperty] public string DeviceName { get; set; }
        [JsonProperty] public MidiCommand Command { get; set; }
        [JsonProperty] public byte ControlType { get; set; }
        [JsonProperty] public ControlDirection ControlDirection { get; set; }
        [JsonProperty] public Layer Layer { get; set; }
        [JsonProperty] public MidiSettingType MidiSettingType { get; set; }
        [JsonProperty] public SettingName SettingName { get; set; }
        [JsonProperty] public int SettingMode { get; set; }
        /// <summary>
        /// Compared with the static object Equals, which treats two nulls as equal. The copy
        /// constructor shares the same Id reference rather than copying it.
        /// </summary>
        [JsonProperty] public Id SettingId { get; set; }
        [JsonProperty] public int SettingIndex { get; set; }
        [JsonProperty] public byte Min { get; set; }
        [JsonProperty] public byte Max { get; set; }

        public int Version => 1;

        /// <summary>
        /// Only the first nine arguments are required. settingMode, settingId, settingIndex and min
        /// fall back to their type's default, and max to 127, so a mapping built without a range
        /// spans 0 to 127, the full range of a MIDI data byte.
        /// </summary>
        [JsonConstructor]
        public MidiMapping(bool enabled, string title, string deviceName, MidiCommand command, byte controlType, ControlDirection controlDirection, Layer layer, MidiSettingType midiSettingType, SettingName settingName, int settingMode = default, Id settingId = default, int settingIndex = default, byte min = default, byte max = 127)
        {
            Enabled = enabled;
            Title = title;
            
            DeviceName = deviceName;
            Command = command;
            ControlType = controlType;
            ControlDirection = controlDirection;
            
            Layer = layer;
            MidiSettingType = midiSettingType;
            SettingName = settingName;
            SettingMode = settingMode;
            SettingId = settingId;
            SettingIndex = settingIndex;
            
            Min = min;
            Max = max;
        }
        public MidiMapping(MidiMapping other) : this(other.Enabled, other.Title,
            other.DeviceName, other.Command, other.ControlType, other.ControlDirection,
            other.Layer, other.MidiSettingType, other.SettingName, other.SettingMode, other.SettingId, other.SettingIndex, other.Min, other.Max)
        { }

        public bool Equals(MidiMapping other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            
            // Enums and bytes compare by value and Title and DeviceName by string contents. The
            // order of the checks differs from Serialize but affects only speed.
            return Enabled == other.Enabled && Title == other.Title &&
                   DeviceName == other.DeviceName && Command == other.Command && ControlType == other.ControlType && ControlDirection == other.ControlDirection && Min == other.Min && Max == other.Max &&
                   Layer == other.Layer && MidiSettingType == other.MidiSettingType && SettingName == other.SettingName && SettingMode == other.SettingMode && Equals(SettingId, other.SettingId) && SettingIndex == other.SettingIndex;
        }

        public void Serialize(IStreamWriter writer)
        {
            writer.Write(Enabled);
            writer.Write(Title);
            
            writer.Write(DeviceName);
            // Enums go through the writer's overloads and come back through ReadEnum in
            // Deserialize, so the enum type must match on both sides.
            writer.Write(Command);
            writer.Write(ControlType);
            writer.Write(ControlDirection);
            
            writer.Write(Layer);
            writer.Write(MidiSettingType);
            writer.Write(SettingName);
            writer.Write(SettingMode);
            // SettingId is written through its own serialization; Deserialize mirrors this with
            // ReadSerializable of Id at the same position.
            writer.WriteSerializable(SettingId);
            writer.Write(SettingIndex);
            
            writer.Write(Min);
            writer.Write(Max);
        }
        
        public static MidiMapping Deserialize(IStreamReader reader, int version)
        {
            // Arguments are evaluated left to right, so the reads follow Serialize's order
            // exactly. Reordering either side misreads existing version 1 data.
            if (version == 1)
                return new MidiMapping(reader.ReadBool(), reader.ReadString(), reader.ReadString(),
                    reader.ReadEnum<MidiCommand>(), reader.ReadByte(), reader.ReadEnum<ControlDirection>(), 
                    reader.ReadEnum<Layer>(), reader.ReadEnum<MidiSettingType>(), reader.ReadEnum<SettingName>(), reader.ReadInt(), reader.ReadSerializable<Id>(), reader.ReadInt(), reader.ReadByte(), reader.ReadByte());
            throw new UnsupportedVersionException();
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((MidiMapping) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Mixes fields by multiplying by 397 and XORing, with overflow wrapping. SettingId
                // is left out, so mappings that differ only there share a hash, but Equals still
                // tells them apart.
                var hash = Enabled.GetHashCode();
                hash = hash * 397 ^ (Title?.GetHashCode() ?? 0);
                hash = hash * 397 ^ (DeviceName?.GetHashCode() ?? 0);
                hash = hash * 397 ^ Command.GetHashCode();
                hash = hash * 397 ^ ControlType.GetHashCode();
                hash = hash * 397 ^ ControlDirection.GetHashCode();
                hash = hash * 397 ^ Layer.GetHashCode();
                hash = hash * 397 ^ MidiSettingType.GetHashCode();
                hash = hash * 397 ^ SettingName.GetHashCode();
                hash = hash * 397 ^ SettingMode;
                hash = hash * 397 ^ SettingIndex;
                hash = hash * 397 ^ Min.GetHashCode();
                hash = hash * 397 ^ Max.GetHashCode();
                return hash;
            }
        }
    }
}
