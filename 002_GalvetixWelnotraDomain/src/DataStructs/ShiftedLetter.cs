/*
 * Immutable pairing of a Letter with a count of octaves crossed, both fixed at construction.
 */
namespace Galvetix.Welnotra.Domain.DataStructs
{
    public class ShiftedLetter
    {
        public Letter Letter { get; }
        public int OctavesCrossed { get; }
        public ShiftedLetter(Letter letter, int octavesCrossed)
        {
            this.Letter = letter;
            this.OctavesCrossed = octavesCrossed;
        }
    }
}
