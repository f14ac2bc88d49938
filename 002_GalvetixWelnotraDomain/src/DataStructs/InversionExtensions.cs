/*
 * Inversion display text comes from the Data.InversionNames lookup table.
 */
namespace Galvetix.Welnotra.Domain.DataStructs {
    public static class InversionExtensions {
        public static string Name(this Inversion inversion) => Data.InversionNames[inversion];
    }
}
