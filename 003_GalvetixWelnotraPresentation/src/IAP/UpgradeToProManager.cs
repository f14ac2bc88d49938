/*
 * Drives an upgrade screen with plan choice, logout, account deletion and an in-app purchase area
 * that can be closed. Start wires the buttons, subscribes to the Pro cell and begins asking the
 * server for Pro status every ten seconds. When the cell becomes true, the Pro content is loaded.
 * Logout pushes local data to the server before signing out, then clears the local stores and
 * quits.
 */
using System.Collections;
using Galvetix.Welnotra.App;
using static Galvetix.Welnotra.App.Cells.Db;
using Galvetix.Welnotra.App.Logging;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.Presentation.Server;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.IAP
{
    public class UpgradeToProManager : MonoBehaviour
    {
        [SerializeField]
        private Button choosePlanButton;

        [SerializeField]
        private Button logoutButton;

        [SerializeField]
        private Button deleteAccountButton;

        [SerializeField]
        private Button closeButton;

        [SerializeField]
        private GameObject iapArea;

        [SerializeField]
        private GameObject syncingDataSpinner;

        private void Start()
        {
            choosePlanButton.onClick.AddListener(ChoosePlanClicked);
            logoutButton.onClick.AddListener(Logout);
            deleteAccountButton.onClick.AddListener(OpenDeleteAccountPage);
            closeButton.onClick.AddListener(Close);
            closeButton.gameObject.SetActive(false);
            Cells.Pro.Subscribe(OnProChanged);

            // The polling loop runs until this component's object is disabled or destroyed, which
            // stops its coroutines. Each failed update is only logged as a warning.
            StartCoroutine(CheckForProEveryFewSeconds());
        }

        private IEnumerator CheckForProEveryFewSeconds()
        {
            while (true)
            {
                yield return new WaitForSeconds(10);
                CymasphereServer.Instance!.UpdateProStatus().Catch(Debug.LogWarning);
            }
        }

        private void ChoosePlanClicked()
        {
            // Outside mobile, the plans page opens in a browser and the spinner shows for ten
            // seconds. On mobile, the in-app purchase area opens together with its close button.
            if (!Platform.Mobile)
            {
                Application.OpenURL(CymasphereServer.Instance!.GetPlansURL());
                StartCoroutine(ShowLoadingFor10Seconds());
                return;
            }

            iapArea.SetActive(true);
            closeButton.gameObject.SetActive(true);
        }

        private void Close()
        {
            iapArea.SetActive(false);
            closeButton.gameObject.SetActive(false);
        }

        private void Logout()
        {
            syncingDataSpinner.SetActive(true);
            // Push, server logout and the local reset run in that order. If the push or the logout
            // fails, the reset is skipped, the spinner is hidden and a warning is logged.
            var repository = new Repository(DbUtils.ProRepository);
            CymasphereServer.Instance!
                .PushToRemote(repository)
                .Then(() => CymasphereServer.Instance!.Logout())
                .Then(() =>
                {
                    // Both local stores are replaced with defaults and committed, the pro store
                    // first, before the app quits on the main thread.
                    DbUtils.AccountDb.Repository.Value = new EncryptedAccountData();
                    DbUtils.ProDb.Repository.Value = Repository.DefaultWithSnapshots();
                    return DbUtils.ProDb.Commit()
                        .Then(() => DbUtils.AccountDb.Commit())
                        .ThenOnMainThread(() => Application.Quit());
                })
                .Catch((_) =>
                {
                    syncingDataSpinner.SetActive(false);
                    CLogger.Instance!.LogWarning("Unable to logout.\nPlease check your internet connection and try again later.");
                });
        }

        private void OnProChanged()
        {
            // Only a change to true acts here; losing Pro does nothing.
            if (Cells.Pro.Value)
            {
                PresentationUtils.LoadCymasphereAsync();
            }
        }

        private void OpenDeleteAccountPage()
        {
            // Opens the account page in a browser, passing the stored account token as a query
            // parameter.
            Application.OpenURL($"https://accounts.example/user-account?token={DbUtils.AccountData.Token}");
        }

        private IEnumerator ShowLoadingFor10Seconds()
        {
            // The spinner hides after ten seconds whatever the server reports in the meantime.
            if (syncingDataSpinner != null)
            {
                syncingDataSpinner.SetActive(true);
            }
            yield return new WaitForSeconds(10);
            if (syncingDataSpinner != null)
            {
                syncingDataSpinner.SetActive(false);
            }
        }
    }
}
