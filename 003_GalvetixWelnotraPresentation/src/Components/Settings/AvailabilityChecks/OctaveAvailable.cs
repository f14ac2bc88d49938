using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.Repository.Values;

namespace Galvetix.Welnotra.Presentation.Components.Settings.AvailabilityChecks
{
    /// <summary>
    /// Availability check whose follow state and follow toggle both come from the entry setting's
    /// octave value, so Following reflects that value's Follow flag.
    /// </summary>
    public class OctaveAvailable : AlwaysAvailableNotBool
    {
        public override void ToggleFollowing(SettingEntry entry) => entry.Setting.Octave.ToggleFollow();

        protected override IFollowValue GetFollowValue(SettingEntry entry) => entry.Setting.Octave;
    }
}
