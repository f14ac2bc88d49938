using System.Collections.Generic;
using Juce4Unity;

namespace Galvetix.Welnotra.Domain.Repository.Values.MidiMapping
{
using static ControlDirection;
using static MidiCommand;
using static MidiControl;

public static class ControlDirectionExtensions
{
    /// <summary>
    /// Note on and off carry a pressed or released state, so these commands act as switches.
    /// </summary>
    public static readonly MidiCommand[] BoolCommands = {
        CommandNoteOn, CommandNoteOff
    };

    /// <summary>
    /// Pedal and portamento controllers are treated as on/off switches rather than continuous
    /// values.
    /// </summary>
    public static readonly MidiControl[] BoolControls = {
        ControlSustain, ControlSostenuto, ControlSoftPedal, ControlPortamento
    };

    public static readonly IReadOnlyDictionary<ControlDirection, string> Names = new Dictionary<ControlDirection, string>()
    {
        [ControlOnPress] = "Control On Press",
        [ControlOnRelease] = "Control On Release",
    };

    /// <summary>
    /// Throws for any direction missing from the table.
    /// </summary>
    public static string Name(this ControlDirection controlDirection) => Names[controlDirection];
}
}
