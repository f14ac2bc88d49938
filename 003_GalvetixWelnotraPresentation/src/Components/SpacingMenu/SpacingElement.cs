/*
 * Sets up one spacing row: its header label and the shared slot index for its up button, value
 * text and down button.
 */
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components.SpacingMenu
{
    public class SpacingElement : MonoBehaviour
    {
        [SerializeField] private TMPro.TMP_Text header;
        [SerializeField] private SpacingButton up;
        [SerializeField] private SpacingText value;
        [SerializeField] private SpacingButton down;
        [SerializeField] private int index;
        
        // INITIALIZATION

        private void Awake()
        {
            // The header is one-based, so index 0 shows "V1".
            header.text = $"V{index+1}";
            header.color = Color.white;
            up.index = index;
            value.index = index;
            down.index = index;
        }
    }
}
