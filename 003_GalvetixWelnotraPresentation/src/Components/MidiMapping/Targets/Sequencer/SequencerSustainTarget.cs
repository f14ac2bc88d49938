/*
 * Maps a MIDI control to sequencer sustain. The ContinuousTarget base rescales input into 1 to 90,
 * and the result is converted and written to the AP setting resolved from the mapping.
 */
using System.Collections.Generic;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;
using Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Interface;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Sequencer
{
    using MidiMapping = Galvetix.Welnotra.Domain.Repository.Values.MidiMapping.MidiMapping;

    public class SequencerSustainTarget : ContinuousTarget
    {
        public override SettingName HandlesSetting => SettingName.SequencerSustain;

        public override int Min => 1;
        public override int Max => 90;

        public override IEnumerable<Layer> HandlesLayers() => new[] { Layer.Account, Layer.Palette };

        protected override void HandleUpdatedValue(MidiMapping mapping, int remappedSliderValue)
        {
            var settingId = TargetUtils.GetAPSettingId(mapping);
            // Nothing is written when no AP setting id resolves from the mapping.
            if (settingId != null)
            {
                DbUtils.UpdateDb(rep =>
                {
                    var obj =
                        rep.APSettings[settingId]
                        .Sequencer;
                    obj.Follow = false;
                    // Values 1 to 89 are scaled by ten, giving 10 to 890. The top value 90 is
                    // stored as 0 instead of 900, so a fully raised control maps to zero.
                    obj.Value.Sustain = remappedSliderValue == 90 ? 0 : remappedSliderValue * 10;
                });
            }
        }
    }
}
