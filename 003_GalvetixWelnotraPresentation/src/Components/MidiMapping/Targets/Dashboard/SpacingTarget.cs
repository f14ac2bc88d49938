/*
 * Applies one of the account's spacing templates to a setting, chosen by the mapping's
 * SettingIndex. The setting is found through TargetUtils.GetSettingId and written inside
 * DbUtils.UpdateDb, with Follow cleared.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;
using Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Interface;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Dashboard
{
    using MidiMapping = Galvetix.Welnotra.Domain.Repository.Values.MidiMapping.MidiMapping;

    public class SpacingTarget : SetterTarget
    {
        public override SettingName HandlesSetting => SettingName.Spacing;

        public override void Trigger(MidiMapping mapping, int _)
        {
            var settingId = TargetUtils.GetSettingId(mapping);
            if (settingId == null) return;

            DbUtils.UpdateDb(rep =>
            {
                var spacing = rep.Settings[settingId].Spacing;
                // The templates are read from DbUtils.ActiveRepository, not from the rep passed
                // into the callback.
                var spacingTemplates = DbUtils.ActiveRepository.Account.SpacingTemplates;

                // An index past the end is ignored. With three templates, for example, indices 0
                // to 2 apply and 3 does nothing.
                if (mapping.SettingIndex < spacingTemplates.Count)
                {
                    spacing.Follow = false;
                    spacing.Value = spacingTemplates[mapping.SettingIndex];
                }
            }, transaction: false);
        }
    }
}
