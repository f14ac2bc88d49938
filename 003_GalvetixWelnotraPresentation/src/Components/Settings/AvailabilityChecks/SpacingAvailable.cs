using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.Repository.Values;

namespace Galvetix.Welnotra.Presentation.Components.Settings.AvailabilityChecks
{
    /// <summary>
    /// Availability check whose follow state and follow toggle both come from the entry setting's
    /// spacing value, so Following reflects that value's Follow flag.
    /// </summary>
    public class SpacingAvailable : AlwaysAvailableNotBool
    {
        public override void ToggleFollowing(SettingEntry entry) => entry.Setting.Spacing.ToggleFollow();

        protected override IFollowValue GetFollowValue(SettingEntry entry) => entry.Setting.Spacing;
    }
}
