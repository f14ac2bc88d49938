/*
 * Note spellings in which s marks a sharp, b a flat, and ss or bb a double, including forms such
 * as Es, Fb, Bs and Cb. Member order is not pitch order.
 */
namespace Galvetix.Welnotra.Domain.DataStructs
{
    public enum Letter
    {
        C,

        Cs,
        
        Db,

        D,

        Ds,
        
        Eb,

        E,

        Es,
        
        Fb,

        F,

        Fs,
        
        Gb,

        G,

        Gs,
        
        Ab,

        A,

        As,
        
        Bb,

        B,
        
        Bs,

        Cb,
        
        Css,

        Dss,
        
        Ess,

        Fss,
        
        Gss,

        Ass,
        
        Bss,

        Cbb,
        
        Dbb,

        Ebb,
        
        Fbb,

        Gbb,
        
        Abb,

        Bbb,
    }
}
