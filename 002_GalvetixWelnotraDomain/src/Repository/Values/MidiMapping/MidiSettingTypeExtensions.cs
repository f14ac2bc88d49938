/*
 * Gives each MidiSettingType a display label, kept in a lookup table and read through the Name
 * extension.
 */
using System.Collections.Generic;
using Juce4Unity;

namespace Galvetix.Welnotra.Domain.Repository.Values.MidiMapping
{
using static MidiSettingType;

public static class MidiSettingTypeExtensions
{
    public static readonly IReadOnlyDictionary<MidiSettingType, string> Names = new Dictionary<MidiSettingType, string>()
    {
        [ActiveLayer] = "Active Layer",
        [Specific] = "Specific",
        [Index] = "Index",
        [SelectLayer] = "Select Layer",
    };

    /// <summary>
    /// Throws KeyNotFoundException for any value without an entry in Names.
    /// </summary>
    public static string Name(this MidiSettingType midiSettingId) => Names[midiSettingId];
}
}
