/*
 * Drives the intelligent-harmony (smart chord) setting from MIDI. Mode 0 toggles the feature on
 * and off, and on a momentary switch the higher modes pick an avoid type. The setting is located
 * through TargetUtils.GetSettingId and changed inside a DbUtils.UpdateDb callback. IsOn reports
 * the toggle state back.
 */
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;
using Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Interface;
using Galvetix.Welnotra.Utils.Enumerable;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Dashboard
{
    using MidiMapping = Galvetix.Welnotra.Domain.Repository.Values.MidiMapping.MidiMapping;

    public class IntelligentHarmonyTarget : BooleanTarget, ISetterTarget
    {
        /// <summary>
        /// Mode 0 is the "Toggle" entry that Modes puts first, and every other mode is an avoid
        /// type.
        /// </summary>
        private const int ToggleMode = 0;
        public override SettingName HandlesSetting => SettingName.IntelligentHarmony;

        public override IEnumerable<string> Modes(MidiMapping mapping)
        {
            // Skip(1) drops the first avoid type and "Toggle" takes its position 0, so mode m maps
            // to avoid type m.
            return mapping.ControlDirection == ControlDirection.MomentarySwitch ? 
                   AvoidTypeExtensions.Names.NamesByEnumValue().Skip(1).Prepend("Toggle")
                    : new List<string> { "Toggle" };
        }

        protected override void HandleMessage(MidiMapping mapping, bool isOn)
        {
            // A null id means the mapping resolves to no setting, so nothing is written.
            var settingId = TargetUtils.GetSettingId(mapping);

            if (settingId == null) return;

            DbUtils.UpdateDb(rep =>
            {
                var followValue = rep.Settings[settingId].SmartChord;

                if (mapping.SettingMode == ToggleMode)
                {
                    // Toggle mode flips the stored Enabled flag and ignores isOn, so each message
                    // inverts the current state.
                    followValue.SetEnabled(!followValue.Value.Enabled);

                    return;
                }

                // Mode 1 sets avoid type 1: "Toggle" stands where Modes skipped the first one.
                followValue.SetAvoidType((AvoidType)mapping.SettingMode);
            }, transaction: false);
        }

        protected override bool IsOn(MidiMapping mapping)
        {
            var settingId = TargetUtils.GetSettingId(mapping);

            if (settingId == null) return false;

            var setting = DbUtils.ActiveRepository.Settings[settingId];

            // Only the toggle mode reports on, and only while the feature is enabled. Avoid-type
            // modes always read as off.
            return mapping.SettingMode == ToggleMode && setting.SmartChord.Value.Enabled;
        }
    }
}
