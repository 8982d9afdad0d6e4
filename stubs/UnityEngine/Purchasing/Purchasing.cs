// Stands in for Unity IAP (UnityEngine.Purchasing): the store billing the game buys through. Initialising gives the products
// of the catalogue (IAPProductCatalog.json beside this file, standing for the store's console, with its prices). Every purchase
// fails as unpaid (payment declined) unless a test's own call approves one (UnityPurchasing.ApproveNextPayment, stand-in only).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseProcessingResult { Complete, Pending }

    public class ProductDefinition { public string id { get; internal set; } }
    public class ProductMetadata
    {
        public decimal localizedPrice { get; internal set; }
        public string localizedPriceString { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
    }
    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }
    public class PurchaseEventArgs { public Product purchasedProduct { get; internal set; } }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }
    public interface IStoreExtension { }
    public interface IAmazonExtensions : IStoreExtension { string amazonUserId { get; } }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }
        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class ProductCatalogItem { public string id; public ProductType type; }
    /// <summary>The catalogue of products the game sells, as edited in Unity IAP's catalogue window.</summary>
    public class ProductCatalog
    {
        public readonly List<ProductCatalogItem> allProducts = new List<ProductCatalogItem>();
        public static ProductCatalog LoadDefaultCatalog()
        {
            var catalog = new ProductCatalog();
            foreach (JsonElement p in UnityPurchasing.Console().EnumerateArray())
                catalog.allProducts.Add(new ProductCatalogItem { id = p.GetProperty("id").GetString(), type = Enum.Parse<ProductType>(p.GetProperty("type").GetString()) });
            return catalog;
        }
    }

    public interface IPurchasingModule { }
    public class StandardPurchasingModule : IPurchasingModule { public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); } }
    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }
        /// <summary>
        /// The product type is dropped here, while Unity IAP keeps it in the definition.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type) { products.Add(new ProductDefinition { id = id }); return this; }
    }

    public static class UnityPurchasing
    {
        /// <summary>Stand-in only: the store the device buys from ("GooglePlay" or "AmazonApps").</summary>
        public static string AppStore = "GooglePlay";
        static readonly HashSet<string> _approved = new HashSet<string>();
        static int _orders;

        static UnityPurchasing() { Engine.Resetting += () => { _approved.Clear(); AppStore = "GooglePlay"; }; }

        /// <summary>Stand-in only: the user pays for the next purchase of this product.</summary>
        public static void ApproveNextPayment(string productId) { _approved.Add(productId); }

        internal static JsonElement Console()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "UnityEngine", "Purchasing", "IAPProductCatalog.json");
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path))) return doc.RootElement.GetProperty("products").Clone();
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var prices = Console().EnumerateArray().ToDictionary(p => p.GetProperty("id").GetString());
            var store = new Store(listener)
            {
                products = new ProductCollection
                {
                    all = builder.products.Where(d => prices.ContainsKey(d.id)).Select(d => new Product
                    {
                        definition = d,
                        metadata = new ProductMetadata
                        {
                            localizedPrice = prices[d.id].GetProperty("price").GetDecimal(),
                            localizedPriceString = prices[d.id].GetProperty("priceString").GetString(),
                            isoCurrencyCode = prices[d.id].GetProperty("currency").GetString()
                        }
                    }).ToArray()
                }
            };
            Engine.NextFrame(() =>
            {
                if (store.products.all.Length == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(store, store);
            });
        }

        class Store : IStoreController, IExtensionProvider, IAmazonExtensions
        {
            readonly IStoreListener _listener;
            public Store(IStoreListener listener) { _listener = listener; }
            public ProductCollection products { get; set; }
            /// <summary>
            /// This is a fixed value here; Unity IAP gives the signed-in Amazon user's ID.
            /// </summary>
            public string amazonUserId { get { return "amzn1.account.STANDIN"; } }
            public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }
            public void ConfirmPendingPurchase(Product product) { }

            public void InitiatePurchase(string productId)
            {
                Product product = products.WithID(productId);
                Engine.NextFrame(() =>
                {
                    if (product == null) { _listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable); return; }
                    if (!_approved.Remove(productId)) { _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                    string order = "GPA.0000-" + (++_orders).ToString("D4");
                    string payload;
                    if (AppStore == "AmazonApps") payload = JsonSerializer.Serialize(new { receiptId = order, userId = amazonUserId });
                    else
                    {
                        string json = JsonSerializer.Serialize(new { orderId = order, packageName = Application.bundleIdentifier, productId, purchaseState = 0, purchaseToken = Guid.NewGuid().ToString("N") });
                        // The signature is only a Base64 SHA-256 hash of json, not the store's RSA
                        // signature, so Unity IAP's receipt validation would reject it.
                        payload = JsonSerializer.Serialize(new { json, signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(json))) });
                    }
                    product.transactionID = order;
                    product.receipt = JsonSerializer.Serialize(new { Store = AppStore, TransactionID = order, Payload = payload });
                    // The returned Complete or Pending is ignored, and ConfirmPendingPurchase does
                    // nothing. In Unity IAP, a purchase left Pending is delivered again at later
                    // initialisations until it is confirmed.
                    _listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                });
            }
        }
    }
}
