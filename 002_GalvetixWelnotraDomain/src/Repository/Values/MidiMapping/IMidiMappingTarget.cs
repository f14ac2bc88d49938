/*
 * Receives MIDI mapping input for one SettingName, reporting which layers and mode strings apply,
 * and acting when Trigger passes it an int value.
 */
using System; using System.Collections.Generic; using Galvetix.Welnotra.Domain.DataStructs; using Galvetix.Welnotra.Domain.Repository.Models.Ids; using Galvetix.Welnotra.Utils.Serialization;
namespace Galvetix.Welnotra.Domain.Repository.Values.MidiMapping
{
	public interface IMidiMappingTarget
	{
		SettingName HandlesSetting { get; }

		IEnumerable<Layer> HandlesLayers();
		IEnumerable<string> Modes(MidiMapping mapping);
		void Trigger(MidiMapping mapping, int value);
	}
}
