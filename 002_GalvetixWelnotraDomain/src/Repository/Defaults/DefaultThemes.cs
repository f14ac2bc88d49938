using Galvetix.Welnotra.Domain.Repository.EntryCollection;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;

namespace Galvetix.Welnotra.Domain.Repository.Defaults
{
    /// <summary>
    /// The themes every new repository starts with. Their ids are fixed, so settings that name
    /// them still find them in another repository.
    /// </summary>
    public static class DefaultThemes
    {
        public static readonly ThemeId SpectrumId = (ThemeId)"a51db363-cf2a-4358-a138-902b8a4e6477";

        /// <summary>
        /// New theme objects each call; colours are "rrggbbaa", one for each of the 12 pitches
        /// from C.
        /// </summary>
        public static Collection<ThemeId, Theme> Generate() => new Collection<ThemeId, Theme>(new[]
        {
            new Theme(SpectrumId, null, "Spectrum", "A colour wheel around the twelve pitches", new[]
            {
                "f23d3dff", "f2973dff", "f2f23dff", "97f23dff", "3df23dff", "3df297ff",
                "3df2f2ff", "3d97f2ff", "3d3df2ff", "973df2ff", "f23df2ff", "f23d97ff"
            }, true),
            new Theme((ThemeId)"cf50f61a-bde9-4605-b6c0-b80b74d258d3", null, "Ocean", "Blues from light to deep", new[]
            {
                "cee1f2ff", "b9d3ebff", "a6c6e3ff", "93b9dbff", "81acd4ff", "70a0ccff",
                "6094c4ff", "5189bdff", "437eb5ff", "3674adff", "296aa6ff", "1e619eff"
            }, true)
        });
    }
}
