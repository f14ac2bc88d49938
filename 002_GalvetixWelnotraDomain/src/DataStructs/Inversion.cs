/*
 * Chord inversions from root position up to the sixth.
 */
namespace Galvetix.Welnotra.Domain.DataStructs
{
    public enum Inversion
    {
        Root,
        First,
        Second,
        Third,
        Fourth,
        Fifth,
        Sixth
    }
}
