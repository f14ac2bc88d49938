/*
 * Maps a MIDI control to stopping playback. It dispatches an action that stops audio and also
 * resets voice leading; starting playback is never done here.
 */
using System.Collections.Generic;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Stores.Audio.Actions;
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;
using Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Interface;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Misc
{
    using MidiMapping = Galvetix.Welnotra.Domain.Repository.Values.MidiMapping.MidiMapping;

    public class StopTarget : BooleanTarget
    {
        public override SettingName HandlesSetting => SettingName.Stop;
        public override IEnumerable<Domain.DataStructs.Layer> HandlesLayers() => new[] { Domain.DataStructs.Layer.Account };

        protected override void HandleMessage(MidiMapping mapping, bool isOn)
        {
            // IsOn reports "not playing", so Switch and Trigger presses pass true exactly while
            // audio plays, and the stop is sent only then. In Momentary mode, going above the
            // midpoint while playing sends it.
            if (isOn)
            {
                Cells.Audio.Cells.ActionToDispatch.Update(new StopAndResetVoiceLeadAction());
            }            
        }

        protected override bool IsOn(MidiMapping mapping)
            => !DbUtils.Audio.AudioState.Playing;
    }
}
