/*
 * A purchase window that passes its buttons to IAPManager's static purchase and restore methods.
 * It shows a spinner while a request is pending and closes itself through CWindowManager when
 * IAPManager reports success. It listens to the static PurchaseProcessedEvent from Start until
 * OnDestroy, and its remaining three buttons open policy pages in the browser.
 */
using Galvetix.Welnotra.Presentation.Window;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.IAP {
    public class IAPWindow : MonoBehaviour {
        [SerializeField] private Button monthly;
        [SerializeField] private Button annual;
        [SerializeField] private Button restore;
        [SerializeField] private Button eula;
        [SerializeField] private Button privacy;
        [SerializeField] private Button refund;
        [SerializeField] private GameObject syncingDataSpinner;

        /// <summary>
        /// Set only by this window's own requests, so PurchaseProcessedEvent raised for requests
        /// started elsewhere is ignored. It is cleared on the first event that follows.
        /// </summary>
        private bool _purchasing;

        private void Start() {
            monthly.onClick.AddListener(PurchaseMonthly);
            annual.onClick.AddListener(PurchaseAnnual);
            restore.onClick.AddListener(RestorePurchases);
            eula.onClick.AddListener(ShowEULA);
            privacy.onClick.AddListener(ShowPrivacy);
            refund.onClick.AddListener(ShowRefund);
            IAPManager.PurchaseProcessedEvent += IAPManagerOnPurchaseProcessed;
        }

        private void OnDestroy() {
            // The event is static, so without unsubscribing it would keep calling a destroyed
            // window.
            IAPManager.PurchaseProcessedEvent -= IAPManagerOnPurchaseProcessed;
        }

        private void IAPManagerOnPurchaseProcessed(bool success) {
            if (_purchasing) {
                _purchasing = false;
                syncingDataSpinner.SetActive(false);

                if (success) {
                    // Only success closes the window; on failure the spinner is hidden and the
                    // window stays open.
                    CWindowManager.Instance.CloseWindow();
                }
            }
        }

        private void PurchaseAnnual() {
            _purchasing = true;
            syncingDataSpinner.SetActive(true);
            IAPManager.PurchaseAnnual();
        }

        private void PurchaseMonthly() {
            _purchasing = true;
            syncingDataSpinner.SetActive(true);
            IAPManager.PurchaseMonthly();
        }

        private void RestorePurchases() {
            _purchasing = true;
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
