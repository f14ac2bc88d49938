/*
 * Provides bass placement steps as functions over generator results. Each step builds a bass
 * Voice, and InsertBass returns a new result with that bass first, keeping root, rooted chord and
 * the Success, Reversed, FilteredLIL and InsideRange flags.
 */
using System;
using System.Linq;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;

namespace Galvetix.Welnotra.Domain.VoicingGenerator.Internal {
	internal static class BassAlgorithm {
		/// <summary>
		/// Returns a deferred step. In Normal mode it uses the inversion bass shifted by -1; in
		/// other modes it uses the note bass.Degree steps above key, placed in octave - 1 plus the
		/// octaves crossed and passed through Octave.Clamp.
		/// </summary>
		public static Func<VoicingGeneratorResult, VoicingGeneratorResult> HandlePedal(Bass bass, Voice inversionBass, Letter key, int octave) {
			return result => {
				switch (bass.Mode) {
					case BassMode.Normal:
						return InsertBass(inversionBass.ToBass().Shift(-1), result);
					default:
						ShiftedLetter shift = Data.ShiftByDegree(key, bass.Degree);
						return InsertBass(new Voice(shift.Letter, Octave.Clamp(octave + shift.OctavesCrossed - 1), true), result);
				}
			};
		}

		public static VoicingGeneratorResult UseFirstVoice(VoicingGeneratorResult result) {
			return InsertBass(result.Voicing.First().ToBass().Shift(-1), result);
		}

		public static VoicingGeneratorResult UseRootVoice(VoicingGeneratorResult result) {
			return InsertBass(result.Voicing.Root.ToBass().Shift(-1), result);
		}

		private static VoicingGeneratorResult InsertBass(Voice bass, VoicingGeneratorResult result) {
			Voice[] withBass = new[] { bass }.Concat(result.Voicing).ToArray();
			return new VoicingGeneratorResult(result.Success, new Voicing(withBass, result.Voicing.Root, result.Voicing.RootedChord), result.Reversed, result.FilteredLIL, result.InsideRange);
		}
	}
}
