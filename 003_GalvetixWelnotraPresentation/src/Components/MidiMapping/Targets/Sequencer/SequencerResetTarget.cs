/*
 * Binds an on/off MIDI control to the sequencer's Latch flag on an account or palette.
 * HandleMessage writes the incoming state to Latch and clears Follow in one update, and IsOn reads
 * Latch back.
 */
using System.Collections.Generic;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;
using Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Interface;
using Sequencer = Galvetix.Welnotra.Domain.Repository.Values.Sequencer.Sequencer;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Sequencer
{
    public class SequencerResetTarget : BooleanTarget
    {
        public override SettingName HandlesSetting => SettingName.SequencerReset;

        public override IEnumerable<Layer> HandlesLayers()
        {
            return new[] { Layer.Account, Layer.Palette };
        }
        protected override void HandleMessage(Domain.Repository.Values.MidiMapping.MidiMapping mapping, bool isOn)
        {
            var settingId = mapping.GetAPSettingId();
            // A mapping that resolves to no account or palette changes nothing.
            if (settingId != null) {
                DbUtils.UpdateDb(rep =>
                {
                    var seq = rep.APSettings[settingId].Sequencer;
                    seq.Follow = false;
                    seq.Value.Latch = isOn;
                });
            }
        }
        protected override bool IsOn(Domain.Repository.Values.MidiMapping.MidiMapping mapping)
        {
            var settingId = mapping.GetAPSettingId();
            // Reports off when no setting id resolves, otherwise the stored Latch value.
            return settingId != null && DbUtils.ActiveRepository.APSettings[settingId].Sequencer.Value.Latch;
        }
    }
}
