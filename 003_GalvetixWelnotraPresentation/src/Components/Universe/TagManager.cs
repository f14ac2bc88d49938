/*
 * Holds inspector references to a tag input field and a submit button. The fetch, click and submit
 * methods all have empty bodies, and nothing here subscribes them to the button.
 */
using TMPro;
using UnityEngine.UI;
using UnityEngine;
using Galvetix.Welnotra.Utils;
using Galvetix.Welnotra.Presentation.Server;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.ServerDTOs;

namespace Galvetix.Welnotra.Presentation.Components.Universe
{
    public class TagManager : MonoBehaviour
    {
        // Inspector

        public TMP_InputField tagInput;
        public UnityEngine.UI.Button tagSubmit;

        // Private

        private void FetchTags()
        {
        }

        private void OnTagSubmitClicked()
        {

        }

        // user submitted tag
        private void SubmitTag()
        {
        }
    }
}
