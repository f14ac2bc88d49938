/*
 * Drives the account window against the test backend, signed in as a test user: editing the
 * display name, logging out, and deleting the account behind a password prompt. Widgets are
 * reached by their serialized field names and clicked or filled in as a user would, and RunUntil
 * keeps frames running until the server's answer shows up in the account data or the window.
 * Server.Received lists the requests the backend got, and a QuitCode of 0 shows the app asked to
 * quit.
 */
using System.Linq;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Presentation.Components;
using Galvetix.Welnotra.Presentation.Components.Account;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Welnotra.Tests.Backend
{
    public class AccountTests : BackendTest
    {
        /// <summary>
        /// Signs in before the window is made, so it opens on that account; the fields go to Make
        /// as the window's serialized references.
        /// </summary>
        private AccountWindow OpenAccount(params object[] fields)
        {
            SignIn("dora");
            var account = Make<AccountWindow>(fields);
            EngineLoop.RunFrame();
            return account;
        }

        [Fact]
        public void NameIsPostedAndReadBack()
        {
            var account = OpenAccount();
            // The same button first opens the name for editing and then, after the text is set,
            // submits it.
            Click(Get<Button>(account, "editUsernameButton"));
            Input(account, "usernameEdit").text = "Dora Explorer";
            Click(Get<Button>(account, "editUsernameButton"));
            RunUntil(() => DbUtils.AccountData.Name == "Dora Explorer");
            // The label shows the name and, on the next line, the sign-in name after @.
            Assert.Equal("Dora Explorer\n@dora", Text(account, "username"));
        }

        [Fact]
        public void LogoutEndsTheSessionClearsTheAccountAndQuits()
        {
            var account = OpenAccount();
            Click(Get<Button>(account, "logoutButton"));
            RunUntil(() => EngineLoop.QuitCode == 0);
            Assert.Contains(Server.Received, r => r.Method == "POST" && r.Path == "auth/logout");
            Assert.Null(DbUtils.AccountData.Token);
            Assert.Null(DbUtils.AccountData.Password);
        }

        [Fact]
        public void DeletingTheAccountAsksForTheStoredPassword()
        {
            var password = Make<EnterPasswordWindow>();
            var account = OpenAccount("enterPasswordWindow", password);
            // Waits until the password window has been hidden after the account window starts, so
            // its later showing can be told apart.
            RunUntil(() => !password.gameObject.activeSelf);

            account.DeleteAccountClicked();
            EngineLoop.RunFrame();
            // Invokes the confirm event directly rather than clicking the modal.
            Get<ModalWindowManager>(account, "deleteAccountWindow").onConfirm.Invoke();
            RunUntil(() => password.gameObject.activeSelf);
            Input(password, "password").text = "wrong";
            Click(Get<Button>(password, "submit"));
            RunUntil(() => Get<TMP_Text>(password, "error").gameObject.activeSelf);
            Assert.Equal("Password Incorrect, please try again", Text(password, "error"));

            // The stored password succeeds: the account is deleted on the server, the token is
            // cleared and the app quits.
            Input(password, "password").text = "secret1";
            Click(Get<Button>(password, "submit"));
            RunUntil(() => EngineLoop.QuitCode == 0);
            Assert.Contains(Server.Received, r => r.Method == "DELETE" && r.Path == "auth/delete_account");
            Assert.Null(DbUtils.AccountData.Token);
        }
    }
}
