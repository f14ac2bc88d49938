/*
 * Binds a MIDI button to reshuffling the sequencer's active algorithm on an account or palette.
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
    public class SequencerShuffleTarget : BooleanTarget
    {
        public override SettingName HandlesSetting => SettingName.SequencerShuffle;

        public override IEnumerable<Layer> HandlesLayers()
        {
            return new[] { Layer.Account, Layer.Palette };
        }
        protected override void HandleMessage(Domain.Repository.Values.MidiMapping.MidiMapping mapping, bool isOn)
        {
            var settingId = mapping.GetAPSettingId();
            // The isOn value is not consulted, so each call that resolves a setting shuffles and
            // clears Follow.
            if (settingId != null) {
                DbUtils.UpdateDb(rep =>
                {
                    var seq = rep.APSettings[settingId].Sequencer;
                    seq.Follow = false;
                    seq.Value.ShuffleActiveAlgorithm();
                });
            }
        }
        /// <summary>
        /// Always false, so this target never reports itself as on.
        /// </summary>
        protected override bool IsOn(Domain.Repository.Values.MidiMapping.MidiMapping mapping)
        {
            return false;
        }
    }
}
