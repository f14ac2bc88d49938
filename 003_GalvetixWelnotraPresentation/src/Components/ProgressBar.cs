using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components
{
    /// <summary>
    /// Fills a mask image in proportion to a value clamped to the range from minimum to maximum.
    /// </summary>
    public class ProgressBar : MonoBehaviour
    {
        // Reference to the mask image
        [SerializeField] private Image mask;

        // Minimum and maximum values for the value
        [SerializeField] private float minimum;
        [SerializeField] private float maximum = 1;

        // Current value
        [SerializeField]
        private float current;

        /// <summary>
        /// Setting the value clamps it and redraws; the serialized field alone does not redraw.
        /// </summary>
        public float Current
        {
            get => current;
            set
            {
                current = Mathf.Clamp(value, minimum, maximum);
                UpdateFill();
            }
        }

        // Update the fill amount of the mask based on the current value
        private void UpdateFill()
        {
            // Calculate the percentage of the value within the range
            var currentOffset = current - minimum;
            // Equal minimum and maximum make this zero, so the fill divides by zero.
            var maximumOffset = maximum - minimum;

            // Set the fill amount of the mask
            mask.fillAmount = currentOffset / maximumOffset;
        }
    }
}
