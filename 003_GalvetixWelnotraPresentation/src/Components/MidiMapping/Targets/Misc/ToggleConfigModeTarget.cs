/*
 * Maps a MIDI control to bank edit mode. The current state is read from the BankEditMode cell, and
 * the new one is pushed through BankEditModeSink.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;
using Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Interface;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Misc
{
    using MidiMapping = Galvetix.Welnotra.Domain.Repository.Values.MidiMapping.MidiMapping;

    public class ToggleConfigModeTarget : BooleanTarget
    {
        /// <summary>
        /// Keeps the base's empty layer list, unlike the other toggle targets in this folder, which
        /// offer the Account layer.
        /// </summary>
        public override SettingName HandlesSetting => SettingName.ConfigMode;

        protected override void HandleMessage(MidiMapping mapping, bool isOn)
        {
            Cells.PDb.Cells.BankEditModeSink.Update(isOn);
        }

        protected override bool IsOn(MidiMapping mapping) => Cells.PDb.Cells.BankEditMode.Value;
    }
}
