/*
 * Shows a tooltip-style popup with a title at once and, when a description is given, swaps in the
 * description after 1.5 seconds. Show turns on the background, then sizes the popup to its text
 * and places it beside a world position on the chosen side. A coroutine later repeats that sizing
 * and placement with the description text. Hide and each new Show stop pending coroutines, so a
 * delayed description from an earlier call cannot overwrite newer text.
 */
using System.Collections;
using Galvetix.Welnotra.Domain;
using DataStructs = Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Utils.MathE;
using TMPro;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components
{
    public class HintPopup : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text content;

        [SerializeField]
        private RectTransform background;

        private RectTransform _rect;

        private void Start()
        {
            _rect = (RectTransform)transform;
            Hide();
        }

        public void Hide()
        {
            background.gameObject.SetActive(false);
            StopAllCoroutines();
        }

        public void Show(string title, string description, Vector3 position, DataStructs.SnapDir dir, float offset)
        {
            StopAllCoroutines();
            background.gameObject.SetActive(true);
            Resize(title, position, dir, offset);
            if (description.Length > 0)
            {
                StartCoroutine(ShowDescriptionAfterWaiting(description, position, dir, offset));
            }
        }

        private void Resize(string text, Vector3 position, DataStructs.SnapDir dir, float offset)
        {
            content.text = text;
            // Width is the unwrapped preferred width kept within 100 to 500; height is then
            // measured at that width so long text wraps. For example, a preferred width of 800
            // gives width 500 and a taller wrapped height; both get 30 units of padding.
            var width = MathE.Clamp(content.GetPreferredValues().x, 100, 500);
            var height = content.GetPreferredValues(width, 400).y;
            _rect.sizeDelta = new Vector2(width + 30, height + 30);

            var corners = new Vector3[4];
            _rect.GetWorldCorners(corners);
            // World units per local unit, e.g. a world width of 2 for a sizeDelta width of 200
            // gives 0.01; this converts offset and the margin below into world space.
            var scale = (corners[2].x - corners[0].x) / _rect.sizeDelta.x;
            var offsetScaled = offset * scale;
            var size = (corners[2] - corners[0]) * 0.5f;

            var offsetVector = dir switch
            {
                DataStructs.SnapDir.Left => new Vector3(-size.x - offsetScaled, 0, 0),
                DataStructs.SnapDir.Right => new Vector3(size.x + offsetScaled, 0, 0),
                DataStructs.SnapDir.Down => new Vector3(0, -size.y - offsetScaled, 0),
                DataStructs.SnapDir.Up => new Vector3(0, size.y + offsetScaled, 0),
                _ => Vector3.zero
            };
            var pos = position + offsetVector;
            ((RectTransform)transform.parent).GetWorldCorners(corners);
            
            var charWidth = 20 * scale;
            // Only x is kept inside the parent's world corners, with a margin of half the popup
            // width plus 20 scaled units on each side; y is used unclamped.
            _rect.position = new Vector3(
                MathE.Clamp(
                    pos.x,
                    corners[0].x + charWidth + size.x,
                    corners[2].x - charWidth - size.x),
                pos.y,
                _rect.position.z);
        }

        private IEnumerator ShowDescriptionAfterWaiting(string description, Vector3 position, DataStructs.SnapDir dir, float offset)
        {
            yield return new WaitForSeconds(1.5f);
            Resize(description, position, dir, offset);
        }
    }
}
