/*
 * Letter text comes from Data.LetterNames for Name and from Data.LetterDisplayNames for
 * DisplayName.
 */
namespace Galvetix.Welnotra.Domain.DataStructs
{
    public static class LetterExtensions {

        public static string Name(this Letter letter) => Data.LetterNames[letter];
        public static string DisplayName(this Letter letter) => Data.LetterDisplayNames[letter];
    }
}
