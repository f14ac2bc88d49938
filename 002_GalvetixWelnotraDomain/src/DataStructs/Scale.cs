using System; using System.Collections.Generic; using System.Linq;
namespace Galvetix.Welnotra.Domain.DataStructs
{
	/// <summary>
	/// blank is 0 and means no scale is chosen; the real scales count up from ionian at 1.
	/// </summary>
	public enum Scale
	{
		blank,
		// diatonic modes
		ionian,
		dorian,
		phrygian,
		lydian,
		mixolydian,
		aeolian,
		locrian,

		// harmonic minor and family
		harmonicminor,
		locriannat6,
		ioniansharp5,
		doriansharp4,
		mixolydianb9b13,
		lydiansharp2,
		locriandim7b4,    // a.k.a Super Locrian

		// Melodic Minor and family
		melodicminor,     // a.k.a Jazz Minor or Returning Minor
		dorianb2,
		lydiansharp5,
		lydianb7,
		mixolydianb13,
		locriannat9,
		altered,

		// Harmonic Major and Family
		harmonicmajor,
		dorianb5,      //F
		phyrgianb4,    //F
		lydianb3,      //F
		mixolydianb9,  //F
		lydianaugsharp2,
		locrianbb7,    //F

		// symmetrical
		symdim,
		symdom,

		// other
		wholetone,
		augmented,
		invAugmented,
		messiaenMode3,
		lydianb7sharp9,
		mixolydiansharp9,
		mixolydiansharp9b13,
		barryHarrisSixthDim,
		hungarianMinor,
		/// <summary>
		/// chromatic is the last member; new scales go here so the earlier values stay the same.
		/// </summary>
		chromatic
	}
}
