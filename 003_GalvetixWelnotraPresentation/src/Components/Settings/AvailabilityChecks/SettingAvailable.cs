/*
 * Base component for per-setting availability checks. Subclasses decide whether a setting applies
 * to an entry, read and toggle its boolean value and follow flag, and supply the follow value that
 * the shared members read. Following is false when there is no follow value. Overwritten checks
 * the follow chain of the last selected cymatic up to three levels deep, depending on the layer.
 */
using Galvetix.Welnotra.Domain;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.Repository.Values;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components.Settings.AvailabilityChecks
{
    public abstract class SettingAvailable : MonoBehaviour
    {
        public abstract bool Available(SettingEntry entry);
        public abstract bool BoolValue(SettingEntry entry);
        public abstract void ToggleFollowing(SettingEntry entry);
        public abstract void ToggleValue(SettingEntry entry);
        protected abstract IFollowValue GetFollowValue(SettingEntry entry);

        public bool Following(SettingEntry entry) => GetFollowValue(entry)?.Follow ?? false;

        public virtual Layer LockedToLayer() => Layer.Any;

        /// <summary>
        /// Example: at Account, a value that follows whose parent follows but whose grandparent
        /// does not counts as overwritten; a null parent or grandparent never counts. Layers other
        /// than Account, Palette and Bank return false.
        /// </summary>
        public bool Overwritten(Layer layer, Cymatic lastSelectedCymatic)
        {
            var value = GetFollowValue(lastSelectedCymatic);
            if (value is not null)
                switch (layer)
                {
                    case Layer.Account:
                        return !value.Follow || value.Parent?.Follow == false ||
                               value.Parent?.Parent?.Follow == false;
                    case Layer.Palette:
                        return !value.Follow || value.Parent?.Follow == false;
                    case Layer.Bank:
                        return value.Follow == false;
                }

            return false;
        }
    }
}
