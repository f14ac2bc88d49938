/*
 * Lets a MIDI trigger set the sequencer's playback direction on an account or palette. The
 * selectable modes are the sort-order names other than Locked, and Trigger maps the mapping's
 * chosen mode back to a sort order and stores it.
 */
using System.Collections.Generic;
using System.Linq;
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
    public class SequencerPatternTarget : SetterTarget
    {
        public override SettingName HandlesSetting => SettingName.SequencerPattern;
        /// <summary>
        /// Built once per instance, ordered by key so a mode index always names the same direction;
        /// Locked is left out of the choices.
        /// </summary>
        private readonly List<string> _directions = SortOrderExtensions.Names.Where(kv => kv.Key != SortOrder.Locked)
            .OrderBy(kv => kv.Key).Select(kv => kv.Value).ToList();
        public override IEnumerable<Layer> HandlesLayers()
        {
            return new[] { Layer.Account, Layer.Palette };
        }
        public override IEnumerable<string> Modes(Domain.Repository.Values.MidiMapping.MidiMapping mapping)
        {
            return _directions;
        }
        /// <summary>
        /// The int argument is unused; the choice comes from mapping.SettingMode.
        /// </summary>
        public override void Trigger(Domain.Repository.Values.MidiMapping.MidiMapping mapping, int _)
        {
            var settingId = mapping.GetAPSettingId();
            if (settingId != null) {
                // SettingMode indexes _directions and must be below its count; for example, mode 1
                // picks the second remaining name, which KeyOf turns back into its sort order
                // before the update runs.
                var direction = SortOrderExtensions.Names.KeyOf(_directions[mapping.SettingMode]);
                DbUtils.UpdateDb(rep =>
                {
                    var seq = rep.APSettings[settingId].Sequencer;
                    seq.Follow = false;
                    seq.Value.Direction = direction;
                });
            }
        }
    }
}
