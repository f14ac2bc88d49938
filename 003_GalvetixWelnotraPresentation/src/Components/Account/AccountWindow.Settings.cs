using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Logging;
using Galvetix.Welnotra.Presentation.Server;
using Galvetix.Welnotra.Presentation.Window;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components.Account {
    public partial class AccountWindow {
        #region Account Settings
        /// <summary>
        /// The first click opens the name for editing, the second saves it to the server; the
        /// shown name changes once the server's user data comes back.
        /// </summary>
        private void OnEditUsernameClicked() {
            if (!_editingUsername) {
                SetEditingUsername(true);
                usernameEdit.ActivateInputField();
                return;
            }

            SetEditingUsername(false);
            var newName = usernameEdit.text;
            if (newName == App.DbUtils.AccountData.Name) return;

            var server = App.PersistentGameObjectSingleton<CymasphereServer>.Instance;
            server.PostNewName(newName)
                  .Then(server.UpdateUser)
                  .Catch(e => {
                      // The field goes back to the stored name, which did not change.
                      usernameEdit.text = App.DbUtils.AccountData.Name;
                      App.PersistentGameObjectSingleton<CLogger>.Instance.LogWarning(
                          "Unable to change the name.\nPlease check your internet connection or try again later.");
                      Debug.LogWarning(e);
                  });
        }

        /// <summary>
        /// Asks for confirmation and then for the password; only then is the account deleted on
        /// the server, the local stores reset and the app quit.
        /// </summary>
        public void DeleteAccountClicked() {
            PresentationUtils.WaitForInput(deleteAccountWindow)
                .Then(result => {
                    if (result != WindowInputResult.Confirm) return;

                    CWindowManager.Instance.OpenWindow(enterPasswordWindow.gameObject);
                    // Closing the password window counts as cancelled.
                    enterPasswordWindow.YieldForInput(enterPasswordWindow.passwordCorrect, enterPasswordWindow.cancelled)
                        .Then(password => {
                            if (password == WindowInputResult.Confirm) DeleteAccount();
                        });
                });
        }

        private void DeleteAccount() {
            CWindowManager.Instance.CloseWindow();
            background.gameObject.SetActive(true);
            syncingDataSpinner.SetActive(true);

            App.PersistentGameObjectSingleton<CymasphereServer>.Instance.DeleteAccount()
               .Then(CleanupAndQuit)
               .Catch(e => {
                   syncingDataSpinner.SetActive(false);
                   background.gameObject.SetActive(false);
                   App.PersistentGameObjectSingleton<CLogger>.Instance.LogWarning(
                       "Unable to delete the account.\nPlease check your internet connection or try again later.");
                   Debug.LogWarning(e);
               });
        }

        private void SetEditingUsername(bool editing) {
            _editingUsername = editing;
            username.gameObject.SetActive(!editing);
            usernameEdit.gameObject.SetActive(editing);
            editUsernameButton.image.sprite = editing ? saveSprite : editSprite;
        }
        #endregion
    }
}
