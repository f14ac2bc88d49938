/*
 * Extension checks on a MidiMapping that report whether its command or its controller type is in
 * the ControlDirectionExtensions lists.
 */
using System.Linq;
using Juce4Unity;

namespace Galvetix.Welnotra.Domain.Repository.Values.MidiMapping
{
using static ControlDirectionExtensions;

public static class MappingUtils
{
    public static bool IsBooleanCommand(this MidiMapping mapping) => BoolCommands.Contains(mapping.Command);
    /// <summary>
    /// ControlType is cast to MidiControl before a linear search of the four-entry array.
    /// </summary>
    public static bool IsBooleanControl(this MidiMapping mapping) => BoolControls.Contains((MidiControl)mapping.ControlType);
}
}
