/*
 * Display names for five VoiceLeadMode values, with spaces between words. Name indexes the Names
 * table, so an unlisted mode throws KeyNotFoundException.
 */
using System.Collections.Generic;

namespace Galvetix.Welnotra.Domain.DataStructs
{
    public static class VoiceLeadModeExtensions
    {
        public static string Name(this VoiceLeadMode degree) => Names[degree];
        public static readonly IReadOnlyDictionary<VoiceLeadMode, string> Names = new Dictionary<VoiceLeadMode, string>
        {
            {VoiceLeadMode.BestChoice, "Best Choice"},
            {VoiceLeadMode.SimilarUp, "Similar Up"},
            {VoiceLeadMode.SimilarDown, "Similar Down"},
            {VoiceLeadMode.ObliqueUp, "Oblique Up"},
            {VoiceLeadMode.ObliqueDown, "Oblique Down"}
        };
    }
}
