/*
 * Shows or hides the sidebar from a MIDI control. It reads the current state from the ShowSidebar
 * cell and stores the new state in the ShowSidebar field through a PDb update.
 */
using System.Collections.Generic;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;
using Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Interface;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Misc
{
    using MidiMapping = Galvetix.Welnotra.Domain.Repository.Values.MidiMapping.MidiMapping;

    public class ToggleSidebarVisibleTarget : BooleanTarget
    {
        public override SettingName HandlesSetting => SettingName.ToggleSidebarVisible;
        public override IEnumerable<Layer> HandlesLayers() => new[] { Layer.Account };

        protected override void HandleMessage(MidiMapping mapping, bool isOn)
        {
            // The value written is BooleanTarget's decision; for example, a Trigger press writes
            // the opposite of the current visibility.
            DbUtils.UpdatePDb(rep => rep.ShowSidebar = isOn);
        }

        protected override bool IsOn(MidiMapping mapping)
            => Cells.PDb.Cells.ShowSidebar.Value;
    }
}
