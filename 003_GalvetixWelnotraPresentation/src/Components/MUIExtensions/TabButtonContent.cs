/*
 * Exposes a child Image's sprite and a TextMeshPro label's text as plain properties so TabButton
 * can restyle one tab state; neither accessor checks for an unassigned reference.
 */
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.MUIExtensions {
    [ExecuteAlways]
    public class TabButtonContent : MonoBehaviour {
        [UsedImplicitly] [SerializeField] private Image imageComponent;
        [UsedImplicitly] [SerializeField] private TextMeshProUGUI textComponent;

        public string Text {
            get => textComponent.text;
            set => textComponent.text = value;
        }
        
        public Sprite Image {
            get => imageComponent.sprite;
            set => imageComponent.sprite = value;
        }
    }
}
