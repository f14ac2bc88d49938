/*
 * Sets up the component at edit time. It fills in missing button and image references from this
 * object and its children, copies the chosen sprite onto the image, and warns about any reference
 * still missing.
 */
using UnityEngine;
using UnityEngine.UI;
using Galvetix.Welnotra.Utils.Assertions;

namespace Galvetix.Welnotra.Presentation.Components
{
    public class IconButton : MonoBehaviour
    {
        [SerializeField]
        public Button button;

        [SerializeField]
        public Image iconImage;

        [SerializeField]
        private Sprite icon;

        protected void OnValidate()
        {
            if (button == null)
            {
                button = GetComponent<Button>();
            }

            if (iconImage == null)
            {
                // GetComponentInChildren also searches this object itself, so an Image on the
                // button's own object can be the one found.
                iconImage = GetComponentInChildren<Image>();
            }

            if (iconImage != null && icon != null)
            {
                iconImage.sprite = icon;
            }
            
            button.WarnIfNull(gameObject);
            iconImage.WarnIfNull(gameObject);
        }
    }
}
