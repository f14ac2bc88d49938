// Stands in for Unity IAP (UnityEngine.Purchasing and .Extension): a billing stand-in that answers unpaid.
// Initialization succeeds with the configured products and no receipts; every purchase fails as declined
// and restores find nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public enum AppStore
    {
        GooglePlay,
        AppleAppStore
    }

    public enum ProductType
    {
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }

    public enum PurchaseFailureReason
    {
        ProductUnavailable,
        PaymentDeclined
    }

    /// <summary>
    /// A product id added twice gives two entries here, since this class keeps reference equality;
    /// Unity IAP's ProductDefinition compares by id, so its set keeps one.
    /// </summary>
    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; }
        public ProductType type { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition) => this.definition = definition;

        public ProductDefinition definition { get; }
        public string receipt { get; }
        public bool hasReceipt => !string.IsNullOrEmpty(receipt);
    }

    public class ProductCollection
    {
        private readonly Product[] _products;

        internal ProductCollection(IEnumerable<Product> products) => _products = products.ToArray();

        public Product[] all => _products;

        public Product WithID(string id) => _products.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IDetailedStoreListener : IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error, string message);
        void OnPurchaseFailed(Product product, PurchaseFailureDescription failureDescription);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool, string> callback);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private StandardPurchasingModule()
        {
        }

        /// <summary>
        /// The store argument is ignored in this stub; Unity IAP's module uses it to choose the
        /// store.
        /// </summary>
        public static StandardPurchasingModule Instance(AppStore store) => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        public HashSet<ProductDefinition> products { get; } = new HashSet<ProductDefinition>();

        /// <summary>
        /// The modules are ignored here; Unity IAP's builder takes its stores from them.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) =>
            new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Calls the listener before returning in this stub; Unity IAP reports initialization
        /// later, asynchronously.
        /// </summary>
        public static void Initialize(IDetailedStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable, "No products configured");
                return;
            }

            var store = new StandInStore(listener, builder.products);
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>
    /// The store behind UnityPurchasing. It answers unpaid: every purchase is declined.
    /// </summary>
    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IDetailedStoreListener _listener;

        internal StandInStore(IDetailedStoreListener listener, IEnumerable<ProductDefinition> definitions)
        {
            _listener = listener;
            products = new ProductCollection(definitions.Select(d => new Product(d)));
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(string productId)
        {
            var product = products.WithID(productId);
            if (product == null)
            {
                _listener.OnPurchaseFailed(null, new PurchaseFailureDescription(productId,
                    PurchaseFailureReason.ProductUnavailable, "Unknown product " + productId));
                return;
            }

            _listener.OnPurchaseFailed(product, new PurchaseFailureDescription(productId,
                PurchaseFailureReason.PaymentDeclined, "Payment declined"));
        }

        public T GetExtension<T>() where T : IStoreExtension => (T) (IStoreExtension) this;

        public void RestoreTransactions(Action<bool, string> callback)
        {
            callback(false, "No purchases to restore");
        }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public class PurchaseFailureDescription
    {
        public PurchaseFailureDescription(string productId, PurchaseFailureReason reason, string message)
        {
            this.productId = productId;
            this.reason = reason;
            this.message = message;
        }

        public string productId { get; }
        public PurchaseFailureReason reason { get; }
        public string message { get; }
    }
}
