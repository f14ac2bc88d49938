/*
 * Asks for the account password and reports the outcome through passwordCorrect or cancelled. The
 * submit button and pressing enter in the field both start a comparison coroutine, which locks the
 * inputs for half a second and then compares the field with the stored account password. Disabling
 * the window without a confirmed match counts as a cancellation. _confirmed is cleared afterwards,
 * so each opening starts unconfirmed.
 */
using System.Collections;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Presentation.Window;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components
{
    public class EnterPasswordWindow : ShiftWindow
    {
        [SerializeField]
        private TMP_InputField password;

        [SerializeField]
        private TMP_Text error;

        [SerializeField]
        private Button submit;

        [SerializeField]
        private Button cancel;

        public UnityEvent passwordCorrect;

        public UnityEvent cancelled;

        private bool _confirmed;
        private Coroutine _passwordRoutine;

        /// <summary>
        /// This Start hides the base one with new, adds the listeners, then still yields to
        /// base.Start.
        /// </summary>
        protected new IEnumerator Start()
        {
            password.onSubmit.AddListener(PasswordSubmitted);

            submit.onClick.AddListener(ComparePassword);
            cancel.onClick.AddListener(Cancelled);

            yield return base.Start();
        }

        private void OnEnable()
        {
            // Each opening clears the field and hides any earlier error.
            password.text = string.Empty;
            error.gameObject.SetActive(false);
        }

        private void OnDisable()
        {
            StopPasswordRoutine();
            if (!_confirmed)
            {
                cancelled.Invoke();
            }
            _confirmed = false;
        }

        private void Cancelled()
        {
            StopPasswordRoutine();
            cancelled.Invoke();
        }

        private void ComparePassword()
        {
            // Stopping any pending comparison first keeps repeated submits from running two
            // coroutines at once.
            StopPasswordRoutine();
            _passwordRoutine = StartCoroutine(ComparePasswordCoroutine());
        }

        private IEnumerator ComparePasswordCoroutine()
        {
            password.interactable = false;
            submit.interactable = false;
            error.gameObject.SetActive(false);
            // The inputs stay disabled during this half second, so the text cannot be edited
            // before it is compared.
            yield return new WaitForSeconds(0.5f);

            submit.interactable = true;
            password.interactable = true;

            if (DbUtils.AccountData.Password == password.text)
            {
                _confirmed = true;
                passwordCorrect.Invoke();
            }
            else
            {
                error.text = "Password Incorrect, please try again";
                error.gameObject.SetActive(true);
            }
        }

        private void PasswordSubmitted(string text)
        {
            ComparePassword();
        }

        /// <summary>
        /// Re-enables the inputs here because a coroutine stopped mid-wait never reaches its own
        /// lines that re-enable them.
        /// </summary>
        private void StopPasswordRoutine()
        {
            if (_passwordRoutine != null)
            {
                StopCoroutine(_passwordRoutine);
                _passwordRoutine = null;
                submit.interactable = true;
                password.interactable = true;
            }
        }
    }
}
