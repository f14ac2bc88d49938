/*
 * Highlights one piano key image: Select paints it with color, and Deselect restores the color
 * captured at initialization.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.VoiceLead
{
    public class PianoKeySelect : MonoBehaviour
    {
        [SerializeField] private Image image;
        [SerializeField] private Color initialColor;
        public Color color;

        private void Awake()
        {
            Initialize();
        }

        private void OnValidate()
        {
            Initialize();
        }

        public void Deselect()
        {
            if (image == null)
                return;
            image.color = initialColor;
        }

        public void Select()
        {
            if (image == null)
                return;
            image.color = color;
        }

        private void Initialize()
        {
            // The image and its starting color are picked up only when no image is assigned. An
            // image assigned in the inspector keeps the serialized initialColor.
            if (image == null)
            {
                image = GetComponent<Image>();
                initialColor = image.color;
            }
        }
    }
}
