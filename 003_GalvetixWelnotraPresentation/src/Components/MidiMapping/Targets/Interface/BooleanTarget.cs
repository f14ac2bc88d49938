/*
 * Turns raw MIDI values into on/off decisions for boolean settings. Trigger reads the current
 * state through the subclass's IsOn and derives the state to apply from the mapping's control
 * direction. It then passes that state to the subclass's HandleMessage, so subclasses supply only
 * those two methods.
 */
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Interface
{
    using MidiMapping = Galvetix.Welnotra.Domain.Repository.Values.MidiMapping.MidiMapping;

    public abstract class BooleanTarget : MidiMappingTarget, IBooleanTarget
    {
        public abstract override SettingName HandlesSetting { get; }

        /// <summary>
        /// Records whether the previous value was above the midpoint, so MomentarySwitch acts only
        /// on a rising edge. The field is shared by every mapping that triggers this instance.
        /// </summary>
        private bool _wasAbove;

        protected abstract void HandleMessage(MidiMapping mapping, bool isOn);
        protected abstract bool IsOn(MidiMapping mapping);

        public sealed override void Trigger(MidiMapping mapping, int value)
        {
            var isOn = IsOn(mapping);

            // toggle directly from external input
            if (mapping.ControlDirection == ControlDirection.Switch)
            {
                // Switch, like Trigger below, flips the current state on every message, whatever
                // the value.
                HandleMessage(mapping, !isOn);
            }
            // toggle based on input
            else if (mapping.ControlDirection == ControlDirection.Momentary)
            {
                var isAbove = IsAbove(mapping, value);

                // The control's position decides the state: above the midpoint means on. A message
                // is sent only when that position differs from the current state.
                if (isAbove != isOn)
                {
                    HandleMessage(mapping, isAbove);
                }
            }
            // toggle based on input
            else if (mapping.ControlDirection == ControlDirection.MomentarySwitch)
            {
                var isAbove = IsAbove(mapping, value);

                // Toggles once for each crossing from at or below the midpoint to above it. For
                // example, with a 0 to 127 range, values 0, 100, 110, 0, 100 toggle at the first
                // and the second 100 only.
                if (isAbove && !_wasAbove)
                {
                    HandleMessage(mapping, !isOn);
                }
                _wasAbove = isAbove;
                
            }
            // direct triggering of control
            else if (mapping.ControlDirection == ControlDirection.Trigger)
            {
                HandleMessage(mapping, !isOn);
            }
        }

        /// <summary>
        /// The test is strict: with Min 0 and Max 127 the threshold is 63.5, so 63 counts as below
        /// and 64 as above.
        /// </summary>
        private static bool IsAbove(MidiMapping mapping, int value) =>
            value > mapping.Min + (mapping.Max - mapping.Min) * 0.5;
    }
}
