/*
 * Maps a MIDI control to the dynamics swell on/off flag. BooleanTarget works out the new state
 * from the control direction and the current state read through IsOn. This class then writes that
 * state to the account's or the active palette's dynamics setting.
 */
using System.Collections.Generic;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;
using Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Interface;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Dynamics
{
    using MidiMapping = Galvetix.Welnotra.Domain.Repository.Values.MidiMapping.MidiMapping;

    public class DynamicsSwellEnabledTarget : BooleanTarget
    {
        public override SettingName HandlesSetting => SettingName.DynamicsSwellsEnabled;
        public override IEnumerable<Layer> HandlesLayers() => new[] { Layer.Account, Layer.Palette };
        protected override void HandleMessage(MidiMapping mapping, bool isOn)
        {
            // Mappings on layers other than Account and Palette produce no write.
            if (mapping.Layer == Layer.Account)
            {
                DbUtils.UpdateDb(rep =>
                {
                    rep.Account.APSetting.Dynamics.Value.SwellEnabled = isOn;
                });
            }
            else if (mapping.Layer == Layer.Palette)
            {
                DbUtils.UpdateDb(rep =>
                {
                    var obj =
                        rep.ActivePalette.APSetting.Dynamics;
                    obj.Follow = false;
                    obj.Value.SwellEnabled = isOn;
                });
            }
        }
        /// <summary>
        /// The current state is read from the shared Dynamics cell, whatever the mapping's layer. A
        /// palette mapping therefore compares against whatever that cell holds.
        /// </summary>
        protected override bool IsOn(MidiMapping mapping) => Cells.Db.Cells.Dynamics.Value.Value.SwellEnabled;
    }
}
