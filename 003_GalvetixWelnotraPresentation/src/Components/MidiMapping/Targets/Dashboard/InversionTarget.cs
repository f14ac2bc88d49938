/*
 * Sets a setting's chord inversion from MIDI: the mapping's mode index is cast straight to an
 * Inversion value. The change is written through DbUtils.UpdateDb on the setting that
 * TargetUtils.GetSettingId resolves.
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

    public class InversionTarget : SetterTarget
    {
        public override SettingName HandlesSetting => SettingName.Inversion;

        public override IEnumerable<string> Modes(MidiMapping mapping)
        {
            // The order of these names must match the Inversion enum, because Trigger casts the
            // chosen mode index to that enum.
            return Data.InversionNames.NamesByEnumValue();
        }

        public override void Trigger(MidiMapping mapping, int _)
        {
            var settingId = TargetUtils.GetSettingId(mapping);
            if(settingId == null) return;

            DbUtils.UpdateDb(rep =>
            {
                var inversion = rep.Settings[settingId].Inversion;

                // Follow is cleared before the explicit inversion is stored, the same order used
                // for the other follow values in these targets.
                inversion.Follow = false;
                inversion.Value = (Inversion)mapping.SettingMode;
            }, 
            transaction: false);
        }
    }
}
