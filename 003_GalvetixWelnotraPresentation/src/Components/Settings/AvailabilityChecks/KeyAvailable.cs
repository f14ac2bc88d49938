/*
 * Availability check for the key, which is read from a palette's APSetting rather than from the
 * entry's own setting. Toggling following on any entry other than a palette throws, while
 * Following on such an entry reads false because its follow value is null.
 */
using System;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.Repository.Values;

namespace Galvetix.Welnotra.Presentation.Components.Settings.AvailabilityChecks
{
    public class KeyAvailable : AlwaysAvailableNotBool
    {
        public override void ToggleFollowing(SettingEntry entry)
        {
            if (entry is Domain.Repository.Models.Palette palette) palette.APSetting.Key.ToggleFollow();
            else throw new InvalidOperationException("Key must have a Palette entry");
        }

        /// <summary>
        /// The key's follow value comes from a Palette entry's APSetting; other entries return null.
        /// </summary>
        protected override IFollowValue GetFollowValue(SettingEntry entry) => entry is Domain.Repository.Models.Palette palette ? palette.APSetting.Key : null;
    }
}
