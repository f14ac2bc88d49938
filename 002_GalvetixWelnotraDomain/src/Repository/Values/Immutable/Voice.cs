namespace Galvetix.Welnotra.Domain.Repository.Values.Immutable {
	using Galvetix.Welnotra.Domain.DataStructs;
	using Galvetix.Welnotra.Utils.Serialization;
	using System;
	using System.Text.RegularExpressions;

	/// <summary>
	/// A discrete note comprising a Letter + Octave.
	/// Value can be converted to a MIDI number for arithmetic.
	/// </summary>
	public class Voice : IEquatable<Voice>, IComparable<Voice>, ISerializable {
		/// <summary>
		/// A MIDI equivalent, calculated on instantiation, because this value is needed so often.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		public int Midi { get; }

		/// <summary>
		/// A note name and octave expressed e.g. "C-1". Only for friendlier diagnostic output.
		/// To serialize a Voice use <see cref="Midi"/> instead.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		public string Note => $"{Letter.Name()}{Octave}";

		/// <summary>
		/// Note letter e.g. C
		/// </summary>
		public DataStructs.Letter Letter { get; private set; }
		/// <summary>
		/// Octave number, where 4 is the octave that begins at Middle C and -1 begins at MIDI note 0.
		/// (This differs from Yamaha's octave numbering, which is one octave lower)
		/// </summary>
		public int Octave { get; }
		/// <summary>
		/// Indicates whether these notes (if rendered in music notation) would display in the bass clef.
		/// </summary>
		public bool Bass { get; }

		/// <summary>
		/// Bump this when the Serialize layout changes, and keep a Deserialize branch for every
		/// earlier number.
		/// </summary>
		public int Version => 3;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="octave">Octave number, where 4 is the octave that begins at Middle C.</param>
		/// <param name="letter">Note letter displayed in octave, e. g. D</param>
		/// <param name="bass">Indicates whether these notes (if rendered in music notation) would display in the bass clef.</param>
		public Voice(DataStructs.Letter letter, int octave, bool bass = false) {
			Midi = ToMidi(letter, octave);
			Letter = letter;
			Octave = octave;
			Bass = bass;
		}

		/// <summary>
		/// Field order must match the version 1 and 3 branch of Deserialize. Midi is not stored; it
		/// is recomputed from Letter and Octave on load.
		/// </summary>
		public void Serialize(IStreamWriter writer) {
			writer.Write(Letter);
			writer.Write(Octave);
			writer.Write(Bass);
		}

		/// <summary>
		/// Replace the letter with another letter spelling the same note, such as replacing B# with C.
		/// </summary>
		public void ChangeSpelling(DataStructs.Letter spelling) {
			// Midi is computed once in the constructor and never recomputed, so only a letter with
			// the same common equivalent may replace the current one.
			if (spelling.ToCommonEquivalent() != Letter.ToCommonEquivalent())
				throw new InvalidOperationException("Invalid spelling");
			Letter = spelling;
		}

		/// <summary>
		/// Transposes a MIDI number into the nearest note that falls within the established octave range for the keyboard.
		/// If this number already falls within that range, exactly the same note is returned. If not, 
		/// the note is transposed by octaves so that it does fall within that range.
		/// </summary>
		/// <param name="midi"><see cref="Midi"/></param>
		/// <returns>The selected or transposed note.</returns>
		public static int ClampMidi(int midi) {
			// Pitch class is 0 to 11. ClampMidiOctave returns the notation octave, so one is added
			// back to reach MIDI's zero-based octave, e.g. 61 gives 1 + (4 + 1) * 12 = 61.
			var letter = Math.Abs(midi) % 12;
			var octave = ClampMidiOctave(midi) + 1;
			return letter + octave * 12;
		}


		/// <summary>
		/// Makes sure that a MIDI number falls inside of the established octave range for the keyboard
		/// clamping it if it needs to.
		/// </summary>
		/// <param name="midi"><see cref="Midi"/></param>
		/// <returns>The clamped octave.</returns>
		public static int ClampMidiOctave(int midi) {
			// %'ing by a negative number does not give the mathematically expected result, so we need to do some hacky stuff like this to accommodate.
			var rem = midi % 12;
			// The float cast makes Floor round down: for MIDI 0, (0 - 0 - 1) / 12 is 0 in integer
			// division but floors to -1, the octave starting at note 0. Subtracting rem lands on a
			// multiple of 12 even when C# keeps the sign, as in -5 % 12 = -5. For 61: rem 1,
			// floor(59 / 12) = 4.
			return DataStructs.Octave.Clamp((int)Math.Floor((float)(midi - rem - 1) / 12));
		}

		/// <summary>
		/// Read the serial as appropriate for <see cref="version"/>.
		/// </summary>
		public static Voice Deserialize(IStreamReader reader, int version) {
			// C# evaluates arguments left to right, so the reads follow the order Serialize wrote
			// them.
			if (version == 1 || version == 3)
				return new Voice(reader.ReadEnum<DataStructs.Letter>(), reader.ReadInt(), reader.ReadBool());
			if (version == 2) {
				var letter = reader.ReadEnum<DataStructs.Letter>();
				var octave = reader.ReadInt();
				// Version 2 stored an interval between octave and bass; it must still be read to
				// keep the stream aligned.
				reader.ReadEnum<DataStructs.Interval>(); // Intervals are no longer stored in a Voice
				var bass = reader.ReadBool();
				return new Voice(letter, octave, bass);
			}
			throw new UnsupportedVersionException();
		}

		/// <summary>
		/// Creates an appropriately-spelled <see cref="Voice"/> out of a note. 
		/// </summary>
		/// <param name="midi"><see cref="Midi"/></param>
		/// <param name="bass">Indicates whether the note would display in the bass clef.</param>
		/// <returns>The nearest note in the keyboard.</returns>
		public static Voice FromMidi(int midi, bool bass) {
			// Spelling follows the order of Data.Letters. The octave is clamped, so the result's
			// Midi can differ from the input when the input lies outside the range.
			var letter = DataStructs.Data.Letters[Math.Abs(midi) % 12];
			var octave = ClampMidiOctave(midi);
			return new Voice(letter, octave, bass);
		}

		/// <summary>
		/// Construct a voice from a human-readable note designation, e.g. "Db2"
		/// </summary>
		/// <param name="note">[A-Za-z] + [-]?[0-9]+[b]?</param>
		/// <exception cref="Voice.FormatException"><see cref="note"/> is not an acceptable format.</exception>
		public static implicit operator Voice(string note) {
			// A trailing 'b' after the octave marks bass, not a flat: "Db2" is letter Db in octave
			// 2, and "Db2b" is the same note in the bass clef. Empty or null input throws here,
			// before FormatException.
			var descriptor = note[note.Length - 1] == 'b';
			var match = Regex.Match(note, @"(^[A-Za-z]+)(-?[0-9]\d*)b?$", RegexOptions.Compiled);
			var groups = match.Groups;
			// A failed regex match leaves both groups empty, so both parses fail and
			// FormatException follows.
			var successfulParse = int.TryParse(groups[2].Value, out int octave);
			var successfulSpellParse = Enum.TryParse(groups[1].Value, out DataStructs.Letter letter);
			if (!successfulParse || !successfulSpellParse)
				throw new FormatException(note);
			return new Voice(letter, octave, descriptor);
		}

		/// <summary>
		/// Thrown when a string cannot be converted to a <see cref="Voice"/>.
		/// </summary>
		public class FormatException : Exception {
			public FormatException(string invalidFormat) : base($"\"{invalidFormat}\" cannot be converted to a Voice.") { }
		}

		/// <summary>
		/// Creates a copy shifted by the desired number of octaves.
		/// A negative number indicates the note shall be transposed lower.
		/// </summary>
		/// <param name="octaves">Number of octaves to shift the Voice.</param>
		public Voice Shift(int octaves) {
			// Returns the same instance, as ToBass also can, so ChangeSpelling on the result also
			// changes the original.
			if (octaves == 0) return this;
			// The octave is clamped, so a shift past the range stops at its bound.
			return new Voice(Letter, DataStructs.Octave.Clamp(Octave + octaves), Bass);
		}
		
		public Voice ToBass() {
			if (Bass) return this;
			return new Voice(Letter, Octave, true);
		}

		/// <summary>
		/// Converts a letter and octave to a MIDI note number. Octave -1 begins at MIDI note 0.
		/// </summary>
		/// <returns>The MIDI note number.</returns>
		public static int ToMidi(DataStructs.Letter letter, int octave) =>
			DataStructs.Data.IndexOfCommonEquivalent(letter) + (octave + 1) * 12;

		/// <summary>
		/// Voices are ordered by their MIDI value.
		/// </summary>
		public int CompareTo(Voice other) => other == null ? 1 : Midi - other.Midi;

		/// <summary>
		/// Enharmonic spellings such as C#4 and Db4 share Midi and compare as 0 but are not equal.
		/// Bass is ignored.
		/// </summary>
		public bool Equals(Voice other) => other != null && Letter == other.Letter && Midi == other.Midi;

		public override bool Equals(object obj) => Equals(obj as Voice);

		/// <summary>
		/// Equal voices always share Midi, so the hash stays consistent even after ChangeSpelling
		/// alters equality.
		/// </summary>
		public override int GetHashCode() => Midi;

		/// <summary>
		/// The "b" suffix mirrors the one the string conversion reads as bass.
		/// </summary>
		public override string ToString() => Note + (Bass ? "b" : "");
	}
}
