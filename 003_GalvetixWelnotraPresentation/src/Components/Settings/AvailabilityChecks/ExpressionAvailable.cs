/*
 * Availability check whose follow state and follow toggle both come from the entry setting's
 * expression data, so Following reflects that data's Follow flag.
 */
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.Repository.Values;

namespace Galvetix.Welnotra.Presentation.Components.Settings.AvailabilityChecks
{
    public class ExpressionAvailable : AlwaysAvailableNotBool
    {
        public override void ToggleFollowing(SettingEntry entry) => entry.Setting.ExpressionData.ToggleFollow();

        protected override IFollowValue GetFollowValue(SettingEntry entry) => entry.Setting.ExpressionData;
    }
}
