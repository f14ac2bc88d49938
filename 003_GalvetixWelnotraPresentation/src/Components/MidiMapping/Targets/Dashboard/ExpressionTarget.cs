/*
 * Maps a MIDI control onto a cymatic's active expression, either stepping to the next one or
 * picking one by number. Modes builds the mode list that a mapping's SettingMode indexes into,
 * with mode 0 always "Next". Trigger resolves which cymatic the mapping aims at, which can be the
 * last selected cymatic, a fixed cymatic id, or a position in the last selected bank. It then
 * looks that cymatic up and writes the chosen expression index into the shared ActiveExpression
 * cell. Any step that finds nothing ends the trigger without a change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;
using Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Interface;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Dashboard
{
    using MidiMapping = Galvetix.Welnotra.Domain.Repository.Values.MidiMapping.MidiMapping;

    public class ExpressionTarget : SetterTarget
    {
        /// <summary>
        /// Mode 0 means "Next", matching the first entry Modes puts before the numbered
        /// expressions.
        /// </summary>
        private const int Next = 0;

        public override SettingName HandlesSetting => SettingName.Expression;

        public override IEnumerable<string> Modes(MidiMapping mapping)
        {
            // Only a mapping pinned to one cymatic can list that cymatic's expressions, so every
            // other setting type gets "Next" alone.
            if(mapping.MidiSettingType != MidiSettingType.Specific) return new[] { "Next" };

            var cymatic = DbUtils.ActiveRepository.Find<Cymatic>(mapping.SettingId);
            // Expressions become one-based labels after "Next", so three expressions give "Next",
            // "1", "2", "3". If the id no longer finds a cymatic, the base class's modes are used.
            return cymatic != null ? cymatic.Expressions.Select((_, i) => (i + 1).ToString()).Prepend("Next") : base.Modes(mapping);
        }

        public override void Trigger(MidiMapping mapping, int _)
        {
            // ActiveLayer follows the last selected cymatic, Specific uses the stored id, and
            // Index takes a position in the last selected bank.
            var cymaticId = mapping.MidiSettingType switch
            {
                MidiSettingType.ActiveLayer => Cells.PDb.Cells.LastSelectedCymatic.Value.Id,
                MidiSettingType.Specific => mapping.SettingId,
                MidiSettingType.Index => GetCymaticIndex(mapping),
                _ => throw new ArgumentOutOfRangeException()
            };

            // The pattern test returns early on a null id, which GetCymaticIndex yields when no
            // bank is found.
            if (cymaticId is not CymaticId id) return;

            var cymatic = Cells.Db.Cells.Repository.Value.Find<Cymatic>(id);

            if (cymatic == null) return;

            if (mapping.SettingMode == Next)
            {
                // The next expression index comes from a per-cymatic table in CymaticActions,
                // keyed by this cymatic's id.
                Cells.PDb.Cells.ActiveExpression.Update(CymaticActions.Instance.CymaticNextExpressions.Value[cymatic.CymaticId]);

                return;
            }

            // Numbered modes are one-based, so mode 2 selects expression index 1. A mode above the
            // cymatic's expression count is ignored.
            if (mapping.SettingMode <= cymatic.Expressions.Count)
            {
                Cells.PDb.Cells.ActiveExpression.Update(mapping.SettingMode - 1);
            }
        }

        /// <summary>
        /// Returns the id of the cymatic at zero-based position SettingIndex in the last selected
        /// bank's cymatic order, or null when that bank can't be found.
        /// </summary>
        private CymaticId GetCymaticIndex(MidiMapping mapping)
        {
            var bank = DbUtils.ActiveRepository.Find<Domain.Repository.Models.Bank>(Cells.PDb.Cells.LastSelectedBank.Value?.Id);

            if (bank == null)
            {
                return null;
            }

            return bank.Cymatics.ElementAt(mapping.SettingIndex).CymaticId;
        }
    }
}
