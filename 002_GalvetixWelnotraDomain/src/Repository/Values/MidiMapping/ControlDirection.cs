/*
 * Names five MIDI control kinds; Momentary is zero and so the default.
 */
using System; using Galvetix.Welnotra.Domain.Repository.Models.Ids; using Galvetix.Welnotra.Utils.Serialization;
namespace Galvetix.Welnotra.Domain.Repository.Values.MidiMapping
{
	public enum ControlDirection
	{
		Momentary,
		Switch,
		Continuous,
		Trigger,
		MomentarySwitch
	}
}
