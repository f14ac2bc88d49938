/*
 * Holds the text field that ArticleParser adds text and link markup to for a single block of body
 * text.
 */
using TMPro;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components.Universe.ArticleUI
{
    public class ArticleText : MonoBehaviour
    {
        [SerializeField] public TMP_Text textbox;
    }
}
