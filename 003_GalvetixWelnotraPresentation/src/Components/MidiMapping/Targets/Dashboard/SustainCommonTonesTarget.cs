/*
 * Binds a MIDI switch to whether sustain-common-tones is enabled on a setting. The setting is
 * resolved through TargetUtils.GetSettingId, the switch state is written inside DbUtils.UpdateDb,
 * and IsOn reads the flag back.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;
using Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Interface;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Dashboard
{
    using MidiMapping = Galvetix.Welnotra.Domain.Repository.Values.MidiMapping.MidiMapping;

    public class SustainCommonTonesTarget : BooleanTarget
    {
        public override SettingName HandlesSetting => SettingName.SustainCommonTones;

        protected override void HandleMessage(MidiMapping mapping, bool isOn)
        {
            var settingId = TargetUtils.GetSettingId(mapping);
            if (settingId == null) return;

            DbUtils.UpdateDb(rep =>
                {
                    var followValue = rep.Settings[settingId].SustainCommonTones;

                    // Enabled is set from isOn, not toggled, so the switch position decides the
                    // state.
                    followValue.SetEnabled(isOn);
                },
                transaction: false);
        }

        protected override bool IsOn(MidiMapping mapping)
        {
            var settingId = TargetUtils.GetSettingId(mapping);

            // Reads false when no setting is found, matching HandleMessage, which then also does
            // nothing.
            return settingId != null && DbUtils.ActiveRepository.Settings[settingId].SustainCommonTones.Value.Enabled;
        }
    }
}
