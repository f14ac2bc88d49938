using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.Repository.Values;

namespace Galvetix.Welnotra.Presentation.Components.Settings.AvailabilityChecks
{
    /// <summary>
    /// Availability check for voice leading. The shown value, the value toggle and the follow state
    /// all use the entry setting's VoiceLeadEnabled, so Following reflects that setting's Follow
    /// flag.
    /// </summary>
    public class VoiceLeadAvailable : AlwaysAvailable
    {
        public override bool BoolValue(SettingEntry entry) => entry.Setting.VoiceLeadEnabled.Value;

        public override void ToggleFollowing(SettingEntry entry) => entry.Setting.VoiceLeadEnabled.ToggleFollow();

        public override void ToggleValue(SettingEntry entry) => entry.Setting.VoiceLeadEnabled.ToggleValue();

        protected override IFollowValue GetFollowValue(SettingEntry entry) => entry.Setting.VoiceLeadEnabled;
    }
}
