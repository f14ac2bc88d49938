/*
 * Runs the account panel: the name display and edit field, subscription status, billing and
 * upgrade links, and logout. Awake subscribes to the Pro and AccountData cells, and OnDestroy
 * unsubscribes from them. Every enable and disable after the first asks the server to refresh user
 * or pro status. Logout stops audio, closes the window and shows a background. For Pro accounts
 * with unsynced data, it reports the unsynced changes and asks whether to keep local changes,
 * optionally pushing them first. Then it logs out, resets and commits the local databases, and
 * quits the application.
 */
using DG.Tweening;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Logging;
using Galvetix.Welnotra.App.Stores.Audio.Actions;
using Galvetix.Welnotra.FunctionalExtensions;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.Domain.ServerDTOs;
using Galvetix.Welnotra.Presentation.Server;
using Galvetix.Welnotra.Presentation.Window;
using Galvetix.Welnotra.StateManagement.CellStructure;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;
using Galvetix.Welnotra.Utils;
using Galvetix.Welnotra.Utils.Assertions;
using Michsky.UI.ModernUIPack;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using static Galvetix.Welnotra.Utils.Enumerable.EnumerableExtensions;

namespace Galvetix.Welnotra.Presentation.Components.Account {
    public partial class AccountWindow : MonoBehaviour {
        [SerializeField] private Button logoutButton;

        [SerializeField] private ModalWindowManager keepLocalWindow;
        [SerializeField] private TMP_Text keepLocalWindowText;
        [SerializeField] private ManualDbSync manualDbSync;
        [SerializeField] private WindowBackground background;

        [SerializeField] private GameObject syncingDataSpinner;

        [SerializeField] private GameObject upgradeButton;
        [SerializeField] private TMP_Text subscriptionStatusText;
        [SerializeField] private Button manageBillingButton;
        [SerializeField] private TMP_Text manageBillingText;

        [SerializeField] private EnterPasswordWindow enterPasswordWindow;
        [SerializeField] private TMP_Text username;
        [SerializeField] private TMP_InputField usernameEdit;
        [SerializeField] private Button editUsernameButton;
        [SerializeField] private Sprite editSprite;
        [SerializeField] private Sprite saveSprite;
        [SerializeField] private ModalWindowManager deleteAccountWindow;

        [SerializeField] private GameObject iapWindow;

        [SerializeField] private GameObject aboutWindow;

        private bool _editingUsername = false;

        /// <summary>
        /// These flags turn the first OnEnable and OnDisable into no-ops, so server refreshes only
        /// happen on later openings and closings.
        /// </summary>
        private bool _firstDisable = true;
        private bool _firstEnable = true;

        private void Awake() {
            logoutButton.ShouldNotBeNull();

            logoutButton.onClick.AddListener(OnLogoutButtonClicked);
            editUsernameButton.onClick.AddListener(OnEditUsernameClicked);

            App.Cells.Db.Cells.Pro.Subscribe(OnProChanged, true);
            App.Cells.Db.Cells.AccountData.Subscribe(OnAccountDataChanged, true);
        }

        private void OnEnable() {
            if (_firstEnable) {
                _firstEnable = false;
                return;
            }

            if (App.PersistentGameObjectSingleton<CymasphereServer>.Instance == null) {
                return;
            }

            App.PersistentGameObjectSingleton<CymasphereServer>.Instance.UpdateUser();
            App.PersistentGameObjectSingleton<CymasphereServer>.Instance.UpdateProStatus();
        }

        private void OnDisable() {
            if (_firstDisable) {
                _firstDisable = false;
                return;
            }

            if (App.PersistentGameObjectSingleton<CymasphereServer>.Instance == null) {
                return;
            }

            App.PersistentGameObjectSingleton<CymasphereServer>.Instance.UpdateProStatus();
        }

        private void OnDestroy() {
            App.Cells.Db.Cells.Pro.Unsubscribe(OnProChanged);
            App.Cells.Db.Cells.AccountData.Unsubscribe(OnAccountDataChanged);
        }

        private void OnValidate() {
            logoutButton.WarnIfNull(gameObject);
        }

        #region Account Settings
        public void ManageBillingClicked() {
            // Trial or non-Pro users are sent to the upgrade flow instead of the billing page.
            if (App.Cells.Db.Cells.TrialMode.Value || !App.Cells.Db.Cells.Pro.Value) {
                UpgradeToProButtonClicked();
                return;
            }

            // The account token is passed to the billing page in the query string.
            Application.OpenURL("https://musicapp.example/user-account?token=" + App.Cells.Db.Cells.AccountData.Value.Token);
        }

        public void OpenAboutWindow() {
            CWindowManager.Instance.OpenWindow(aboutWindow);
        }

        public void UpgradeToProButtonClicked() {
            // iOS shows the in-app purchase window, and other platforms open the plans page in a
            // browser.
            if (App.Platform.iOS) {
                CWindowManager.Instance.OpenWindow(iapWindow);
                return;
            }

            Application.OpenURL(App.PersistentGameObjectSingleton<CymasphereServer>.Instance.GetPlansURL());
        }

