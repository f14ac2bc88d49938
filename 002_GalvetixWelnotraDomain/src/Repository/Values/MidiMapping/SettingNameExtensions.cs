/*
 * Holds the display label for each SettingName value and returns it through Name. Related settings
 * share a prefix such as "Bass:", "Sequencer:" or "Dynamics:", so their labels sort and read
 * together. The labels are plain strings and are not derived from the enum names.
 */
using System.Collections.Generic;
using Juce4Unity;

namespace Galvetix.Welnotra.Domain.Repository.Values.MidiMapping
{
using static SettingName;

public static class SettingNameExtensions
{
    /// <summary>
    /// Several labels differ from their member names: IntelligentHarmony shows as "Smart Chord",
    /// FixedNumberOfVoices as "Voice Count", ToggleDashboardVisible as "Dashboard Visible" and Bass
    /// as "Bass: Enabled". Code that matches on a label must therefore use these strings. Because
    /// the initializer assigns through the indexer, a repeated key silently replaces the earlier
    /// entry instead of throwing.
    /// </summary>
    public static readonly IReadOnlyDictionary<SettingName, string> Names = new Dictionary<SettingName, string>()
    {
        [Key] = "Key",
        [ScaleDegree] = "Scale Degree",
        [VoiceLead] = "Voice Lead",
        [Chord] = "Chord",
        [Inversion] = "Inversion",
        [Octave] = "Octave",
        [Bass] = "Bass: Enabled",
        [BassLead] = "Bass: Voice Lead",
        [BassMode] = "Bass: Mode",
        [BassPedal] = "Bass: Pedal",
        [Spacing] = "Spacing",
        [IntelligentHarmony] = "Smart Chord",
        [FixedNumberOfVoices] = "Voice Count",
        [Expression] = "Expression",
        [SustainCommonTones] = "Sustain Common Tones",
        [PlayCymatic] = "Play Cymatic",
        [Sustain] = "Sustain",
        [Stop] = "Stop",
        [Select] = "Select",
        [SustainCommonTonesIncludeBass] = "Sustain CT Include Bass",
        [DebugProToggle] = "Debug Pro Toggle",
        [SequencerEnabled] = "Sequencer: Enabled",
        [SequencerBPM] = "Sequencer: BPM",
        [SequencerDeviation] = "Sequencer: Deviation",
        [SequencerSustain] = "Sequencer: Sustain",
        [SequencerShuffle] = "Sequencer: Shuffle",
        [SequencerTap] = "Sequencer: Tap",
        [SequencerReset] = "Sequencer: Reset",
        [SequencerLoop] = "Sequencer: Loop",
        [SequencerPattern] = "Sequencer: Pattern",
        [ToggleDashboardVisible] = "Dashboard Visible",
        [ToggleSidebarVisible] = "Sidebar Visible",
        [LayerLock] = "Layer Lock",
        [DynamicsSwellsEnabled] = "Dynamics: Swells Enabled",
        [DynamicsVelocity] = "Dynamics: Velocity",
        [DynamicsDeviation] = "Dynamics: Deviation",
        [DynamicsDepth] = "Dynamics: Depth",
        [DynamicsLength] = "Dynamics: Length",
        [ConfigMode] = "Config Mode",
        [BassSustain] = "Bass: Sustain"
    };

    /// <summary>
    /// Throws KeyNotFoundException for a SettingName with no entry, so every enum member that
    /// reaches this call needs a line in Names.
    /// </summary>
    public static string Name(this SettingName midiSettingId) => Names[midiSettingId];
}
}
