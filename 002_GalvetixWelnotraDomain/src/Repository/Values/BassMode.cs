/*
 * Names three bass modes, with Normal at zero and so the default.
 */
using System; using Galvetix.Welnotra.Domain.Repository.Models.Ids; using Galvetix.Welnotra.Utils.Serialization;
namespace Galvetix.Welnotra.Domain.Repository.Values
{
	public enum BassMode
	{
		Normal,
		Pedal,
		VoiceLead
	}
}
