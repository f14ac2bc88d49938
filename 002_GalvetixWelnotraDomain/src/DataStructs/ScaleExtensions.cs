/*
 * Scale names are looked up in Data.ScaleNames.
 */
namespace Galvetix.Welnotra.Domain.DataStructs
{
    public static class ScaleExtensions {
        public static string Name(this Scale scale) => Data.ScaleNames[scale];
    }
}
