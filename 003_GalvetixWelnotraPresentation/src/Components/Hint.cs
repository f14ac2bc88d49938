/*
 * Shows a title and description popup for this element after a half-second delay. Pointer enter
 * starts the delayed show, and pointer exit or click hides it, each only when Platform.Desktop is
 * true. The other handlers act only when Platform.Mobile is true. The popup is found by type at
 * the moment of showing or hiding. _showing keeps repeated events from queueing extra delays.
 */
using System.Collections;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain;
using DataStructs = Galvetix.Welnotra.Domain.DataStructs;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Galvetix.Welnotra.Presentation.Components
{
    public class Hint : 
        MonoBehaviour, IPointerEnterHandler, IPointerExitHandler,
        IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerMoveHandler
    {
        [SerializeField]
        private string title;

        [SerializeField]
        [TextArea(3, 6)]
        private string description;

        /// <summary>
        /// Distance passed to the popup together with snapDir, to place the popup relative to this
        /// element's position.
        /// </summary>
        [SerializeField]
        private float offset = 60;

        [SerializeField]
        private DataStructs.SnapDir snapDir;

        private bool _showing;

        /// <summary>
        /// On mobile the whole component is destroyed at start, which leaves the element without a
        /// hint.
        /// </summary>
        private void Start()
        {
            if (Platform.Mobile)
            {
                Destroy(this);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            OnPointerExit(eventData);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (Platform.Mobile)
            {
                StartShow();
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (Platform.Desktop)
            {
                StartShow();   
            }
        }
        
        public void OnPointerExit(PointerEventData eventData)
        {
            if (Platform.Desktop)
            {
                HideHintPopup();
            }
        }

        public void OnPointerMove(PointerEventData eventData)
        {
            if (Platform.Mobile)
            {
                StartShow();
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (Platform.Mobile)
            {
                HideHintPopup();     
            }
        }

        private void HideHintPopup()
        {
            // Stopping the coroutines cancels a show that is still waiting, so passing quickly
            // over the element never opens the popup.
            StopAllCoroutines();
            var hintPopup = FindObjectOfType<HintPopup>();
            if (hintPopup != null)
            {
                hintPopup.Hide();
            }
            _showing = false;
        }

        private void StartShow()
        {
            // While a show is pending or visible, further calls do nothing until HideHintPopup
            // resets the flag.
            if (!_showing)
            {
                _showing = true;
                StartCoroutine(WaitAndShow());
            }
        }

        private IEnumerator WaitAndShow()
        {
            yield return new WaitForSeconds(0.5f);
            var hintPopup = FindObjectOfType<HintPopup>();
            if (hintPopup != null)
            {
                hintPopup.Show(title, description, transform.position, snapDir, offset);
            }
        }
    }
}
