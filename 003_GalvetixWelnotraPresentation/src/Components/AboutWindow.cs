/*
 * Writes the application version into its text field each time the window is enabled, so every
 * reopening shows the current value.
 */
using Galvetix.Welnotra.Presentation.Window;
using TMPro;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components
{
    public class AboutWindow : ShiftWindow
    {
        [SerializeField]
        private TMP_Text version;

        private void OnEnable()
        {
            version.text = Application.version;
        }
    }
}
