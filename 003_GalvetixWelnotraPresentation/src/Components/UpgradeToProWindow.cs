/*
 * Window offering a PRO trial. Its button label and enabled state follow the stored trial status,
 * and the server is asked to refresh PRO status whenever the window is enabled or closed.
 */
using System.Collections;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.Presentation.Server;
using Galvetix.Welnotra.Presentation.Window;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Components
{
    public partial class UpgradeToProWindow : ShiftWindow
    {
        [SerializeField]
        private Button startTrial;

        protected IEnumerator Start()
        {
            Db.Cells.TrialStatus.Subscribe(TrialStatusChanged);
            startTrial.onClick.AddListener(StartTrial);
            yield return base.Start();
        }

        private void OnEnable()
        {
            CymasphereServer.Instance.UpdateProStatus();
        }

        public override void Close()
        {
            base.Close();
            CymasphereServer.Instance.UpdateProStatus();
        }

        private void TrialStatusChanged()
        {
            // The button is clickable only while the trial has not started. Any status other than
            // Active or Expired, NotStarted included, shows the start-trial label.
            startTrial.interactable = Db.Cells.TrialStatus.Value == TrialStatus.NotStarted;
            var text = startTrial.GetComponentInChildren<TMP_Text>();
            text.text = Db.Cells.TrialStatus.Value switch
            {
                TrialStatus.Active => "PRO Trial Active",
                TrialStatus.Expired => "PRO Trial Expired",
                _ => "Start 14 day PRO trial"
            };
        }
    }
}
