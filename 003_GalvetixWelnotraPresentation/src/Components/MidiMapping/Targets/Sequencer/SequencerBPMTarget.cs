/*
 * Binds a continuous MIDI control to the sequencer BPM of an account or palette. Min and Max bound
 * the value using the sequencer's BPM limits. HandleUpdatedValue receives the remapped value and
 * writes it straight to BPM.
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
    public class SequencerBPMTarget : ContinuousTarget
    {
        public override int Min => Domain.Repository.Values.Sequencer.Sequencer.MinBPM;

        public override int Max => Domain.Repository.Values.Sequencer.Sequencer.MaxBPM;

        public override SettingName HandlesSetting => SettingName.SequencerBPM;

        public override IEnumerable<Layer> HandlesLayers()
        {
            return new[] { Layer.Account, Layer.Palette };
        }
        protected override void HandleUpdatedValue(Domain.Repository.Values.MidiMapping.MidiMapping mapping, int remappedSliderValue)
        {
            // Resolved through TargetUtils; when it is null, because no account or palette entry
            // is found, no update is made.
            var settingId = mapping.GetAPSettingId();
            if (settingId != null) {
                DbUtils.UpdateDb(rep =>
                {
                    var seq = rep.APSettings[settingId].Sequencer;
                    // Every sequencer target here clears Follow in the same update before writing
                    // its own field.
                    seq.Follow = false;
                    seq.Value.BPM = remappedSliderValue;
                });
            }
        }
    }
}
