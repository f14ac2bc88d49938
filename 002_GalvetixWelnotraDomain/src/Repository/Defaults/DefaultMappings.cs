using System.Collections.Generic;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;
using Juce4Unity;

namespace Galvetix.Welnotra.Domain.Repository.Defaults
{
    /// <summary>
    /// The MIDI mappings a new account starts with. They name no device, so they stay off until
    /// the user picks one.
    /// </summary>
    public static class DefaultMappings
    {
        public static List<MidiMapping> Generate() => new List<MidiMapping>
        {
            new MidiMapping(false, "Sustain", string.Empty, MidiCommand.MidiControlChange, (byte)MidiControl.DamperPedal,
                ControlDirection.Momentary, Layer.Any, MidiSettingType.ActiveLayer, SettingName.Sustain),
        };
    }
}
