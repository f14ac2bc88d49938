using System;
using Galvetix.Welnotra.Domain;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.Repository.Values;

namespace Galvetix.Welnotra.Presentation.Components.Settings.AvailabilityChecks
{
    /// <summary>
    /// Availability check for the scale, offered only for cymatic entries and locked to the cymatic
    /// layer. With no follow value, Following and Overwritten both report false for it, and
    /// toggling following throws.
    /// </summary>
    public class ScaleAvailable : AlwaysAvailableNotBool
    {
        public override bool Available(SettingEntry setting) => setting is Cymatic;

        public override Layer LockedToLayer() => Layer.Cymatic;

        public override void ToggleFollowing(SettingEntry entry)
        {
            throw new InvalidOperationException("Scale does not follow");
        }

        protected override IFollowValue GetFollowValue(SettingEntry entry) => null;
    }
}
