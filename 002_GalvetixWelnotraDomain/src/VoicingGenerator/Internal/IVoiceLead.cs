/*
 * Leads from one voicing toward a target voicing under a fixed voice count, lead setting and
 * VoiceLeadMode, returning a VoicingGeneratorResult.
 */
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;

namespace Galvetix.Welnotra.Domain.VoicingGenerator.Internal
{
    public interface IVoiceLead
    {
        VoicingGeneratorResult
            Lead(Voicing voicingFrom, Voicing voicingTo, VoiceCount fixedVoices, VoiceLeadSetting voiceLead, VoiceLeadMode mode);
    }
}
