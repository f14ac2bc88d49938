/*
 * Maps a MIDI control to the chord setting. Its modes are the chord names, and a trigger ignores
 * the incoming value entirely. Instead it writes the default chord for the mapping's chosen chord
 * type into the setting resolved from the mapping.
 */
using System.Collections.Generic;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;
using Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Interface;
using Galvetix.Welnotra.Utils.Enumerable;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Dashboard
{
    using MidiMapping = Galvetix.Welnotra.Domain.Repository.Values.MidiMapping.MidiMapping;

    public class ChordTarget : SetterTarget
    {
        public override SettingName HandlesSetting => SettingName.Chord;

        public override IEnumerable<string> Modes(MidiMapping mapping) =>
            Data.ChordNames.NamesByEnumValue();

        public override void Trigger(MidiMapping mapping, int value)
        {
            var settingId = TargetUtils.GetSettingId(mapping);
            // When no setting id resolves from the mapping, the trigger does nothing.
            if (settingId != null)
            {
                DbUtils.UpdateDb(rep =>
                {
                    var setting = rep.Settings[settingId];

                    setting.Chord.Follow = false;
                    // SettingMode is cast to ChordType, so the selected mode decides which chord
                    // type's default chord is stored.
                    setting.Chord.Value = Data.FindDefaultChord((ChordType)mapping.SettingMode);
                });
            }
        }
    }

}
