/*
 * Applies an in-place change to one entry of the account's MIDI mapping list inside a single
 * database update.
 */
using System;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;
using Galvetix.Welnotra.Domain.Repository.Values.Sequencer;
using Sequencer = Galvetix.Welnotra.Domain.Repository.Values.Sequencer.Sequencer;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping
{
    public static class MidiMappingUtils
    {
        /// <summary>
        /// Updates one mapping in the list
        /// </summary>
        public static void UpdateMapping(int index, Action<Domain.Repository.Values.MidiMapping.MidiMapping> modify)
        {
            DbUtils.UpdateDb(rep =>
            {
                // The index is not checked here, so callers must pass one within
                // rep.Account.MidiMappings; MidiMappingShiftItem passes its MidiMappingIndex.
                var midiMapping = rep.Account.MidiMappings[index];
                modify.Invoke(midiMapping);
            });
        }
    }
}
