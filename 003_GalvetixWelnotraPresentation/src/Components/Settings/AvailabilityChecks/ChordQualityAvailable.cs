/*
 * Same shape as the chord prefix check, but bound to entry.Setting.Chord for follow toggling and
 * the follow value; boolean calls throw.
 */
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.Repository.Values;

namespace Galvetix.Welnotra.Presentation.Components.Settings.AvailabilityChecks
{
    public class ChordQualityAvailable : AlwaysAvailableNotBool
    {
        public override void ToggleFollowing(SettingEntry entry) => entry.Setting.Chord.ToggleFollow();
        protected override IFollowValue GetFollowValue(SettingEntry entry) => entry.Setting.Chord;
    }
}
