/*
 * Switches a background, an icon and a label between highlighted and dimmed colors, and keeps the
 * stored highlighted flag matching what is shown.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components
{
    public class HighlightableIcon : MonoBehaviour
    {
        [SerializeField]
        private Image background;

        [SerializeField]
        private Image icon;

        [SerializeField]
        private TMP_Text text;

        [SerializeField]
        public bool highlighted;

        /// <summary>
        /// Reapplies the colors when the flag is edited in the inspector, so the editor preview
        /// matches.
        /// </summary>
        private void OnValidate()
        {
            Highlight(highlighted);
        }

        public void Highlight(bool highlight)
        {
            highlighted = highlight;

            // Each part is optional and null references are skipped. The label is black in both
            // states.
            if (background != null)
            {
                background.color = highlight ? Color.white : Color.gray;
            }

            var iconColor = highlight ? Color.black : new Color(0.7f, 0.7f, 0.7f);
            if (icon != null)
            {
                icon.color = iconColor;
            }

            if (text != null)
            {
                text.color = Color.black;
            }
        }
    }
}
