/*
 * Runs in-app purchasing on mobile: on Start it initializes Unity Services, loads a product
 * catalog resource, registers its products and hands itself to UnityPurchasing as the store
 * listener. Unity IAP then calls back into OnInitialized or OnInitializeFailed, and later into
 * ProcessPurchase or OnPurchaseFailed. Purchases and restores are started through static methods
 * that do nothing until the static _initialized flag is set. Every outcome, success or failure, is
 * reported through the static PurchaseProcessedEvent. Receipts, both new ones and those already
 * held at startup, are posted to CymasphereServer, followed by a pro-status update.
 */
using System.Linq;
using System.Threading.Tasks;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Logging;
using Galvetix.Welnotra.Presentation.Server;
using RSG;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using Unity.Services.Core;

namespace Galvetix.Welnotra.Presentation.IAP {
    public class IAPManager : PersistentGameObjectSingleton<IAPManager>, IDetailedStoreListener {
        /// <summary>
        /// _initialized becomes true only when OnInitialized has finished, including any receipt
        /// upload; _initializing makes a second Initialize return at once while one is in flight.
        /// </summary>
        private static bool _initialized;
        private static bool _initializing;

        /// <summary>
        /// Set in OnInitialized; the purchase methods use it only after the _initialized check.
        /// </summary>
        private static IStoreController StoreController { get; set; }
        private static IExtensionProvider ExtensionProvider { get; set; }

        private static event System.Action InitializedEvent;

        /// <summary>
        /// Raised with true when a purchase's receipt reached the server and pro status was
        /// updated, or when a restore succeeded; raised with false on a purchase, server or restore
        /// failure.
        /// </summary>
        public static event System.Action<bool> PurchaseProcessedEvent;

        /// <summary>
        /// The store product id for the annual plan differs between iOS and other platforms, and it
        /// has to match an id registered from the catalog in LoadCatalogOnCompleted.
        /// </summary>
        private static string AnnualId {
            get {
                return Platform.iOS
                    ? "com.galvetix.cymasphere.pro.annual"
                    : "annual";
            }
        }

        private static string MonthlyId {
            get {
                return Platform.iOS
                    ? "com.galvetix.cymasphere.pro.monthly"
                    : "monthly";
            }
        }

        /// <summary>
        /// This is async void so Unity can call it, which means no caller observes its exceptions;
        /// they are caught and logged here. Non-mobile platforms never initialize, so their
        /// purchase calls always stop at the _initialized check.
        /// </summary>
        private async void Start() {
            if (!Platform.Mobile) {
                return;
            }

            try {
                await Initialize();
            }
            catch (System.Exception e) {
                Debug.LogWarning(e);
            }
        }

        /// <summary>
        /// This only starts the sequence and returns once the catalog load is requested;
        /// initialization finishes later in LoadCatalogOnCompleted and the UnityPurchasing
        /// callbacks.
        /// </summary>
        private async Task Initialize() {
            if (_initialized || _initializing) {
                return;
            }

            _initializing = true;

            try {
                await UnityServices.InitializeAsync(new InitializationOptions());
                var resRequest = Resources.LoadAsync<TextAsset>("IAPProductCatalog");
                resRequest.completed += LoadCatalogOnCompleted;
            }
            catch (System.Exception e) {
                Juce4Unity.ThreadManager.RunOnMainThread(() => LogBoth(e));
            }
        }

        private void LoadCatalogOnCompleted(AsyncOperation op) {
            // The catalog TextAsset is parsed as a ProductCatalog, and each entry in
            // allValidProducts is registered with its id and type.
            var catalog = JsonUtility.FromJson<ProductCatalog>(((TextAsset) ((ResourceRequest) op).asset).text);
            var builder = ConfigurationBuilder.Instance(
                StandardPurchasingModule.Instance(Platform.iOS ? AppStore.AppleAppStore : AppStore.GooglePlay)
            );
            
            foreach (var item in catalog.allValidProducts) {
                builder.AddProduct(item.id, item.type);
            }

            // Passing this object as the listener means Unity IAP reports the result to
            // OnInitialized or to one of the OnInitializeFailed overloads.
            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// Both overloads reset the flags and call Initialize again right away, which repeats the
        /// whole sequence; the returned task is not awaited.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error) {
            LogBoth($"Unable to initialize IAP: {error}");
            _initialized = false;
            _initializing = false;
            Initialize();
        }

