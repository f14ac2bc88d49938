/*
 * Chord shape categories assigned by ChordGenerator.FindChordType, with Custom for any
 * unrecognised shape. GenerateAll sorts by this enum, so declaration order is listing order:
 * Monads come first and Custom last, and inserting or moving a member reorders the generated
 * chords.
 */
namespace Galvetix.Welnotra.Domain.DataStructs
{
    public enum ChordType
    {
        Monads,
        Seconds,
        Thirds,
        Fourths,
        Fifths,
        Sixths,
        Sevenths,
        Octaves,
        DyadNinth,
        DyadTenth,
        DyadEleventh,
        DyadTwelfth,
        DyadThirteenth,
        Triad,
        Sus2Voicing,
        Sus4Voicing,
        FiveAdd9Voicing,
        Guidetones,
        RootSecondSeventh,
        RootSecondSixth,
        RootSecondFourth,
        RootSecondThird,
        TriadsAdd9,
        Seventh,
        RootFourthFifthSeventhNinth,
        RootFourthFifthSeventhThirteenth,
        Ninth,
        Eleventh,
        Thirteenth,
        SixNine,
        EleventhNinth,
        ThirteenEleventhNinth,
        ThirteenEleventh,
        ThirteenNinth,
        Sixth,
        SevenSus4V,
        SevenSus2,
        FullScale,
        Custom
    }
}
