// Stands in for TextMeshPro's text (TMPro: TMP_Text, TextMeshProUGUI, TMP_FontAsset, TextOverflowModes):
// keeps its text, colour and font, and measures the text as a plain monospaced layout (each character
// half the font size wide, each line 1.2 font sizes high, rich-text tags left out) for layout and bounds.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Only Overflow exists here, while TextMeshPro has more modes, and the measuring below never
    /// reads overflowMode.
    /// </summary>
    public enum TextOverflowModes
    {
        Overflow
    }

    public class TMP_FontAsset : ScriptableObject
    {
    }

    public abstract class TMP_Text : MaskableGraphic, ILayoutElement
    {
        /// <summary>
        /// This strips every pair of angle brackets, so unknown tags vanish here too, while
        /// TextMeshPro shows a tag it does not recognise as plain text.
        /// </summary>
        private static readonly Regex Tags = new Regex("<[^>]*>");

        [TextArea(5, 10)] [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected TextOverflowModes m_overflowMode = TextOverflowModes.Overflow;

        public virtual string text
        {
            get => m_text;
            set => m_text = value ?? string.Empty;
        }

        public TMP_FontAsset font
        {
            get => m_fontAsset;
            set => m_fontAsset = value;
        }

        public float fontSize
        {
            get => m_fontSize;
            set => m_fontSize = value;
        }

        public TextOverflowModes overflowMode
        {
            get => m_overflowMode;
            set => m_overflowMode = value;
        }

        private float CharWidth => m_fontSize * 0.5f;
        private float LineHeight => m_fontSize * 1.2f;

        /// <summary>The text's lines, each with where it starts in the shown text, wrapped at width.</summary>
        private List<(int start, string line)> Lines(string shown, float width)
        {
            var lines = new List<(int, string)>();
            var offset = 0;
            foreach (var paragraph in shown.Split('\n'))
            {
                if (float.IsInfinity(width) || width <= 0)
                {
                    lines.Add((offset, paragraph));
                    offset += paragraph.Length + 1;
                    continue;
                }

                var maxChars = Math.Max(1, (int) (width / CharWidth));
                var lineStart = offset;
                var line = string.Empty;
                foreach (var word in paragraph.Split(' '))
                {
                    var candidate = line.Length == 0 ? word : line + " " + word;
                    // A word longer than the line is kept whole on a line of its own, while
                    // TextMeshPro breaks such a word between characters.
                    if (candidate.Length <= maxChars || line.Length == 0)
                    {
                        line = candidate;
                        continue;
                    }

                    lines.Add((lineStart, line));
                    lineStart += line.Length + 1;
                    line = word;
                }

                lines.Add((lineStart, line));
                offset += paragraph.Length + 1;
            }

            return lines;
        }

        private Vector2 Measure(string value, float width)
        {
            var lines = Lines(Tags.Replace(value ?? string.Empty, string.Empty), width);
            var longest = 0;
            foreach (var (_, line) in lines) longest = Math.Max(longest, line.Length);
            return new Vector2(longest * CharWidth, string.IsNullOrEmpty(value) ? 0 : lines.Count * LineHeight);
        }

        public Vector2 GetPreferredValues() => Measure(m_text, float.PositiveInfinity);

        /// <summary>
        /// Height is ignored here, and only the width limits the layout.
        /// </summary>
        public Vector2 GetPreferredValues(float width, float height) => Measure(m_text, width);

        /// <summary>The bounds of the text as laid out in its rectangle, centred on it.</summary>
        public Bounds textBounds
        {
            get
            {
                var width = rectTransform == null ? float.PositiveInfinity : rectTransform.rect.width;
                var size = Measure(m_text, width);
                var center = rectTransform == null ? Vector2.zero : rectTransform.rect.center;
                return new Bounds(new Vector3(center.x, center.y, 0), new Vector3(size.x, size.y, 0));
            }
        }

        /// <summary>The links in the text (&lt;link=id&gt;...&lt;/link&gt;), found anew from the text.</summary>
        public TMP_TextInfo textInfo
        {
            // A new object is built on each read, so changes made to it are not kept, unlike
            // TextMeshPro, which returns one object that it fills when the mesh is generated.
            get
            {
                var links = new List<TMP_LinkInfo>();
                var shownLength = 0;
                var open = new Stack<(string id, int start)>();
                var last = 0;
                foreach (Match tag in Tags.Matches(m_text))
                {
                    shownLength += tag.Index - last;
                    last = tag.Index + tag.Length;
                    var body = tag.Value.Substring(1, tag.Value.Length - 2);
                    if (body.StartsWith("link=", StringComparison.OrdinalIgnoreCase) || body.StartsWith("link ", StringComparison.OrdinalIgnoreCase))
                        open.Push((body.Substring(5).Trim().Trim('"', '\''), shownLength));
                    else if (body.Equals("/link", StringComparison.OrdinalIgnoreCase) && open.Count > 0)
                    {
                        var (id, start) = open.Pop();
                        var shown = Tags.Replace(m_text, string.Empty);
                        links.Add(new TMP_LinkInfo(id, shown.Substring(start, shownLength - start), start));
                    }
                }

                return new TMP_TextInfo(links.ToArray());
            }
        }

        /// <summary>The index in the shown text of the character at a local point, or -1.</summary>
        internal int CharacterAt(Vector2 local)
        {
            if (rectTransform == null) return -1;
            var r = rectTransform.rect;
            var lines = Lines(Tags.Replace(m_text, string.Empty), r.width);
            var lineIndex = (int) Math.Floor((r.yMax - local.y) / LineHeight);
            if (lineIndex < 0 || lineIndex >= lines.Count) return -1;
            var column = (int) Math.Floor((local.x - r.xMin) / CharWidth);
            var (start, line) = lines[lineIndex];
            return column < 0 || column >= line.Length ? -1 : start + column;
        }

        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }

        public virtual float minWidth => 0;
        public virtual float preferredWidth => GetPreferredValues().x;
        public virtual float flexibleWidth => -1;
        public virtual float minHeight => 0;

        public virtual float preferredHeight =>
            GetPreferredValues(rectTransform == null ? float.PositiveInfinity : rectTransform.rect.width, 0).y;

        public virtual float flexibleHeight => -1;
        public virtual int layoutPriority => 0;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
