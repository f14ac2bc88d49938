/*
 * Binds a MIDI switch to the lock state of the active layer. HandleMessage writes the switch state
 * through Cells.PDb.UpdateActiveLayer, and IsOn reads it back from the ActiveLayer cell. The
 * mapping's own fields are not used, and only the account layer is offered.
 */
using System.Collections.Generic;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;
using Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Interface;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Dashboard
{
    using MidiMapping = Galvetix.Welnotra.Domain.Repository.Values.MidiMapping.MidiMapping;

    public class LayerLockTarget : BooleanTarget
    {
        public override SettingName HandlesSetting => SettingName.LayerLock;

        public override IEnumerable<Layer> HandlesLayers() => new[] { Layer.Account };

        protected override void HandleMessage(MidiMapping mapping, bool isOn)
        {
            // The lock is set to isOn rather than toggled, so repeated on messages leave the layer
            // locked.
            Cells.PDb.UpdateActiveLayer(l => l.SetLocked(isOn));
        }

        protected override bool IsOn(MidiMapping mapping) => Cells.PDb.Cells.ActiveLayer.Value.Locked;
    }
}
