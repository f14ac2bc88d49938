/*
 * Binds a MIDI switch to the include-bass flag of a setting's sustain-common-tones option.
 * HandleMessage writes the switch state and IsOn reads it back from the same resolved setting.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;
using Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Interface;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Dashboard
{
    using MidiMapping = Galvetix.Welnotra.Domain.Repository.Values.MidiMapping.MidiMapping;

    public class SustainCommonTonesIncludeBassTarget : BooleanTarget
    {
        public override SettingName HandlesSetting => SettingName.SustainCommonTonesIncludeBass;

        protected override void HandleMessage(MidiMapping mapping, bool isOn)
        {
            var settingId = TargetUtils.GetSettingId(mapping);
            if (settingId == null) return;

            DbUtils.UpdateDb(rep =>
                {
                    var followValue = rep.Settings[settingId].SustainCommonTones;

                    // The flag follows isOn directly, so an on message always includes the bass
                    // and an off message always removes it.
                    followValue.SetIncludeBass(isOn);
                },
                transaction: false);
        }
        protected override bool IsOn(MidiMapping mapping)
        {
            var settingId = TargetUtils.GetSettingId(mapping);

            // A mapping with no resolvable setting reads as off.
            return settingId != null && DbUtils.ActiveRepository.Settings[settingId].SustainCommonTones.Value.IncludeBass;
        }
    }
}
