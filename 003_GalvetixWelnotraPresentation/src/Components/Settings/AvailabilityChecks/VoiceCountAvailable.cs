using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;

namespace Galvetix.Welnotra.Presentation.Components.Settings.AvailabilityChecks
{
    /// <summary>
    /// Availability check whose follow state and follow toggle both come from the entry setting's
    /// voice count value, so Following reflects that value's Follow flag and toggling flips it.
    /// </summary>
    public class VoiceCountAvailable : AlwaysAvailableNotBool
    {
        public override void ToggleFollowing(SettingEntry entry) => entry.Setting.VoiceCount.ToggleFollow();

        protected override IFollowValue GetFollowValue(SettingEntry entry) => entry.Setting.VoiceCount;
    }
}
