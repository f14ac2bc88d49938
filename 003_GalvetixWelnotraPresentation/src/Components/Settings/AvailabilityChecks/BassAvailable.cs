/*
 * Availability check for the bass setting. It is always available, reads and flips the bass
 * Enabled flag, and sends both follow toggling and the follow value to the same Bass object.
 */
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.Repository.Values;

namespace Galvetix.Welnotra.Presentation.Components.Settings.AvailabilityChecks
{
    public class BassAvailable : AlwaysAvailable
    {
        public override bool BoolValue(SettingEntry entry) => entry.Setting.Bass.Value.Enabled;
        public override void ToggleFollowing(SettingEntry entry) => entry.Setting.Bass.ToggleFollow();
        public override void ToggleValue(SettingEntry entry)
        {
            var bass = entry.Setting.Bass;
            bass.SetEnabled(!bass.Value.Enabled);
        }

        protected override IFollowValue GetFollowValue(SettingEntry entry) => entry.Setting.Bass;
    }
}
