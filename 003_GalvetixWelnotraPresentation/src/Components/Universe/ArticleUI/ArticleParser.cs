/*
 * Turns a plain-text markup string into article UI. A nested tokenizer splits the text into title,
 * subtitle, date, image, video, link and text tokens. CreateArticles then walks that token list,
 * building one article per frame. Each article begins at a TITLE line, may have a SUBTITLE line,
 * and needs a DATE line. Its body runs until the next title: text and links are gathered into a
 * shared text box, and each image or video closes that box and adds its own prefab.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components.Universe.ArticleUI
{
    public class ArticleParser : MonoBehaviour
    {
        [SerializeField] private GameObject articlePrefab;
        [SerializeField] private GameObject textPrefab;
        [SerializeField] private GameObject imagePrefab;
        [SerializeField] private GameObject videoPrefab;
        [SerializeField] private Transform articleList;
        [SerializeField] private Camera uiCamera;
        
        /// <summary>
        /// Existing articles are cleared first, so every call rebuilds the whole list from the
        /// given string.
        /// </summary>
        public IEnumerator CreateArticles(string articles)
        {
            articleList.DestroyAllChildren();
            
            var tokens = ArticleTokenizer.Tokenize(articles);
            int index = 0;
            int prevIndex = -1;
            // CreateArticle returns the index it was given when a title has no date, so the
            // prevIndex check ends the loop there. For example, tokens [Title, Text] stop at index
            // 0 and build nothing.
            while (prevIndex != index && index < tokens.Count)
            {
                // Yielding before each article spreads the work over several frames.
                yield return null; // Allow a frame to be drawn
                prevIndex = index;
                index = CreateArticle(tokens, index);
            }
        }
    
        /// <summary>
        /// Returns the index of the next token to handle. That is index + 1 for a stray non-title
        /// token, the same index for an incomplete header, or the position of the next Title (or
        /// the list length) after a full article.
        /// </summary>
        private int CreateArticle(IReadOnlyList<Token> tokens, int index)
        {
            int i = index;
            if (tokens[i].Type != ArticleToken.Title)
            {
                return index + 1; // Skip Token
            }
            string title = tokens[i++].Value;
            string subtitle = string.Empty;
            if (i < tokens.Count && tokens[i].Type == ArticleToken.Subtitle)
            {
                subtitle = tokens[i++].Value;
            }
            // The date is required: "TITLE: A\nSUBTITLE: B\n" with nothing after gives [Title,
            // Subtitle], and the method returns the title's index without creating anything.
            if (i >= tokens.Count || tokens[i].Type != ArticleToken.Date)
            {
                return index; // Not complete yet
            }
            string date = tokens[i++].Value;

            var article = Instantiate(articlePrefab, articleList).GetComponent<Article>();
            article.title.text = title;
            article.subtitle.text = subtitle;
            article.date.text = date;
            
            // An empty subtitle hides its field, so the layout leaves no blank line.
            if (subtitle == string.Empty)
            {
                article.subtitle.gameObject.SetActive(false);
            }

            // txt is the text box that is open right now. Consecutive text and link tokens are
            // added to it, and an image or video token sets it back to null so the next text
            // starts a new box.
            ArticleText txt = null;
            for (; i < tokens.Count && tokens[i].Type != ArticleToken.Title; ++i)
            {
                var token = tokens[i];
                switch (token.Type)
                {
                    // Add a new text box when none open
                    case ArticleToken.Text:
                    case ArticleToken.RawLink:
                    case ArticleToken.NamedLink:
                        if (txt == null)
                        {
                            txt = Instantiate(textPrefab, article.content).GetComponent<ArticleText>();
                        }

                        // Each text box gets the UI camera so its LinkOpener can work out which
                        // link was clicked.
                        txt.GetComponent<LinkOpener>().canvasCamera = uiCamera;
                        break;
                    default:
                        break;
                }
                
                // Add article to whichever part we have going
                switch (token.Type)
                {
                    case ArticleToken.Text:
                        // The first switch has already created txt for these three token types,
                        // which is why the null-forgiving operator is used here.
                        txt!.textbox.text += token.Value;
                        break;
                    case ArticleToken.RawLink: 
                        // A bare URL is shown as its own link text.
                        txt!.textbox.text += $"<link=\"{token.Value}\"><color=\"lightblue\"><u>{token.Value}</u></color></link>";
                        break;
                    case ArticleToken.NamedLink:
                        var namedToken = token as NamedToken;
                        if (namedToken == null) break;
                        txt!.textbox.text += $"<link=\"{namedToken.Value}\"><color=\"lightblue\"><u>{namedToken.Title}</u></color></link>";
                        break;
                    default:
                        // Subtitle and Date tokens inside a body are plain Tokens, so they are
                        // skipped here, and `continue` still advances i through the for loop.
                        var iToken = token as NamedToken;
                        if (iToken == null)
                        {
                            continue;
                        }

                        // Close text box when we've reached the end of a section
                        txt = null;

                        if (token.Type == ArticleToken.Video)
                        {
                            ArticleVideo.Create(article.content, videoPrefab, iToken.Title, iToken.Value);
                        } else if (token.Type == ArticleToken.Image)
                        {
                            ArticleImage.Create(article.content, imagePrefab, iToken.Title, iToken.Value);
                        }
                        
                        break;
                }
            }

            return i;
        }

        /// <summary>
        /// Kinds of token the tokenizer produces. Text covers everything between recognised
        /// elements.
        /// </summary>
        private enum ArticleToken
        {
            Text,
            Title,
            Subtitle,
            Date,
            Image,
            Video,
            NamedLink,
            RawLink
        }

        private class Token
        {
            /// <summary>
            /// Number of input characters the token consumed. Tokenize advances its cursor by this
            /// amount.
            /// </summary>
            public readonly int Length;
            public readonly int Position;
            public readonly ArticleToken Type;
            public readonly string Value;

            public Token(ArticleToken type, int position, int length, string value)
            {
                Type = type;
                Position = position;
                Length = length;
                Value = value;
            }
        }

        /// <summary>
        /// Token that also carries the bracketed display title of image, video and named-link
        /// elements. Value holds the quoted URL.
        /// </summary>
        private class NamedToken : Token
        {
            public readonly string Title;

            public NamedToken(ArticleToken type, int position, int length, string title, string value) : base(type, position, length, value)
            {
                Title = title;
            }
        }

        /// <summary>
        /// Every pattern is anchored with ^ and matched against the rest of the input from the
        /// cursor, without Multiline. So "TITLE:" is also recognised in the middle of a line once
        /// the cursor reaches it.
        /// </summary>
        private class ArticleTokenizer
        {
            /// <summary>
            /// Header lines need a line break after the value, so a TITLE, SUBTITLE or DATE on the
            /// last line with no newline stays plain text.
            /// </summary>
            private static readonly Regex _titleRegex = new Regex(@"^TITLE:\s*(.+?)(?:\r?\n)", RegexOptions.Compiled);
            private static readonly Regex _subtitleRegex = new Regex(@"^SUBTITLE:\s*(.+?)(?:\r?\n)", RegexOptions.Compiled);
            private static readonly Regex _dateRegex = new Regex(@"^DATE:\s*(.+?)(?:\r?\n)", RegexOptions.Compiled);
            private static readonly Regex _rawLinkRegex = new Regex(@"^(https?://\S*)", RegexOptions.Compiled);

            /// <summary>
            /// The image and video patterns also consume whitespace that follows, so the newline
            /// after such an element does not turn into a text token.
            /// </summary>
            private static readonly Regex _imageRegex =
                new Regex(@"^\[([^\]\n]+)\]{\s*image\s*=\s*""(.+?)""\s*}\s*", RegexOptions.Compiled);
            private static readonly Regex _namedLinkRegex =
                new Regex(@"^\[(.+?)\]{\s*link\s*=\s*""(.+?)""\s*}", RegexOptions.Compiled);
                
            private static readonly Regex _videoRegex =
                new Regex(@"^\[([^\]\n]+)\]{\s*video\s*=\s*""(.+?)""\s*}\s*", RegexOptions.Compiled);

            /// <summary>
            /// An empty string gives an empty list. Adjacent tokens cover the input exactly,
            /// because each Text token takes every character up to the next position where some
            /// element matches.
            /// </summary>
            public static IReadOnlyList<Token> Tokenize(string input)
            {
                var res = new List<Token>();

                int index = 0;
                while (index < input.Length)
                {
                    var matched = MatchRegex(input.Substring(index), index);
                    if (matched != null)
                    {
                        res.Add(matched);
                        index += matched.Length;
                    }
                    else
                    {
                        // Store the position to create the text string
                        var textStart = index;
                        
                        // Continually advance the cursor until we finally find an element,
                        // or we reach the end of the string
                        var cursorHasReachedATokenMatch = true;
                        // Moves forward one character at a time until MatchRegex succeeds at the
                        // cursor or the input ends. The matched element is not added here; the
                        // outer loop matches it again on its next pass.
                        while (cursorHasReachedATokenMatch && index < input.Length)
                        {
                            matched = MatchRegex(input.Substring(index), index);
                            cursorHasReachedATokenMatch = matched == null;
                            if (cursorHasReachedATokenMatch)
                            {
                                index++;
                            }
                        }
                        
                        // Add the text string to the resulting output
                        var length = index - textStart;
                        res.Add(new Token(ArticleToken.Text, textStart, length, input.Substring(textStart, length)));
                    }
                }

                return res;
            }

            /// <summary>
            /// Dispatching on the first character runs only the patterns that could match there.
            /// Any other character returns null at once. The caller never passes an empty string,
            /// so input[0] is always valid.
            /// </summary>
            private static Token MatchRegex(string input, int index)
            {
                switch (input[0])
                {
                    case 'T':
                        var titleMatch = _titleRegex.Match(input);
                        if (titleMatch.Success)
                        {
                            return new Token(ArticleToken.Title, index, titleMatch.Length, titleMatch.Groups[1].Value);
                        }
                        break;
                    
                    case 'S':
                        var subtitleMatch = _subtitleRegex.Match(input);
                        if (subtitleMatch.Success)
                        {
                            return new Token(ArticleToken.Subtitle, index, subtitleMatch.Length, subtitleMatch.Groups[1].Value);
                        }
                        break;
                    
                    case 'D':
                        var dateMatch = _dateRegex.Match(input);
                        if (dateMatch.Success)
                        {
                            return new Token(ArticleToken.Date, index, dateMatch.Length, dateMatch.Groups[1].Value);
                        }
                        break;
                    
                    case '[':
                        // Video is tried before image, and image before named link. So
                        // "[Clip]{video=\"u\"}" becomes a Video token even though the looser link
                        // pattern is also tried for '['.
                        var match = _videoRegex.Match(input);
                        if (match.Success)
                        {
                            return new NamedToken(ArticleToken.Video, index, match.Length, match.Groups[1].Value, match.Groups[2].Value);
                        }
                        
                        match = _imageRegex.Match(input);
                        if (match.Success)
                        {
                            return new NamedToken(ArticleToken.Image, index, match.Length, match.Groups[1].Value, match.Groups[2].Value);
                        }
                        
                        match = _namedLinkRegex.Match(input);
                        if (match.Success)
                        {
                            return new NamedToken(ArticleToken.NamedLink, index, match.Length, match.Groups[1].Value, match.Groups[2].Value);
                        }
                        break;
                    
                    case 'h':
                        var linkMatch = _rawLinkRegex.Match(input);
                        if (linkMatch.Success)
                        {
                            return new Token(ArticleToken.RawLink, index, linkMatch.Length, linkMatch.Groups[1].Value);
                        }
                        break;
                    
                    default:
                        return null;
                }

                return null;
            }
        }
    }
}
