/*
 * Moves the key of the account or the active palette to a scale degree chosen by MIDI. The mode
 * index is cast to a Degree. The new key is derived from the key currently stored via
 * VoicingConverter.GetVoicingPrefix and then normalized with Data.ToCommonEquivalent. Because the
 * input is the current key, each trigger works relative to the key already in place.
 */
using System.Collections.Generic;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.VoicingGenerator;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;
using Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Interface;
using Galvetix.Welnotra.Utils.Enumerable;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Dashboard
{
    using MidiMapping = Galvetix.Welnotra.Domain.Repository.Values.MidiMapping.MidiMapping;

    public class ScaleDegreeTarget : SetterTarget
    {
        public override SettingName HandlesSetting => SettingName.ScaleDegree;

        public override IEnumerable<Layer> HandlesLayers() => new[] { Layer.Account, Layer.Palette };

        public override IEnumerable<string> Modes(MidiMapping mapping)
        {
            // The order of these names must match the Degree enum, because Trigger casts the
            // chosen mode index to it.
            return DegreeExtensions.Names.NamesByEnumValue();
        }

        public override void Trigger(MidiMapping mapping, int _)
        {
            var degree = (Degree)mapping.SettingMode;

            if (mapping.Layer == Layer.Account)
            {
                DbUtils.UpdateDb(rep =>
                {
                    var keyValue = rep.Account.APSetting.Key;

                    // The new key is computed from the current key and the degree, then mapped to
                    // its common equivalent spelling before storing.
                    keyValue.Value = Data.ToCommonEquivalent(VoicingConverter.GetVoicingPrefix(keyValue.Value, degree));
                }, transaction: false);
            }
            else if (mapping.Layer == Layer.Palette)
            {
                DbUtils.UpdateDb(rep =>
                {
                    var followValue = rep.ActivePalette.APSetting.Key;

                    followValue.Follow = false;
                    // The palette path also clears Follow, so the active palette keeps its own key
                    // instead of the inherited one.
                    followValue.Value = Data.ToCommonEquivalent(VoicingConverter.GetVoicingPrefix(followValue.Value, degree));
                }, transaction: false);
            }
        }
    }
}
