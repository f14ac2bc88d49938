/*
 * Computes the avoid intervals for a chord over a scale; the interface is internal by default.
 */
using System.Collections.Generic;
using Galvetix.Welnotra.Domain.DataStructs;

namespace Galvetix.Welnotra.Domain.VoicingGenerator.Internal.AvoidAlgorithms
{
    interface IAvoidAlgorithm
    {
        IEnumerable<AvoidInterval> Calculate(Scale scale, Chord chord);
    }
}
