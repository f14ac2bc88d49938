using System;
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Interface
{
    using MidiMapping = Galvetix.Welnotra.Domain.Repository.Values.MidiMapping.MidiMapping;

    /// <summary>
    /// Remaps controller values into Min..Max and writes at most once per 0.25 s of frames.
    /// </summary>
    public abstract class ContinuousTarget : MidiMappingTarget, IContinuousTarget
    {
        // delay is here to consolidate rapid events
        private float _delay = 0;
        // flag for having a value to handle
        private bool _hasValue;
        // saved value
        private int _lastReceivedValue;
        // saved mapping
        private MidiMapping _mapping;

        public abstract override SettingName HandlesSetting { get; }

        public abstract int Min { get; }
        public abstract int Max { get; }

        protected abstract void HandleUpdatedValue(MidiMapping mapping, int remappedSliderValue);

        /// <summary>
        /// Must be driven every frame; the first pending value goes out at once, later ones after
        /// the delay.
        /// </summary>
        public void Update()
        {
            // if there's an outstanding value to handle
            if (_hasValue)
            {
                // every time the update loop runs, update the delay
                _delay -= Time.deltaTime;

                // if the delay is over
                if (_delay <= 0)
                {
                    // handle the value change
                    HandleUpdatedValue(_mapping, _lastReceivedValue);

                    // turn off the flag that we have a value
                    _hasValue = false;

                    // reset the delay
                    _delay = 0.25f;
                }
            }
        }

        public sealed override void Trigger(MidiMapping map, int value)
        {
            base.Trigger(map, value);

            // Equal map Min and Max divide by zero, giving NaN or infinity before the int cast.
            float inputRangeDenominator = map.Max - map.Min;
            var normalizedValue = (value - map.Min) / inputRangeDenominator;
            var valueRangeDenominator = (Max - Min);
            // With input 0..127 and target 1..90, a value of 64 gives 1 + 89 * 0.504, rounding to
            // 46.
            var remappedValue = (int)Math.Round(Min + valueRangeDenominator * normalizedValue);

            // Unchanged remapped values are dropped, so repeats never re-arm the delay.
            if (remappedValue != _lastReceivedValue)
            {
                _mapping = map;
                _lastReceivedValue = remappedValue;
                _hasValue = true;
            }
        }
    }
}
