/*
 * Wraps an int voice count that is checked on construction to lie in [0, 12], where 0 means any
 * number. It converts implicitly to and from int and serializes as a single int.
 */
namespace Galvetix.Welnotra.Domain.Repository.Values.Immutable {
	using Galvetix.Welnotra.Utils.Serialization;
	using System;

	/// <summary>
	/// A number of voices in the range [<see cref="Any"/>, <see cref="Max"/>], where <see cref="Any"/> allows any number.
	/// </summary>
	public class VoiceCount : IEquatable<VoiceCount>, ISerializable {
		public const int Any = 0, Max = 12;
		/// <summary>
		/// Built through the implicit int conversion, so it goes through the same range check.
		/// </summary>
		public static readonly VoiceCount AnyNumberOfVoices = Any;

		public int Value { get; }

		public int Version => 1;

		public VoiceCount(int value) {
			Value = value;
			// Runs after Value is set, so for example new VoiceCount(13) throws
			// OutOfRangeException.
			Validate();
		}

		public bool Equals(VoiceCount other) {
			if (other == null)
				return false;
			if (this == other)
				return true;
			return Value == other.Value;
		}

		public void Serialize(IStreamWriter writer) => writer.Write(Value);

		public class OutOfRangeException : Exception {
			public OutOfRangeException(int value) : base($"{value} must be in the range [{Any}, {Max}].") { }
		}

		public static VoiceCount Deserialize(IStreamReader reader, int version) {
			if (version == 1)
				return new VoiceCount(reader.ReadInt());
			throw new UnsupportedVersionException();
		}

		public override bool Equals(object obj) {
			if (obj == null)
				return false;
			if (this == obj)
				return true;
			if (obj.GetType() != GetType())
				return false;
			return Equals((VoiceCount)obj);
		}

		public override int GetHashCode() => Value;

		/// <summary>
		/// Out-of-range ints throw here too, for example VoiceCount c = -1.
		/// </summary>
		public static implicit operator VoiceCount(int value) => new VoiceCount(value);
		/// <summary>
		/// A null VoiceCount throws NullReferenceException when converted.
		/// </summary>
		public static implicit operator int(VoiceCount voiceCount) => voiceCount.Value;

		public override string ToString() => Value.ToString();

		void Validate() {
			if (Value < Any || Value > Max)
				throw new OutOfRangeException(Value);
		}
	}
}
