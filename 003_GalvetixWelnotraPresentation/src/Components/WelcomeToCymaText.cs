/*
 * Keeps a welcome label in step with the stored PRO flag, subscribing in Start and unsubscribing
 * in OnDestroy.
 */
using System;
using Galvetix.Welnotra.App.Cells;
using TMPro;
using UniRx;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Components
{
    public class WelcomeToCymaText : MonoBehaviour
    {
        [SerializeField]
        private string message = "Welcome to CYMASPHERE {version} Edition";
        [SerializeField]
        private TMP_Text welcomeMessage;

        public void Start()
        {
            Db.Cells.Pro.Subscribe(OnProChanged);
        }

        void OnDestroy()
        {
            Db.Cells.Pro.Unsubscribe(OnProChanged);
        }

        private void OnProChanged()
        {
            bool isPro = Db.Cells.Pro.Value;
            // The {version} placeholder in message becomes PRO or FREE; a message without it is
            // shown unchanged.
            welcomeMessage.text = message.Replace("{version}", isPro ? "PRO" : "FREE");
        }
    }
}
