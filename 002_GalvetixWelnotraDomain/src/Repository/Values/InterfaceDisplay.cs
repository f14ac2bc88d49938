/*
 * Declares two display enums; in each the first member is zero and so the default.
 */
using System; using Galvetix.Welnotra.Domain.Repository.Models.Ids; using Galvetix.Welnotra.Utils.Serialization;
namespace Galvetix.Welnotra.Domain.Repository.Values
{
	public enum PianoDisplayType
	{
		Pitch,
		ChordTone,
		Solfege,
		Voice
	}

	public enum InterfaceDisplayType
	{
		Cymatic,
		Square,
		Rectangle
	}
}
