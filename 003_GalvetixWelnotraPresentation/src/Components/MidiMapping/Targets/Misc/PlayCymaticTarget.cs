/*
 * Lets a MIDI control play or stop a cymatic. GetCymaticId resolves the cymatic from the mapping
 * in one of three ways: the last selected cymatic, a fixed id, or a position in the last selected
 * bank. IsOn reports whether that same cymatic is currently playing, which lets BooleanTarget
 * choose between starting playback and dispatching a stop.
 */
using System.Collections.Generic;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Stores.Audio.Actions;
using Galvetix.Welnotra.App.Stores.Audio.States;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;
using Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Interface;
using UnityEngine;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Misc
{
    using MidiMapping = Galvetix.Welnotra.Domain.Repository.Values.MidiMapping.MidiMapping;

    public class PlayCymaticTarget : BooleanTarget
    {
        public override SettingName HandlesSetting => SettingName.PlayCymatic;

        private readonly GameObject _gameObject;

        public PlayCymaticTarget(GameObject gameObject)
        {
            _gameObject = gameObject;
        }

        public override IEnumerable<Layer> HandlesLayers() => new[] { Layer.Cymatic };

        protected override void HandleMessage(MidiMapping mapping, bool isOn)
        {
            var audioState = Cells.Audio.Cells.State.Value;

            // A Trigger mapping always starts playback, even though BooleanTarget passes the
            // negated state. Repeated triggers therefore replay the cymatic rather than
            // alternating between play and stop.
            if (isOn || mapping.ControlDirection == ControlDirection.Trigger)
            {
                var cymaticId = GetCymaticId(mapping);

                var cymatic = Cells.Db.Cells.Repository.Value.Find<Cymatic>(cymaticId);

                CymaticActions.Instance.Play(cymatic);
            }
            // Toggle state
            else
            {
                // The stop is dispatched only when audio is playing, and it stops whatever is
                // playing, not just this cymatic.
                if (audioState.Playing)
                {
                    Cells.Audio.Cells.ActionToDispatch.Update(new StopAction());
                }
            }
        }

        protected override bool IsOn(MidiMapping mapping)
        {
            var audioState = DbUtils.Audio.AudioState;
            var cymaticId = GetCymaticId(mapping);

            // check if cymatic is playing            
            return audioState.Playing && audioState.LastPlayedCymatic.Id.Equals(cymaticId);
        }

        private static Id GetCymaticId(MidiMapping mapping)
        {
            // The id stays null when the setting type matches none of the three cases, or when no
            // cymatic or bank is selected.
            Id cymaticId = null;

            // last selected cymatic
            if (mapping.MidiSettingType == MidiSettingType.ActiveLayer)
            {
                cymaticId = Cells.PDb.Cells.LastSelectedCymatic.Value?.CymaticId;
            }
            // specified cymatic
            else if (mapping.MidiSettingType == MidiSettingType.Specific)
            {
                cymaticId = mapping.SettingId;
            }
            // selected bank index + 1
            else if (mapping.MidiSettingType == MidiSettingType.Index)
            {
                // SettingIndex selects an entry of the last selected bank's CymaticIds. If no bank
                // is selected or found, the null-conditional leaves the id null.
                cymaticId = DbUtils.ActiveRepository.Find<Domain.Repository.Models.Bank>(Cells.PDb.Cells.LastSelectedBank.Value?.Id)
                    ?.CymaticIds[mapping.SettingIndex];
            }

            return cymaticId;
        }
    }
}
