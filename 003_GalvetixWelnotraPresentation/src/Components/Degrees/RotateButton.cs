/*
 * Slides a pair of layout elements open to width 18 or shut to 0.01 as bank edit mode toggles. The
 * first notification sets the state instantly. Later ones run a quarter-second width animation,
 * and a new toggle stops any animation still running.
 */
using System.Collections;
using static Galvetix.Welnotra.App.Cells.PDb;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components.Degrees
{
    public class RotateButton : MonoBehaviour
    {
        [SerializeField] public Button button;
        [SerializeField] private LayoutElement layout;
        [SerializeField] private LayoutElement otherLayout;

        /// <summary>
        /// True until the first bank-edit-mode callback, which snaps the width instead of
        /// animating.
        /// </summary>
        private bool _init = true;
        private Coroutine _rotateButtonAnimation;

        private void Start()
        {
            Cells.BankEditMode.Subscribe(OnBankEditModeChanged, true);
        }

        private void OnDestroy()
        {
            Cells.BankEditMode.Unsubscribe(OnBankEditModeChanged);
        }

        private IEnumerator AnimateRotateButton(bool open)
        {
            // Starting from the current width lets an interrupted animation continue smoothly from
            // where it stopped.
            var startSize = layout.preferredWidth;
            var targetSize = open ? 18f : 0.01f;

            // Objects are activated before growing so the opening is visible, and deactivated only
            // after shrinking finishes.
            if (open)
            {
                layout.gameObject.SetActive(true);
                otherLayout.gameObject.SetActive(true);
            }

            // The loop ends before the fraction reaches 1, so the exact target is set afterwards.
            for (var timeElapsed = 0.0f; timeElapsed < 0.25f; timeElapsed += Time.deltaTime)
            {
                SetPreferredWidth(Mathf.Lerp(startSize, targetSize, timeElapsed / 0.25f));
                yield return null;
            }

            SetPreferredWidth(targetSize);
            if (!open)
            {
                layout.gameObject.SetActive(false);
                otherLayout.gameObject.SetActive(false);
            }
        }

        private void OnBankEditModeChanged()
        {
            var active = Cells.BankEditMode.Value;
            if (_init)
            {
                _init = false;
                layout.gameObject.SetActive(active);
                otherLayout.gameObject.SetActive(active);
                SetPreferredWidth(active ? 18f : 0.01f);
                return;
            }

            // Stopping the previous coroutine keeps two animations from writing the width at once.
            // If a close is cut short, the objects stay active until the new animation decides.
            if (_rotateButtonAnimation != null)
            {
                StopCoroutine(_rotateButtonAnimation);
                _rotateButtonAnimation = null;
            }

            _rotateButtonAnimation = StartCoroutine(AnimateRotateButton(active));
        }

        private void SetPreferredWidth(float width)
        {
            layout.preferredWidth = width;
            otherLayout.preferredWidth = width;
        }
    }
}
