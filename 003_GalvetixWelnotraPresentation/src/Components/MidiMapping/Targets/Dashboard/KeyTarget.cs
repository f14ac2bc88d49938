using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values.MidiMapping;
using Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Interface;
using static Galvetix.Welnotra.Domain.DataStructs.LetterExtensions;

namespace Galvetix.Welnotra.Presentation.Components.MidiMapping.Targets.Dashboard
{
    using MidiMapping = Galvetix.Welnotra.Domain.Repository.Values.MidiMapping.MidiMapping;

    public class KeyTarget : SetterTarget
    {
        /// <summary>
        /// Built once per instance: the degree-I pitches sorted by MIDI value, so mode 0 is the
        /// lowest-sounding letter.
        /// </summary>
        private readonly List<string> _letters = Data.Pitches[Degree.I].OrderBy(l => Data.LetterMidiValue[l]).Select(l => l.Name()).ToList();

        public override SettingName HandlesSetting => SettingName.Key;

        public override IEnumerable<Layer> HandlesLayers() => new[] { Layer.Account, Layer.Palette };

        public override IEnumerable<string> Modes(MidiMapping mapping) => _letters;

        public override void Trigger(MidiMapping mapping, int _)
        {
            // Maps the mode's name back to its letter by searching LetterNames. First throws if no
            // entry carries that name.
            var letter = Data.LetterNames.First(kv => kv.Value == _letters[mapping.SettingMode]).Key;

            // Account keys are written directly, and palette keys also clear Follow. A mapping on
            // any other layer changes nothing.
            if (mapping.Layer == Layer.Account)
                DbUtils.UpdateDb(rep => rep.Account.APSetting.Key.Value = letter, transaction: false);
            else if (mapping.Layer == Layer.Palette)
                DbUtils.UpdateDb(rep =>
                {
                    var followValue = rep.ActivePalette.APSetting.Key;

                    followValue.Follow = false;
                    followValue.Value = letter;
                }, transaction: false);
        }
    }
}
