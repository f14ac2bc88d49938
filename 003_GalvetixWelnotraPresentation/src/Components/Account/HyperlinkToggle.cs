/*
 * Opens one of four fixed web pages chosen by index, as from a UI event. num must be between 0 and
 * 3, or the array access throws.
 */
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components.Account {
    public class HyperlinkToggle : MonoBehaviour {
        private readonly string[] _links = {
            "https://musicapp.example/knowledge-base/careers/",
            "https://musicapp.example/support/contact/",
            "https://musicapp.example/support/",
            "https://musicapp.example/patch-notes/"
        };

        public void OpenLink(int num) {
            Application.OpenURL(_links[num]);
        }
    }
}
