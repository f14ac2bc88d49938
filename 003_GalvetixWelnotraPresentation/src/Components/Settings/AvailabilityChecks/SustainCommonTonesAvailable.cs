using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.Repository.Values;

namespace Galvetix.Welnotra.Presentation.Components.Settings.AvailabilityChecks
{
    /// <summary>
    /// Availability check for sustaining common tones. The shown value is the setting's Enabled
    /// flag, a toggle writes its inverse back, and the follow state and follow toggle use the same
    /// setting, so Following reflects its Follow flag.
    /// </summary>
    public class SustainCommonTonesAvailable : AlwaysAvailable
    {
        public override bool BoolValue(SettingEntry entry) => entry.Setting.SustainCommonTones.Value.Enabled;

        public override void ToggleFollowing(SettingEntry entry) => entry.Setting.SustainCommonTones.ToggleFollow();

        public override void ToggleValue(SettingEntry entry) =>
            entry.Setting.SustainCommonTones.SetEnabled(!entry.Setting.SustainCommonTones.Value.Enabled);

        protected override IFollowValue GetFollowValue(SettingEntry entry) => entry.Setting.SustainCommonTones;
    }
}
