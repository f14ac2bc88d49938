/*
 * Shows or hides the Inspector-assigned cover object and its text object together, so the two are
 * always in the same state.
 */
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Server
{
    public class LogOutCover : MonoBehaviour
    {
        [SerializeField] private GameObject cover;
        [SerializeField] private GameObject text;

        public void Hide()
        {
            cover.SetActive(false);
            text.SetActive(false);
        }

        public void Show()
        {
            cover.SetActive(true);
            text.SetActive(true);
        }
    }
}
