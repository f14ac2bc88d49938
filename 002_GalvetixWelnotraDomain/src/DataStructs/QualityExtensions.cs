/*
 * QualityType names are looked up in Data.KnownQualityNames.
 */
namespace Galvetix.Welnotra.Domain.DataStructs
{
    public static class QualityExtensions {
        public static string Name(this QualityType qualityType) => Data.KnownQualityNames[qualityType];
    }
}
