/*
 * Makes a button open the bank template menu through the shared window manager on every click.
 * Awake asserts that the manager instance and the menu object exist before adding the listener.
 */
using Galvetix.Welnotra.Presentation.Window;
using Galvetix.Welnotra.Utils.Assertions;
using UnityEngine;
using UnityEngine.UI;
using Galvetix.Welnotra.Presentation.Animation;

namespace Galvetix.Welnotra.Presentation.Components.Bank
{
    public class AddBankButton : Animated
    {
        [SerializeField]
        public GameObject bankTemplateMenu;
        
        private void Awake()
        {
            CWindowManager.Instance.ShouldNotBeNull();
            bankTemplateMenu.ShouldNotBeNull();
            
            // GetComponent needs a Button on the same GameObject, and the listener is added once,
            // when Awake runs.
            var button = GetComponent<Button>();
            button.onClick.AddListener(OpenWindow);
        }

        private void OpenWindow()
        {
            CWindowManager.Instance.OpenWindow(bankTemplateMenu, 0, 0.98f);
        }
    }
}
