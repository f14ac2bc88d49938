// Stands in for TextMeshPro's text information (TMPro: TMP_TextInfo, TMP_LinkInfo, TMP_TextUtilities): the
// links of a text, and which one lies under a screen point, using TMP_Text's plain layout.
using UnityEngine;

namespace TMPro
{
    public struct TMP_LinkInfo
    {
        private readonly string _id;

        internal TMP_LinkInfo(string id, string text, int firstCharacter)
        {
            _id = id;
            linkTextfirstCharacterIndex = firstCharacter;
            linkTextLength = text.Length;
        }

        public int linkTextfirstCharacterIndex;
        public int linkTextLength;

        public string GetLinkID() => _id;
    }

    public class TMP_TextInfo
    {
        internal TMP_TextInfo(TMP_LinkInfo[] links)
        {
            linkInfo = links;
        }

        public TMP_LinkInfo[] linkInfo;
    }

    public static class TMP_TextUtilities
    {
        /// <summary>The index of the link under the screen position, or -1.</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            if (text == null || text.rectTransform == null) return -1;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(text.rectTransform, position, camera, out var local);
            var index = text.CharacterAt(local);
            if (index < 0) return -1;
            var links = text.textInfo.linkInfo;
            for (var i = 0; i < links.Length; i++)
                if (index >= links[i].linkTextfirstCharacterIndex &&
                    index < links[i].linkTextfirstCharacterIndex + links[i].linkTextLength)
                    return i;
            return -1;
        }
    }
}
