/*
 * Binds a MIDI switch to the repository-wide sustain flag, available only on the account layer.
 * HandleMessage writes the switch state into the repository and IsOn reads the same flag, so the
 * mapping's fields are not used.
 */
using System.Collections.Generic;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;
using Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Interface;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Dashboard
{
    using MidiMapping = Galvetix.Welnotra.Domain.Repository.Values.MidiMapping.MidiMapping;

    public class SustainTarget : BooleanTarget
    {
        public override SettingName HandlesSetting => SettingName.Sustain;

        public override IEnumerable<Layer> HandlesLayers() => new[] { Layer.Account };

        protected override void HandleMessage(MidiMapping mapping, bool isOn)
        {
            // Sets sustain to the on/off state of the message.
            DbUtils.UpdateDb(rep =>
            {
                rep.Sustain = isOn;
            }, transaction: false);
        }

        /// <summary>
        /// Reads the flag from DbUtils.ActiveRepository, the same field HandleMessage writes
        /// through UpdateDb.
        /// </summary>
        protected override bool IsOn(MidiMapping mapping) => DbUtils.ActiveRepository.Sustain;
    }
}
