/*
 * Chord label prefix styles, named by ChordPrefixExtensions.Name.
 */
namespace Galvetix.Welnotra.Domain.DataStructs
{
    public enum ChordPrefix
    {
        None,
        Letter,
        Numeral,
        Solfege
    }
}
