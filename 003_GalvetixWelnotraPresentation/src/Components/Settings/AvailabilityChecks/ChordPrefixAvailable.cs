/*
 * Always-available, non-boolean check for the chord prefix setting: follow toggling and
 * GetFollowValue both go to entry.Setting.ChordPrefix, and boolean calls throw.
 */
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.Repository.Values;

namespace Galvetix.Welnotra.Presentation.Components.Settings.AvailabilityChecks
{
    public class ChordPrefixAvailable : AlwaysAvailableNotBool
    {
        public override void ToggleFollowing(SettingEntry entry) => entry.Setting.ChordPrefix.ToggleFollow();
        protected override IFollowValue GetFollowValue(SettingEntry entry) => entry.Setting.ChordPrefix;
    }
}
