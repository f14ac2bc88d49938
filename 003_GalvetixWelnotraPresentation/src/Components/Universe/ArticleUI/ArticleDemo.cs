/*
 * Re-runs the article parser in the editor and in play mode whenever the text in the article field
 * changes, so edits show up straight away.
 */
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components.Universe.ArticleUI
{
    [ExecuteInEditMode]
    public class ArticleDemo : MonoBehaviour
    {
        [SerializeField] private ArticleParser parser;
        [SerializeField, TextArea(6,30)] private string article;

        private string _prevArticle;
        
        private void Update()
        {
            // Comparing with the last parsed text means parsing happens only once per change, not
            // once per frame.
            if (!parser || _prevArticle == article) return;
            
            _prevArticle = article;
            // Stopping the previous run first keeps two parses from adding children to the same
            // list at once.
            StopAllCoroutines();
            StartCoroutine(parser.CreateArticles(article));
        }
    }
}
