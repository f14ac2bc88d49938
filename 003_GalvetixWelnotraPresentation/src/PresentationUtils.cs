using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Tweening;
using Juce4Unity;
using Michsky.UI.ModernUIPack;
using RSG;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation {
    /// <summary>
    /// Scene changes, file clean-up, waiting for a user's answer, and helpers for dropdowns and
    /// scroll views that the windows share.
    /// </summary>
    public static class PresentationUtils {
        public static AsyncOperation LoadGameEntryAsync() => SceneManager.LoadSceneAsync("GameEntry");

        public static AsyncOperation LoadLoginAsync() => SceneManager.LoadSceneAsync("Login");

        public static AsyncOperation LoadCymasphereAsync() => SceneManager.LoadSceneAsync("Main");

        public static AsyncOperation LoadPurchaseProAsync() => SceneManager.LoadSceneAsync("PurchasePro");

        public static void DeleteIfExists(string path) {
            if (File.Exists(path)) {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Opens the modal and resolves with Confirm or Cancel from its buttons, or with Optional
        /// when it is closed another way, such as by a third button that only closes it.
        /// </summary>
        public static IPromise<WindowInputResult> WaitForInput(ModalWindowManager modal) {
            modal.OpenWindow();
            var promise = new Promise<WindowInputResult>();
            var answer = new Answer(modal.onConfirm, modal.onCancel);

            // Checked once a frame through the main-thread queue rather than a coroutine, since a
            // closed modal may be inactive and run none. The answer is checked before the window
            // state, as a button may close the window in the same click that raises its event.
            void Check() {
                if (answer.Given || !modal.isOn) {
                    promise.Resolve(answer.Take(WindowInputResult.Optional));
                }
                else {
                    ThreadManager.RunOnMainThread(Check);
                }
            }

            ThreadManager.RunOnMainThread(Check);
            return promise;
        }

        /// <summary>
        /// Resolves with Confirm or Cancel, whichever event is raised first; the wait runs on the
        /// given behaviour and ends with it.
        /// </summary>
        public static IPromise<WindowInputResult> YieldForInput(this MonoBehaviour host, UnityEvent confirm,
            UnityEvent cancel) {
            var promise = new Promise<WindowInputResult>();
            host.StartCoroutine(WaitForAnswer(promise, new Answer(confirm, cancel)));
            return promise;
        }

        /// <summary>
        /// Reads the selected option back as the enum value whose name it shows.
        /// </summary>
        public static TEnum DropdownValue<TEnum>(this TMP_Dropdown dropdown, IReadOnlyDictionary<TEnum, string> names) {
            var text = dropdown.options[dropdown.value].text;
            return names.First(kv => kv.Value == text).Key;
        }

        /// <summary>
        /// Selects the option with this text without raising onValueChanged, so showing a stored
        /// value does not write it back. A text that no option has leaves the selection as it is.
        /// </summary>
        public static void UpdateDropdownIndex(this TMP_Dropdown dropdown, string text) {
            var index = dropdown.options.FindIndex(option => option.text == text);
            if (index < 0) return;
            dropdown.SetValueWithoutNotify(index);
            dropdown.RefreshShownValue();
        }

        /// <summary>
        /// Scrolls, over the given seconds, until the child is as near the middle of the view as the
        /// content allows.
        /// </summary>
        public static void BringChildIntoView(ScrollRect scrollRect, RectTransform child, float duration) {
            var content = scrollRect.content;
            var viewSize = scrollRect.viewport != null ? scrollRect.viewport.rect.size : ((RectTransform)scrollRect.transform).rect.size;
            var contentSize = content.rect.size;
            // The child's centre measured from the bottom left of the content.
            Vector2 childCentre = content.InverseTransformPoint(child.TransformPoint(child.rect.center));
            childCentre -= content.rect.min;

            var start = scrollRect.normalizedPosition;
            var target = start;
            if (scrollRect.horizontal && contentSize.x > viewSize.x) {
                target.x = Mathf.Clamp01((childCentre.x - viewSize.x / 2) / (contentSize.x - viewSize.x));
            }

            if (scrollRect.vertical && contentSize.y > viewSize.y) {
                target.y = Mathf.Clamp01((childCentre.y - viewSize.y / 2) / (contentSize.y - viewSize.y));
            }

            DOTween.To(() => 0f, t => scrollRect.normalizedPosition = Vector2.Lerp(start, target, t), 1f, duration);
        }

        private static IEnumerator WaitForAnswer(Promise<WindowInputResult> promise, Answer answer) {
            yield return new WaitUntil(() => answer.Given);
            promise.Resolve(answer.Take(WindowInputResult.Cancel));
        }

        /// <summary>
        /// Keeps the first of the two events that is raised, until taken.
        /// </summary>
        private class Answer {
            private readonly UnityEvent _confirm;
            private readonly UnityEvent _cancel;
            private WindowInputResult? _result;

            public Answer(UnityEvent confirm, UnityEvent cancel) {
                _confirm = confirm;
                _cancel = cancel;
                _confirm.AddListener(OnConfirm);
                _cancel.AddListener(OnCancel);
            }

            public bool Given => _result.HasValue;

            /// <summary>
            /// Stops listening and returns the answer, or the fallback when none was given.
            /// </summary>
            public WindowInputResult Take(WindowInputResult fallback) {
                _confirm.RemoveListener(OnConfirm);
                _cancel.RemoveListener(OnCancel);
                return _result ?? fallback;
            }

            private void OnConfirm() => _result ??= WindowInputResult.Confirm;

            private void OnCancel() => _result ??= WindowInputResult.Cancel;
        }
    }
}
