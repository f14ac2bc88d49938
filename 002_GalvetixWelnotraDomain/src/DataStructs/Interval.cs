/*
 * Intervals from the root up to two octaves (P15), grouped by degree with d, m, M, P and A
 * qualities. Values are declaration positions, not semitone counts: M2 is 2 but m3 is 4.
 */
namespace Galvetix.Welnotra.Domain.DataStructs
{
    public enum Interval
    {
        root,
        m2,
        M2,
        A2,
        
        m3,
        M3,
        A3,
        
        d4,
        P4,
        A4,
        
        d5,
        P5,
        A5,
        
        m6,
        M6,
        A6,
        
        d7,
        m7,
        M7,
        
        P8,
        
        m9,
        M9,
        A9,
        
        m10,
        M10,
        
        d11,
        P11,
        A11,
        
        d12,
        P12,
        A12,
        
        m13,
        M13,
        A13,
        
        d14,
        m14,
        M14,
        
        P15
    }
}