        private RSG.IPromise CleanupAndQuit() {
            // clear local cache
            App.DbUtils.AccountDb.Repository.Value = new EncryptedAccountData();
            App.DbUtils.ProDb.Repository.Value = Repository.DefaultWithSnapshots();
            App.DbUtils.PDb.Repository.Value = PresentationRepository.Default();

            // Commits run one after another. Account and pro commit failures are logged and rolled
            // back, and the chain continues; a failure of the last commit reaches the caller's
            // Catch instead.
            return App.DbUtils.AccountDb.Commit()
                              .Catch(e => { 
                                  Debug.LogWarning(e);
                                  App.DbUtils.AccountDb.Rollback();
                              })
                              .Then(() => { return App.DbUtils.ProDb.Commit(); })
                              .Catch(e => { 
                                  Debug.LogWarning(e); 
                                  App.DbUtils.ProDb.Rollback();
                              })
                              .Then(() => { return App.DbUtils.PDb.Commit(); })
                              .ThenOnMainThread(() => {
                                      // Quitting is marshalled onto the main thread.
                                      Application.Quit();
                              });
        }

        private void OnAccountDataChanged() {
            usernameEdit.text = App.DbUtils.AccountData.Name;
            // The label shows the display name, then the username prefixed with @ on a second
            // line.
            username.text = App.DbUtils.AccountData.Name + "\n@" + App.DbUtils.AccountData.Username;
        }

        private void OnLogoutButtonClicked() {
            // stop and reset audio device
            App.Cells.Audio.Cells.ActionToDispatch.Update(new StopAndResetVoiceLeadAction());

            // close window
            CWindowManager.Instance.CloseWindow();

            // show background
            background.gameObject.SetActive(true);

            // Only Pro accounts whose data is not in sync get the keep-local prompt; everyone else
            // logs out directly.
            if (App.Cells.Db.Cells.Pro.Value && !manualDbSync.IsSynced) {
                App.PersistentGameObjectSingleton<CymasphereServer>
                    .Instance
                    .GetSyncStats(App.DbUtils.ProRepository.LastSynced)
                    .Then(stats => {
                        keepLocalWindowText.text = CymasphereServer.GetUnsyncedChangesText(stats.Item1);
                        return PresentationUtils.WaitForInput(keepLocalWindow);
                    })
                    .Then(keepLocal => {
                        // Confirm pushes local data before logging out, and Cancel rejects with
                        // OperationCanceledException to abort quietly. Any other answer, such as
                        // Optional, continues without pushing.
                        if (keepLocal == WindowInputResult.Confirm) {
                            syncingDataSpinner.SetActive(true);

                            var newRepo = new Repository(App.DbUtils.ProRepository);
                            return App.PersistentGameObjectSingleton<CymasphereServer>.Instance.PushToRemote(newRepo);
                        }
                        if (keepLocal == WindowInputResult.Cancel) {
                            return RSG.Promise.Rejected(new OperationCanceledException());
                        }
                        return RSG.Promise.Resolved();
                    })
                    .Then(App.PersistentGameObjectSingleton<CymasphereServer>.Instance.Logout)
                    .Then(CleanupAndQuit)
                    .Catch(e => {
                        // A cancelled logout is not reported as an error.
                        if (!(e is OperationCanceledException)) {
                            App.PersistentGameObjectSingleton<CLogger>.Instance.LogWarning(
                                "Unable to logout.\nPlease check your internet connection or try again later.");
                            Debug.LogWarning(e);
                        }
                    })
                    .Finally(() => {
                        // Runs whether the logout succeeded, failed or was cancelled.
                        syncingDataSpinner.SetActive(false);
                        background.gameObject.SetActive(false);
                    });
            } else {
                // On success the background stays visible until the application quits; only a
                // failure hides it again.
                App.PersistentGameObjectSingleton<CymasphereServer>.Instance.Logout()
                    .Then(CleanupAndQuit)
                    .Catch(_ => {
                        background.gameObject.SetActive(false);
                        App.PersistentGameObjectSingleton<CLogger>.Instance.LogWarning("Unable to logout.\nPlease check your internet connection or try again later.");
                    });
            }
        }

        private void OnProChanged() {
            var pro = App.Cells.Db.Cells.Pro.Value;
            var trial = App.Cells.Db.Cells.TrialMode.Value;

            upgradeButton.SetActive(!pro);
            // Trial takes precedence over Pro. Example: trial and Pro both true show "Trial
            // Account", and the billing button reads "Upgrade to Pro".
            subscriptionStatusText.text = trial ? "Trial Account" : pro ? "Pro Account" : "Free Account";
            manageBillingText.text = (!trial && pro) ? "Manage Billing" : "Upgrade to Pro";
        }

        #endregion
    }
}
