/*
 * Enumerates the AvoidType options: None, Scale or Chord.
 */
namespace Galvetix.Welnotra.Domain.DataStructs
{
    public enum AvoidType
    {
        None,
        Scale,
        Chord
    }
}
