using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Logging;
using Galvetix.Welnotra.Presentation.Server;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components
{
    public partial class UpgradeToProWindow
    {
        /// <summary>
        /// Asks the server to start the trial. The status it reports afterwards sets the button,
        /// and a started trial makes the account Pro, which closes this window; after a failure the
        /// button again shows the stored status.
        /// </summary>
        private void StartTrial()
        {
            startTrial.interactable = false;
            CymasphereServer.Instance.StartTrial()
                .Catch(e =>
                {
                    Debug.LogWarning(e);
                    PersistentGameObjectSingleton<CLogger>.Instance.LogWarning(
                        "Unable to start the trial.\nPlease check your internet connection or try again later.");
                })
                .Finally(TrialStatusChanged);
        }
    }
}
