/*
 * Maps a MIDI control to the dynamics deviation. Input is rescaled by the ContinuousTarget base
 * into 0 to 127, then stored as the deviation of either the account's dynamics setting or the
 * active palette's, depending on which layer the mapping targets.
 */
using System.Collections.Generic;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;
using Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Interface;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Dynamics
{
    using MidiMapping = Galvetix.Welnotra.Domain.Repository.Values.MidiMapping.MidiMapping;

    public class DynamicsDeviationTarget : ContinuousTarget
    {
        public override SettingName HandlesSetting => SettingName.DynamicsDeviation;
        public override int Min => 0;
        public override int Max => 127;

        public override IEnumerable<Layer> HandlesLayers() => new[] { Layer.Account, Layer.Palette };

        protected override void HandleUpdatedValue(MidiMapping mapping, int remappedSliderValue)
        {
            // Any layer other than Account or Palette falls through both branches and writes
            // nothing.
            if (mapping.Layer == Layer.Account)
            {
                DbUtils.UpdateDb(rep =>
                {
                    rep.Account.APSetting.Dynamics.Value.Deviation = remappedSliderValue;
                });
            }
            else if (mapping.Layer == Layer.Palette)
            {
                DbUtils.UpdateDb(rep =>
                {
                    var obj =
                        rep.ActivePalette.APSetting.Dynamics;
                    // Only the palette branch switches Follow off before storing the deviation.
                    obj.Follow = false;
                    obj.Value.Deviation = remappedSliderValue;
                });
            }
        }
    }
}
