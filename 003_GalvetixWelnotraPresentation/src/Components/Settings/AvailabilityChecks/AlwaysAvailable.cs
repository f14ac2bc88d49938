/*
 * Base availability check whose Available returns true for every setting entry.
 */
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;

namespace Galvetix.Welnotra.Presentation.Components.Settings.AvailabilityChecks
{
    public abstract class AlwaysAvailable : SettingAvailable
    {
        public override bool Available(SettingEntry entry) => true;
    }
}
