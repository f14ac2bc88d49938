/*
 * Shows a spacing button-group item's highlight state by raising the alpha of its background and
 * label when highlighted and dimming them otherwise.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Presentation.Components.ButtonGroup;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.SpacingMenu
{
    public class SpacingButtonGroupItem : ButtonGroupItem
    {
        [SerializeField] private Image background;
        [SerializeField] private TMPro.TMP_Text text;

        public override void Highlight(bool highlighted)
        {
            base.Highlight(highlighted);
            
            // Background alpha is 0.3 when highlighted and 0.1 otherwise; the label goes from full
            // alpha to half.
            background.color = background.color.SetA(highlighted ? 0.3f : 0.1f);
            text.color = text.color.SetA(highlighted ? 1 : 0.5f);
        }
    }
}
