/*
 * Base component for mapping targets. It records the last raw value passed to Trigger and supplies
 * empty defaults for the modes and layers a target offers, which subclasses override.
 */
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Interface
{
    using MidiMapping = Galvetix.Welnotra.Domain.Repository.Values.MidiMapping.MidiMapping;

    public abstract class MidiMappingTarget : MonoBehaviour, IMidiMappingTarget
    {
        // holds last incoming value
        public int LastTriggerValue { get; private set; }
        public abstract SettingName HandlesSetting { get; }

        public virtual IEnumerable<string> Modes(MidiMapping mapping) => Enumerable.Empty<string>();

        public virtual IEnumerable<Layer> HandlesLayers() => Enumerable.Empty<Layer>();

        public virtual void Trigger(MidiMapping mapping, int value)
        {
            // ContinuousTarget reaches this through base.Trigger. BooleanTarget's sealed Trigger
            // does not call it, so boolean targets leave LastTriggerValue unchanged.
            LastTriggerValue = value;
        }
    }
}
