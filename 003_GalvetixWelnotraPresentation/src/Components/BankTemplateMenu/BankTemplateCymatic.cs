/*
 * On Awake, takes the first Image and TMP_Text found on this object or its children, replacing any
 * Inspector references, and gives the image the serialized sprite.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.BankTemplateMenu {
    public class BankTemplateCymatic : MonoBehaviour {
        [SerializeField] private Sprite cymatic;

        [SerializeField] public Image image;

        [SerializeField] public TMP_Text scaleText;

        public void Awake() {
            image = GetComponentInChildren<Image>();
            image.sprite = cymatic;
            scaleText = GetComponentInChildren<TMP_Text>();
        }
    }
}
