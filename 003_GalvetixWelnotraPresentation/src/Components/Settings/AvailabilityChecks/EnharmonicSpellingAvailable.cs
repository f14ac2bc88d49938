/*
 * Availability check for enharmonic spelling. Only cymatic entries that can toggle a prefix in the
 * current key cell qualify, and both the shown value and the toggle are resolved against that key.
 * It is locked to the cymatic layer and has no follow value, so Following reads false and toggling
 * following throws.
 */
using System;
using Galvetix.Welnotra.App;
using static Galvetix.Welnotra.App.Cells.Db;
using Galvetix.Welnotra.Domain;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.Repository.Values;

namespace Galvetix.Welnotra.Presentation.Components.Settings.AvailabilityChecks
{
    public class EnharmonicSpellingAvailable : AlwaysAvailable
    {
        public override bool Available(SettingEntry entry) =>
            entry is Cymatic cymatic && cymatic.CanTogglePrefix(Cells.Key.Value);

        /// <summary>
        /// Entries that are not cymatics read as false.
        /// </summary>
        public override bool BoolValue(SettingEntry entry) =>
            entry is Cymatic cymatic && cymatic.EnharmonicValue(Cells.Key.Value);

        public override Layer LockedToLayer() => Layer.Cymatic;

        public override void ToggleFollowing(SettingEntry entry)
        {
            throw new InvalidOperationException("Enharmonic Spelling does not follow");
        }

        public override void ToggleValue(SettingEntry entry)
        {
            if (entry is Cymatic cymatic) cymatic.EnharmonicSpelling.ToggleEnharmonic(Cells.Key.Value);
        }

        protected override IFollowValue GetFollowValue(SettingEntry entry) => null;
    }
}
