/*
 * Drives the login screen by switching among the loading, login, forgot-password, register and
 * register-success panels. Input is checked against an email regex and a username regex before the
 * server singleton is called. `Start` restores saved credentials and logs in automatically. A
 * login chains several steps: authenticate, update pro status, optionally fetch the remote
 * database, then load either the main scene or the purchase scene depending on `Cells.Pro`.
 * Failures reach `HandleError`, which lets network-type failures continue offline when the typed
 * credentials equal the stored ones. The resend-email button is throttled by a 60-second coroutine
 * tracked in `_resendRoutine`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Galvetix.Welnotra.App;
using static Galvetix.Welnotra.App.Cells.Db;
using Galvetix.Welnotra.App.Logging;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.Utils.Assertions;
using RSG;
using TMPro;
using Unity.Services.Analytics;
using UnityEngine;
using UnityEngine.UI;
using Michsky.UI.Shift;


namespace Galvetix.Welnotra.Presentation.Server
{
    public class LoginManager : MonoBehaviour
    {
        [SerializeField] public CymasphereSettings settings;

        [SerializeField] private GameObject loading = null;
        [SerializeField] private GameObject login = null;
        [SerializeField] private GameObject forgotPassword = null;
        [SerializeField] private GameObject register = null;
        [SerializeField] private GameObject registerSuccess = null;

        [SerializeField] private TMP_InputField loginPassword = null;
        [SerializeField] private TMP_InputField loginUserOrEmail = null;

        [SerializeField] private Toggle registerAgree = null;
        [SerializeField] private Button registerButton = null;
        [SerializeField] private UIManagerText registerButtonColor = null;
        [SerializeField] private UIManagerImage registerButtonImage = null;
        [SerializeField] private TMP_InputField registerEmail = null;
        [SerializeField] private TMP_InputField registerPassword = null;
        [SerializeField] private TMP_InputField registerUser = null;
        [SerializeField] private Toggle newsletterToggle = null;

        [SerializeField] private TMP_Text errorMessage = null;

        [SerializeField] private MainButton resendEmailText = null;
        [SerializeField] private Button resendEmailButton = null;

        [SerializeField] private TMP_InputField forgotPasswordEmail = null;
        [SerializeField] private Button forgotPasswordButton = null;

        private int _prevHeight = 0;
        /// <summary>
        /// Non-null while the 60-second resend countdown runs; `ResendVerificationEmail` checks it
        /// to ignore repeated clicks.
        /// </summary>
        private Coroutine _resendRoutine = null;
        private CymasphereServer _server = null;

        private readonly Regex _emailRegex = new Regex(@"^[\w-\.]+@([\w-]+\.)+[\w-]{2,4}$");
        /// <summary>
        /// Usernames need three or more ASCII letters, digits or underscores, so "a_b" passes and
        /// "ab" fails.
        /// </summary>
        private readonly Regex _userRegex = new Regex(@"^[A-Za-z0-9_]{3,}$");

        private void Start()
        {
            settings.ShouldNotBeNull();
            _server = PersistentGameObjectSingleton<CymasphereServer>.Instance.ShouldNotBeNull();
            _server.ShouldNotBeNull();

            resendEmailButton.onClick.AddListener(ResendVerificationEmail);
            // Puts the register button into its disabled look before the listener is attached; the
            // toggle's own starting value is not read here.
            RegisterAgreeToggled(false);
            registerAgree.onValueChanged.AddListener(RegisterAgreeToggled);

            // The login panel is shown first as the base state; an automatic `Login` below then
            // swaps it for the loading panel.
            ShowLogin();

            AccountData accountData = DbUtils.AccountData;
            // Auto-login runs only when both stored values are non-null. The fields are filled
            // first because `Login` reads its input from them.
            if (accountData.UsernameOrEmail != null && accountData.Password != null)
            {
                loginUserOrEmail.text = accountData.UsernameOrEmail;
                loginPassword.text = accountData.Password;
                Login();
            }
        }

        /// <summary>
        /// The entry is accepted if it matches either regex, so "bob" passes as a username. "bo"
        /// fails both and shows an error without contacting the server.
        /// </summary>
        public void Login()
        {
            if (!_emailRegex.IsMatch(loginUserOrEmail.text) && !_userRegex.IsMatch(loginUserOrEmail.text))
            {
                ShowError("Please enter a valid email address.\n" +
                          "Or your username must contain at least 3 characters and consist of only letters, numbers and underscore");
                return;
            }

            LoginInternal();
        }

        public void OpenEULA()
        {
            Application.OpenURL("https://www.product-site.example/article-categories/terms-of-service/");
        }

        /// <summary>
        /// Validates the email first, then the username; the password is not checked here. Success
        /// goes through `ShowRegisterSuccess`, and a server error returns to the register panel
        /// with the error shown.
        /// </summary>
        public void Register()
        {
            if (!_emailRegex.IsMatch(registerEmail.text))
            {
                ShowError("Please enter a valid email address");
                return;
            }

            if (!_userRegex.IsMatch(registerUser.text))
            {
                ShowError(
                    "Username must contain at least 3 characters and consist of only letters, numbers and underscore");
                return;
            }

            ShowLoading();

            _server.Register(registerEmail.text, registerUser.text, registerPassword.text,
                    newsletterToggle.isOn)
                .ThenOnMainThread(ShowRegisterSuccess)
                .CatchOnMainThread(err =>
                {
                    // `ShowLoading` hid the register panel, so it must be turned back on for the
                    // user to correct input.
                    HideAll();
                    register.SetActive(true);
                    ShowError(err);
                });
        }

        public void SendForgotPasswordEmail()
        {
            // The trimmed text is written back so that the field shows exactly what is validated
            // and sent.
            forgotPasswordEmail.text = forgotPasswordEmail.text.Trim();

            if (!_emailRegex.IsMatch(forgotPasswordEmail.text))
            {
                ShowError("Please enter a valid email address");
                return;
            }

            // The button stays disabled until the request settles; `FinallyOnMainThread`
            // re-enables it after both success and failure.
            forgotPasswordButton.interactable = false;
            // Copies the email into the login field so it is already filled in when the login
            // panel returns.
            loginUserOrEmail.text = forgotPasswordEmail.text;

            _server.SendResetPasswordEmail(forgotPasswordEmail.text)
                .ThenOnMainThread(
                    () =>
                    {
                        PersistentGameObjectSingleton<CLogger>.Instance.Log(
                            "Reset password email was successfully sent.");
                        ShowLogin();
                    })
                .CatchOnMainThread(ShowError)
                .FinallyOnMainThread(() => forgotPasswordButton.interactable = true);
        }

        public void ShowForgotPassword()
        {
            HideAll();
            // Carries the current login entry over as the starting email.
            forgotPasswordEmail.text = loginUserOrEmail.text;
            forgotPassword.SetActive(true);
        }

        public void ShowLogin()
        {
            HideAll();
            login.SetActive(true);
        }

        public void ShowRegister()
        {
            HideAll();

            // The same login text goes into both the email and the username fields; the user
            // corrects whichever one does not apply.
            registerEmail.text = loginUserOrEmail.text;
            registerUser.text = loginUserOrEmail.text;
            registerPassword.text = loginPassword.text;

            register.SetActive(true);
        }

        /// <summary>
        /// A network-type failure is `NoNetworkException` or a status of 408, 502 or 503. If the
        /// typed credentials also equal the stored ones, the scene chosen by `Cells.Pro` is loaded
        /// offline without server confirmation. Otherwise the specific message shows the
        /// register-success panel with its resend button, and every remaining case returns to login
        /// with the error displayed.
        /// </summary>
        private void HandleError(Exception exception)
        {
            if ((exception is CymasphereServer.NoNetworkException) ||
                (exception is CymasphereServer.InvalidStatusCode err &&
                 (err.Code == System.Net.HttpStatusCode.RequestTimeout ||
                  err.Code == System.Net.HttpStatusCode.BadGateway ||
                  err.Code == System.Net.HttpStatusCode.ServiceUnavailable)))
            {
                AccountData accountData = DbUtils.AccountData;
                if (loginUserOrEmail.text == accountData.UsernameOrEmail &&
                    loginPassword.text == accountData.Password)
                {
                    if (Cells.Pro.Value)
                        PresentationUtils.LoadCymasphereAsync();
                    else
                        PresentationUtils.LoadPurchaseProAsync();

                    return;
                }
            }

            // Recognised by exact message text, so a server message worded differently falls
            // through to the generic error path.
            if (exception.Message == "Email not verified")
            {
                HideAll();
                registerSuccess.SetActive(true);
                return;
            }

            ShowLogin();
            ShowError(exception);
        }

        /// <summary>
        /// Also hides the error text, so every panel switch clears the previous error.
        /// </summary>
        private void HideAll()
        {
            forgotPassword.SetActive(false);
            loading.SetActive(false);
            register.SetActive(false);
            registerSuccess.SetActive(false);
            login.SetActive(false);
            errorMessage.gameObject.SetActive(false);
        }


        /// <summary>
        /// Each step runs only after the previous promise resolves. After login and the pro-status
        /// update, a pro user with no local `LastSynced` gets the remote database; otherwise null
        /// passes on. If a database arrived, it is installed, shared data is updated and the
        /// repository is pushed back before the scene loads. Any rejection reaches `HandleError` on
        /// the main thread.
        /// </summary>
        private void LoginInternal()
        {
            ShowLoading();
            Debug.Log("Logging in");
            _server.Login(loginUserOrEmail.text, loginPassword.text)
                .Then(() =>
                {
                    Debug.Log("Updating subscription status");
                    return _server.UpdateProStatus();
                })
                .Then(() =>
                {
                    // The fetch happens only for a pro user whose repository has never synced; in
                    // every other case the local repository is kept.
                    if (Cells.Pro.Value && !DbUtils.ProRepository.LastSynced.HasValue)
                    {
                        Debug.Log("Fetching remote db");
                        return _server.GetDb();
                    }

                    // Resolving with null keeps the chain's value type, so the next step can tell
                    // that no fetch happened.
                    return Promise<Domain.Repository.Models.Repository>.Resolved(null);
                })
                .ThenOnMainThread(remoteDb =>
                {
                    if (remoteDb != null)
                    {
                        Debug.Log("Using db from server");
                        // `SetProDb` runs first, so the push that follows sends
                        // `Cells.Repository.Value` after it has been replaced.
                        DbUtils.SetProDb(remoteDb);
                        return _server.UpdateSharedData()
                            .Then(() =>
                                _server.PushToRemote(new
                                    Domain.Repository.Models.Repository(Cells.Repository
                                        .Value)));
                    }

                    return Promise.Resolved();
                }).ThenOnMainThread(() =>
                {
                    if (Cells.Pro.Value)
                        PresentationUtils.LoadCymasphereAsync();
                    else
                        PresentationUtils.LoadPurchaseProAsync();
                })
                .CatchOnMainThread(HandleError);
        }

        /// <summary>
        /// Switches the button's `enabled` flag, not `interactable`, and swaps both the image and
        /// text colours between the basic and unfocused styles.
        /// </summary>
        private void RegisterAgreeToggled(bool isOn)
        {
            registerButton.enabled = isOn;
            registerButtonImage.colorType =
                isOn
                    ? UIManagerImage.ColorType.BasicColor
                    : UIManagerImage.ColorType.UnfocusedColor;
            registerButtonColor.colorType =
                isOn
                    ? UIManagerText.ColorType.BasicColor
                    : UIManagerText.ColorType.UnfocusedColor;
        }

        /// <summary>
        /// Counts down from 60 to 1, updating the label once per second. It then restores the
        /// label, re-enables the button and clears `_resendRoutine` so the next click is accepted.
        /// </summary>
        private IEnumerator ResendEmailTimer()
        {
            resendEmailButton.interactable = false;
            for (int sendTimer = 60; sendTimer > 0; sendTimer--)
            {
                resendEmailText.buttonText = $"Resend Email ({sendTimer})...";
                resendEmailText.UpdateUI();
                yield return new WaitForSeconds(1);
            }

            resendEmailText.buttonText = "Resend Email";
            resendEmailText.UpdateUI();
            resendEmailButton.interactable = true;
            _resendRoutine = null;
        }

        /// <summary>
        /// Clicks are ignored while the countdown runs. The countdown starts before the request, so
        /// a failed send still imposes the 60-second wait.
        /// </summary>
        private void ResendVerificationEmail()
        {
            if (_resendRoutine == null)
            {
                _resendRoutine = StartCoroutine(ResendEmailTimer());
                _server.ResendVerificationEmail(loginUserOrEmail.text).Catch(ShowError);
            }
        }

        /// <summary>
        /// `InvalidStatusCode` is shown as a generic connection message with its status code; any
        /// other exception shows its own message.
        /// </summary>
        private void ShowError(Exception e)
        {
            Debug.LogWarning(e);
            errorMessage.gameObject.SetActive(true);

            if (e is CymasphereServer.InvalidStatusCode err)
                errorMessage.text =
                    $"An error occured while connecting to the server: {err.Code}";
            else
                errorMessage.text = e.Message;
        }

        private void ShowError(string err)
        {
            Debug.LogWarning(err);
            errorMessage.gameObject.SetActive(true);
            errorMessage.text = err;
        }

        private void ShowLoading()
        {
            HideAll();
            loading.SetActive(true);
        }

        /// <summary>
        /// Copies the email into the login field, so that resend and later login use it. It also
        /// starts the countdown, so resend is blocked for 60 s immediately after registering.
        /// </summary>
        private void ShowRegisterSuccess()
        {
            AnalyticsService.Instance.CustomData("accountCreated",
                new Dictionary<string, object> { { "username", registerUser.text } });

            loginUserOrEmail.text = registerEmail.text;

            _resendRoutine = StartCoroutine(ResendEmailTimer());

            HideAll();
            registerSuccess.SetActive(true);
        }
    }
}
