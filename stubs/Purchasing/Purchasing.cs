// Stand-in for Unity IAP and the store behind it (billing): products come from the builder with
// prices from catalog.json; it answers unpaid, so InitiatePurchase ends in OnPurchaseFailed
// (PaymentDeclined). Only a test's own call to ApproveNextPurchaseForTests makes the next purchase
// pay: the product then gets a Google-Play-style Unity receipt (a subscription's is kept in memory,
// for the next start in the same process) and ProcessPurchase runs. Apple's RestoreTransactions answers with nothing to restore.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public class IDs : IEnumerable
    {
        /// <summary>
        /// Store-specific IDs are dropped and the enumerator is empty, so storeSpecificId always
        /// equals id; in Unity IAP, IDs maps each store to its own product id.
        /// </summary>
        public void Add(string id, params string[] stores) { }
        public IEnumerator GetEnumerator() { yield break; }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal List<ProductDefinition> definitions = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            definitions.Add(new ProductDefinition { id = id, storeSpecificId = id, type = type });
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    public class ProductCollection
    {
        internal Product[] products;
        public Product[] all { get { return products; } }
        public Product WithID(string id) { return products.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public static class UnityPurchasing
    {
        static bool approveNext;
        static Dictionary<string, string> receipts = new Dictionary<string, string>();

        public static void ApproveNextPurchaseForTests() { approveNext = true; }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, builder.definitions);
            // OnInitialized runs synchronously inside Initialize, and OnInitializeFailed is never
            // called, even when no product is purchasable. Unity IAP reports initialization
            // asynchronously and fails with NoProductsAvailable when none is available.
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            IStoreListener listener;
            public ProductCollection products { get; private set; }

            public Store(IStoreListener listener, List<ProductDefinition> definitions)
            {
                this.listener = listener;
                var prices = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Purchasing", "catalog.json")));
                products = new ProductCollection
                {
                    products = definitions.Select(d => new Product
                    {
                        definition = d,
                        availableToPurchase = prices.ContainsKey(d.id),
                        metadata = new ProductMetadata { localizedPriceString = prices.ContainsKey(d.id) ? prices[d.id] : "-" },
                        receipt = receipts.GetValueOrDefault(d.id)
                    }).ToArray()
                };
            }

            public void InitiatePurchase(Product product)
            {
                // The purchase is answered within this call and availableToPurchase is never
                // checked. Unity IAP answers later and fails an unavailable product with
                // ProductUnavailable.
                if (!approveNext)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                approveNext = false;
                string order = "GPA." + Guid.NewGuid().ToString("N").Substring(0, 16);
                string json = JsonSerializer.Serialize(new Dictionary<string, object> {
                    { "orderId", order }, { "packageName", "com.fendania.superpadstiles" }, { "productId", product.definition.id },
                    { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }, { "purchaseState", 0 }, { "purchaseToken", Guid.NewGuid().ToString("N") } });
                string payload = JsonSerializer.Serialize(new Dictionary<string, string> { { "json", json }, { "signature", Convert.ToBase64String(Guid.NewGuid().ToByteArray()) } });
                product.receipt = JsonSerializer.Serialize(new Dictionary<string, string> { { "Store", "GooglePlay" }, { "TransactionID", order }, { "Payload", payload } });
                if (product.definition.type == ProductType.Subscription)
                    receipts[product.definition.id] = product.receipt;
                // A Pending result is never followed up here, whereas Unity IAP keeps the
                // transaction open until the app confirms it.
                if (listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product }) == PurchaseProcessingResult.Complete && product.definition.type == ProductType.Consumable)
                    product.receipt = null;
            }

            public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

            public void RestoreTransactions(Action<bool> callback) { callback(true); }
        }
    }
}
