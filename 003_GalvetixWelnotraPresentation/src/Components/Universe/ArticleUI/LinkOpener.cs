using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Galvetix.Welnotra.Presentation.Components.Universe.ArticleUI
{
    /// <summary>
    /// Opens the address of a link in this object's text when the link is clicked.
    /// </summary>
    [RequireComponent(typeof(TMP_Text))]
    public class LinkOpener : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// The camera of the canvas the text is drawn on, used to find the clicked link.
        /// </summary>
        public Camera canvasCamera;

        public void OnPointerClick(PointerEventData eventData)
        {
            var text = GetComponent<TMP_Text>();
            var linkIndex = TMP_TextUtilities.FindIntersectingLink(text, eventData.position, canvasCamera);
            if (linkIndex < 0) return;

            Application.OpenURL(text.textInfo.linkInfo[linkIndex].GetLinkID());
        }
    }
}
