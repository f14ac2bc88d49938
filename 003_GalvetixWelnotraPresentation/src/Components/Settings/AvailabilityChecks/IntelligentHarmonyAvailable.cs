/*
 * Availability check for the smart chord setting. The shown value is its Enabled flag, a toggle
 * writes the inverse back, and the follow state comes from the same setting.
 */
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.Repository.Values;

namespace Galvetix.Welnotra.Presentation.Components.Settings.AvailabilityChecks
{
    public class IntelligentHarmonyAvailable : AlwaysAvailable
    {
        public override bool BoolValue(SettingEntry entry) => entry.Setting.SmartChord.Value.Enabled;

        public override void ToggleFollowing(SettingEntry entry) => entry.Setting.SmartChord.ToggleFollow();

        /// <summary>
        /// Reads the current flag and sets its opposite, so two toggles return the setting to where
        /// it began.
        /// </summary>
        public override void ToggleValue(SettingEntry entry) =>
            entry.Setting.SmartChord.SetEnabled(!entry.Setting.SmartChord.Value.Enabled);

        protected override IFollowValue GetFollowValue(SettingEntry entry) => entry.Setting.SmartChord;
    }
}
