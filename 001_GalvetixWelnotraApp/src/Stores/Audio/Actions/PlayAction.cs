/*
 * Immutable action value bundling a voice-lead setting and mode, a Cymatic, a key Letter and two
 * flags; ResetVoiceLead is false unless the caller passes it.
 */
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Store;

namespace Galvetix.Welnotra.App.Stores.Audio.Actions
{
    public readonly struct PlayAction : IAction
    {
        public VoiceLeadSetting VoiceLead { get; }
        public VoiceLeadMode VoiceLeadMode { get; }
        public Cymatic Cymatic { get; }
        public Letter Key { get; }
        public bool Sustain { get; }
        public bool ResetVoiceLead { get; }

        /// <summary>
        /// All values are set here once; the readonly struct offers no way to change them
        /// afterwards.
        /// </summary>
        public PlayAction(VoiceLeadSetting voiceLead, VoiceLeadMode mode, Cymatic cymatic, Letter key, bool sustain, bool resetVoiceLead = false)
        {
            VoiceLead = voiceLead;
            VoiceLeadMode = mode;
            Cymatic = cymatic;
            Key = key;
            Sustain = sustain;
            ResetVoiceLead = resetVoiceLead;
        }
    }
}
