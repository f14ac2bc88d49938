/*
 * Maps 17 Solfege syllables to display text through the Names table. Name indexes that table, so a
 * Solfege value without an entry throws KeyNotFoundException.
 */
using System.Collections.Generic;

namespace Galvetix.Welnotra.Domain.DataStructs
{
    public static class SolfegeExtensions {
        /// <summary>
        /// Entries run chromatically from Do to Ti, with raised and lowered syllables between the
        /// diatonic ones.
        /// </summary>
        public static readonly IReadOnlyDictionary<Solfege,string> Names = new Dictionary<Solfege, string>(){
            {Solfege.Do, "Do"},
            {Solfege.Di, "Di"},
            {Solfege.Ra, "Ra"},
            {Solfege.Re, "Re"},
            {Solfege.Ri, "Ri"},
            {Solfege.Me, "Me"},
            {Solfege.Mi, "Mi"},
            {Solfege.Fa, "Fa"},
            {Solfege.Fi, "Fi"},
            {Solfege.Se, "Se"},
            {Solfege.So, "So"},
            {Solfege.Si, "Si"},
            {Solfege.Le, "Le"},
            {Solfege.La, "La"},
            {Solfege.Li, "Li"},
            {Solfege.Te, "Te"},
            {Solfege.Ti, "Ti"}
        };
        public static string Name(this Solfege solfege) => SolfegeExtensions.Names[solfege];
    }
}
