/*
 * Supplies display labels for ControlDirection values through Name, and lists the MIDI commands
 * and controllers that MappingUtils checks mappings against through a static import.
 */
using System.Collections.Generic;
using Juce4Unity;

namespace Galvetix.Welnotra.Domain.Repository.Values.MidiMapping
{
using static ControlDirection;
using static MidiCommand;
using static MidiControl;

public static class ControlDirectionExtensions
{
    public static readonly MidiCommand[] BoolCommands = {
        MidiNoteOn, MidiNoteOff
    };

    public static readonly MidiControl[] BoolControls = {
        DamperPedal, Sostenuto, SoftPedal, Portamento
    };

    /// <summary>
    /// Labels need not match member names: Trigger shows as "Control On Press" and MomentarySwitch
    /// as "Control On Release".
    /// </summary>
    public static readonly IReadOnlyDictionary<ControlDirection, string> Names = new Dictionary<ControlDirection, string>()
    {
        [Momentary] = "Momentary",
        [Switch] = "Switch",
        [Continuous] = "Continuous",
        [Trigger] = "Control On Press",
        [MomentarySwitch] = "Control On Release",
    };

    /// <summary>
    /// An indexer lookup, so a value without an entry in Names throws KeyNotFoundException.
    /// </summary>
    public static string Name(this ControlDirection controlDirection) => Names[controlDirection];
}
}
