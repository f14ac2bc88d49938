/*
 * Roman-numeral scale degrees with sharpened (s) and flattened (b) variants, plus Maj.
 */
namespace Galvetix.Welnotra.Domain.DataStructs
{
    public enum Degree
    {
        I,
        sI,
        bII,
        II,
        sII,
        bIII,
        III,
        IV,
        sIV,
        bV,
        V,
        sV,
        bVI,
        VI,
        sVI,
        bVII,
        VII,
        Maj
    }
}
