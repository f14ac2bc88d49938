using System.Linq;
using System.Reflection;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.Presentation.Server;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Cells = Galvetix.Welnotra.App.Cells;

namespace Welnotra.Tests.Backend
{
    public class LoginTests : BackendTest
    {
        private LoginManager StartLogin()
        {
            var login = Make<LoginManager>();
            EngineLoop.RunFrame();
            return login;
        }

        [Fact]
        public void RegisterThenWrongPasswordIsRefusedAndTheRightOneAsksForPurchase()
        {
            var login = StartLogin();
            Get<Toggle>(login, "registerAgree").isOn = true;
            Input(login, "registerEmail").text = "ann@example.com";
            Input(login, "registerUser").text = "ann";
            Input(login, "registerPassword").text = "secret1";
            login.Register();
            RunUntil(() => Shown(login, "registerSuccess"));
            Assert.Contains("verification ann@example.com", Server.Mails);

            Input(login, "loginPassword").text = "wrong";
            login.Login();
            RunUntil(() => Shown(login, "login"));
            Assert.Equal("Invalid email/username or password", Text(login, "errorMessage"));

            Input(login, "loginPassword").text = "secret1";
            login.Login();
            RunUntil(() => SceneManager.LoadedSceneNames.Contains("PurchasePro"));
            Assert.NotNull(DbUtils.AccountData.Token);
            Assert.Equal("secret1", DbUtils.AccountData.Password);
            Assert.Contains(Server.Received, r => r.Path == "auth/status");
            Assert.False(Cells.Db.Cells.Pro.Value);
        }

        [Fact]
        public void AStaleTokenSignsInAgainWithTheCachedFormAndTheRequestGoesThrough()
        {
            SignIn("fay");
            // The session the server no longer knows, as after it expired.
            typeof(CymasphereServer).GetProperty("Token", BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(Backend, "expired");
            Await(Backend.PostNewName("Fay"));
            Assert.Equal(2, Server.Received.Count(r => r.Path == "auth/login"));
            Assert.Contains(Server.Received, r => r.Path == "user/name");
        }

        [Fact]
        public void ForgotPasswordAndResendVerificationAreSent()
        {
            Await(Backend.Register("bob@example.com", "bob", "secret1", true));
            var login = StartLogin();
            Input(login, "loginUserOrEmail").text = "bob@example.com";
            login.ShowForgotPassword();
            login.SendForgotPasswordEmail();
            RunUntil(() => Shown(login, "login"));
            Assert.Contains("resetpassword bob@example.com", Server.Mails);

            Click(Get<Button>(login, "resendEmailButton"));
            RunUntil(() => Server.Mails.Count(m => m == "verification bob@example.com") == 2);
            Assert.False(Get<Button>(login, "resendEmailButton").interactable);
        }

        [Fact]
        public void OfflineLoginWithTheStoredCredentialsGoesOnWithoutTheServer()
        {
            DbUtils.UpdateEncryptedAccountData(_ => new EncryptedAccountData(
                new AccountData("cid", "secret1", 0, null, "cid", "Cid", new System.Collections.Generic.List<int>())));
            Server.Stop();

            StartLogin();
            RunUntil(() => SceneManager.LoadedSceneNames.Contains("PurchasePro"));
        }
    }
}
