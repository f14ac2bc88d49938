/*
 * Holds a form of input fields for a shared item's title, description, vibes, tags and public
 * flag, with a server reference set in the inspector. Start registers OnSubmitClicked on the
 * submit button, but that method's body is empty, so a click does nothing.
 */
using Galvetix.Welnotra.Presentation.Server;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace Galvetix.Welnotra.Presentation.Components.Universe
{
    public class UploadSharedItem : MonoBehaviour
    {
        [SerializeField]
        private CymasphereServer server;

        [SerializeField]
        private TMP_InputField title;
        
        [SerializeField]
        private TMP_InputField description;
        
        [SerializeField]
        private TMP_InputField vibes;
        
        [SerializeField]
        private TMP_InputField tags;
        
        [SerializeField]
        private TMP_InputField isPublic;
        
        
        [SerializeField]
        private Button submit;

        private void Start()
        {
            submit.onClick.AddListener(OnSubmitClicked);
        }

        private void OnSubmitClicked()
        {
            
        }
    }
}
