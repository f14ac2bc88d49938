using System.Collections.Generic;
using Galvetix.Welnotra.Domain.Repository.Values;

namespace Galvetix.Welnotra.Domain.Repository.Defaults
{
    /// <summary>
    /// The spacing templates a new account starts with: close, every other voice an octave up,
    /// and the bass an octave down.
    /// </summary>
    public static class DefaultSpacings
    {
        public static IEnumerable<Spacing> Generate()
        {
            yield return Spacing.Default();
            yield return new Spacing(0, new[] { 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1 });
            yield return new Spacing(-1, new int[12]);
        }
    }
}
