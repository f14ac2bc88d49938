/*
 * A menu with the same purchase, restore and policy buttons as IAPWindow, wired only on mobile
 * platforms; elsewhere its buttons get no listeners. Its spinner stays visible from Start until
 * IAPManager reports initialization. It is shown again for each purchase or restore until
 * PurchaseProcessedEvent fires. Unlike IAPWindow it keeps no pending flag and never closes itself,
 * so any processed event, including one from another screen, hides the spinner.
 */
using Galvetix.Welnotra.App;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.IAP {
    public class PurchaseProMenu : MonoBehaviour {
        [SerializeField] private Button monthly;
        [SerializeField] private Button annual;
        [SerializeField] private Button restore;
        [SerializeField] private Button eula;
        [SerializeField] private Button privacy;
        [SerializeField] private Button refund;
        [SerializeField] private GameObject syncingDataSpinner;

        private void Start() {
            if (Platform.Mobile) {
                monthly.onClick.AddListener(PurchaseMonthly);
                annual.onClick.AddListener(PurchaseAnnual);
                eula.onClick.AddListener(ShowEULA);
                privacy.onClick.AddListener(ShowPrivacy);
                refund.onClick.AddListener(ShowRefund);
                restore.onClick.AddListener(RestorePurchases);
                
                syncingDataSpinner.SetActive(true);
                // AddInitListener calls OnIAPInitialized immediately if IAP is already
                // initialized, so the spinner does not stay on when this menu opens late.
                IAPManager.AddInitListener(OnIAPInitialized);
                IAPManager.PurchaseProcessedEvent += IAPManagerOnPurchaseProcessed;
            }
        }

        private void OnDestroy() {
            IAPManager.PurchaseProcessedEvent -= IAPManagerOnPurchaseProcessed;
        }

        /// <summary>
        /// The success flag is ignored, and the spinner is hidden either way.
        /// </summary>
        private void IAPManagerOnPurchaseProcessed(bool success) {
            syncingDataSpinner.SetActive(false);
        }

        private void OnIAPInitialized() {
            syncingDataSpinner.SetActive(false);
        }

        private void PurchaseAnnual() {
            syncingDataSpinner.SetActive(true);
            IAPManager.PurchaseAnnual();
        }

        private void PurchaseMonthly() {
            syncingDataSpinner.SetActive(true);
            IAPManager.PurchaseMonthly();
        }

        private void RestorePurchases() {
            syncingDataSpinner.SetActive(true);
            IAPManager.RestorePurchases();
        }

        private void ShowEULA() {
            Application.OpenURL("https://vendor.example/help/terms-of-service/eula");
        }

        private void ShowPrivacy() {
            Application.OpenURL("https://vendor.example/help/terms-of-service/privacy-policy");
        }

        private void ShowRefund() {
            Application.OpenURL("https://vendor.example/knowledge-base/refund-policy");
        }
    }
}
