/*
 * Base for settings that are always available but not boolean: BoolValue and ToggleValue both
 * throw InvalidOperationException, so callers may use them only on boolean settings.
 */
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using System;

namespace Galvetix.Welnotra.Presentation.Components.Settings.AvailabilityChecks
{
    public abstract class AlwaysAvailableNotBool : AlwaysAvailable
    {
        public override bool BoolValue(SettingEntry entry)
        {
            throw new InvalidOperationException("Not a boolean setting");
        }

        public override void ToggleValue(SettingEntry entry)
        {
            throw new InvalidOperationException("Not a boolean setting");
        }
    }
}
