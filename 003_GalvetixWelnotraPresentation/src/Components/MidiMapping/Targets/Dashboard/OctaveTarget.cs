/*
 * Maps a continuous MIDI control onto a setting's octave within Octave.Min to Octave.Max. Values
 * arrive already remapped to that range. A write happens only when the value differs from the
 * stored one.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;
using Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Interface;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Dashboard
{
    using MidiMapping = Galvetix.Welnotra.Domain.Repository.Values.MidiMapping.MidiMapping;

    public class OctaveTarget : ContinuousTarget
    {
        public override int Min => Octave.Min;
        public override int Max => Octave.Max;
        public override SettingName HandlesSetting => SettingName.Octave;

        protected override void HandleUpdatedValue(MidiMapping mapping, int remappedSliderValue)
        {
            var settingId = TargetUtils.GetSettingId(mapping);

            // The early return skips a database write when the slider repeats the octave already
            // stored. The comparison uses the unclamped value.
            if (settingId == null || DbUtils.ActiveRepository.Settings[settingId].Octave.Value == remappedSliderValue) return;

            DbUtils.UpdateDb(rep =>
            {
                var octv = rep.Settings[settingId].Octave;

                octv.Follow = false;
                // Follow is cleared so this explicit octave is stored, and the value is clamped
                // again before writing.
                octv.Value = Octave.Clamp(remappedSliderValue);
            }, transaction: false);
        }
    }
}
