/*
 * Names the available dashboards; values follow declared order, so inserting a member renumbers
 * every later one.
 */
using System; using Galvetix.Welnotra.Domain.Repository.Models.Ids; using Galvetix.Welnotra.Utils.Serialization;
namespace Galvetix.Welnotra.Domain.Repository.Values
{
	public enum AvailableDashboardName
	{
		Bass,
		Octave,
		Chord,
		Inversion,
		Spacing,
		VoiceLead,
		SmartChord,
		VoiceCount,
		BassLead,
		SustainCT
	}
}
