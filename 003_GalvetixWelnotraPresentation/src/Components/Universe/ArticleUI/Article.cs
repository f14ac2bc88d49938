/*
 * Plain holder for the title, subtitle and date text fields and the content container that
 * ArticleParser fills in for each article it builds.
 */
using TMPro;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components.Universe.ArticleUI
{
    public class Article : MonoBehaviour
    {
        [SerializeField] public TMP_Text title;
        [SerializeField] public TMP_Text subtitle;
        [SerializeField] public TMP_Text date;
        [SerializeField] public Transform content;
    }
}