        public void OnInitializeFailed(InitializationFailureReason error, string message) {
            LogBoth($"Unable to initialize IAP: {error} | {message}");
            _initialized = false;
            _initializing = false;
            Initialize();
        }

        /// <summary>
        /// Starts the server upload and returns Complete at once without waiting for it. The
        /// outcome arrives later, on the main thread, through PurchaseProcessedEvent: false if
        /// posting the receipt or updating pro status fails.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchase) {
            LogBoth("Processing Purchase");

            CymasphereServer.Instance.PostIAPReceipt(purchase.purchasedProduct.receipt)
                .Then(CymasphereServer.Instance.UpdateProStatus)
                .ThenOnMainThread(() => PurchaseProcessedEvent?.Invoke(true))
                .CatchOnMainThread(e => {
                    LogBoth(e);
                    PurchaseProcessedEvent?.Invoke(false);
                });

            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
            LogBoth($"Purchase failed: {failureReason}");
            PurchaseProcessedEvent?.Invoke(false);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
            StoreController = controller;
            ExtensionProvider = extensions;

            // Products that already hold a receipt are posted in parallel before initialization
            // counts as done. The Finally block marks it done even if an upload or the status
            // update fails.
            if (controller.products.all.Any(p => p.hasReceipt)) {
                Promise.All(controller.products.all
                    .Where(product => product.hasReceipt)
                    .Select(product => CymasphereServer.Instance.PostIAPReceipt(product.receipt)))
                    .Then(CymasphereServer.Instance.UpdateProStatus)
                    .CatchOnMainThread(LogBoth)
                    .FinallyOnMainThread(() => {
                        LogBoth("IAP Initialized.");
                        _initialized = true;
                        InitializedEvent?.Invoke();
                    });
            }
            else {
                LogBoth("IAP Initialized.");
                _initialized = true;
                InitializedEvent?.Invoke();
            }

            // This is cleared synchronously, so while receipts are still being posted both flags
            // are false until the Finally block runs.
            _initializing = false;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureDescription failureDescription) {
            LogBoth($"Purchase failed: {failureDescription.reason}");
            PurchaseProcessedEvent?.Invoke(false);
        }

        /// <summary>
        /// Subscribes the listener and, if initialization has already finished, also calls it at
        /// once, so it runs whether it is added before or after initialization.
        /// </summary>
        public static void AddInitListener(System.Action value) {
            InitializedEvent += value;
            
            if (_initialized) {
                value();
            }
        }

        /// <summary>
        /// Only opens the store's purchase flow; the result comes back through ProcessPurchase or
        /// OnPurchaseFailed. Before initialization it only logs, and PurchaseProcessedEvent is not
        /// raised.
        /// </summary>
        public static void PurchaseAnnual() {
            if (!_initialized) {
                LogBoth("IAP has not initialized yet! Please wait.");
                return;
            }

            LogBoth("Initiating Annual Purchase");
            StoreController.InitiatePurchase(AnnualId);
        }

        public static void PurchaseMonthly() {
            if (!_initialized) {
                LogBoth("IAP has not initialized yet! Please wait.");
                return;
            }

            LogBoth("Initiating Monthly Purchase");
            StoreController.InitiatePurchase(MonthlyId);
        }

        /// <summary>
        /// Uses the Apple extension's transaction restore. Restored purchases come back through
        /// ProcessPurchase, and this callback only reports whether the restore itself succeeded.
        /// </summary>
        public static void RestorePurchases() {
            if (!_initialized) {
                LogBoth("IAP has not initialized yet! Please wait.");
                return;
            }
            
            ExtensionProvider?.GetExtension<IAppleExtensions>().RestoreTransactions((result, err) => {
                if (!result) {
                    Debug.LogWarning("Unable to restore purchases: " + err);
                    PersistentGameObjectSingleton<CLogger>.Instance.LogWarning("Unable to restore purchases");
                    PurchaseProcessedEvent?.Invoke(false);
                    return;
                }
                
                PurchaseProcessedEvent?.Invoke(true);
            });
        }

        /// <summary>
        /// Both overloads write the warning to the Unity console and to the CLogger singleton.
        /// </summary>
        private void LogBoth(System.Exception e) {
            Debug.LogWarning(e);
            PersistentGameObjectSingleton<CLogger>.Instance.LogWarning(e);
        }

        private static void LogBoth(string e) {
            Debug.LogWarning(e);
            PersistentGameObjectSingleton<CLogger>.Instance.LogWarning(e);
        }
    }
}
