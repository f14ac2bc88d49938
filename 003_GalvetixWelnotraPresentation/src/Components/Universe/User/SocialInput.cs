/*
 * Shows one social link field with an icon and placeholder text set in the inspector.
 * UniverseSocialPage reads and writes its public input.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Universe.User
{
    public class SocialInput : MonoBehaviour
    {
        [SerializeField] private Image image;
        [SerializeField] public TMP_InputField input;
        [SerializeField] private TMP_Text placeholder;
        [SerializeField] private string placeholderText;
        [SerializeField] private Sprite icon;

        // MonoBehaviour

        private void Start()
        {
            // Calling OnValidate here applies the inspector values at runtime as well as after
            // inspector edits.
            OnValidate();
        }

        private void OnValidate()
        {
            image.sprite = icon;
            placeholder.text = placeholderText;
        }
    }
}
