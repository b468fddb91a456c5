// Stand-in for the engine's in-app purchasing (UnityEngine.Purchasing): the store knows the
// products it was initialised with, prices them from its catalogue (store_catalogue.json beside
// this file: each product id's local price) and answers every purchase unpaid. Only a test's own
// call (ApproveNextPurchaseForTest) makes the next purchase go through.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum InitializationFailureReason { }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum PurchaseProcessingResult { Complete }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IExtensionProvider { }

    public class ProductDefinition
    {
        public string id;
    }

    public class ProductMetadata
    {
        public string localizedPriceString = "";
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata = new ProductMetadata();
        /// <summary>
        /// Every product is always purchasable here, while the real store sets this from its own
        /// data.
        /// </summary>
        public bool availableToPurchase = true;
        public string transactionID;
        public string receipt;
    }

    public class ProductCollection
    {
        internal readonly List<Product> products = new List<Product>();
        public Product WithID(string id) { return products.FirstOrDefault(p => p.definition.id == id); }
        public Product[] all { get { return products.ToArray(); } }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.Add(new ProductDefinition { id = id });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        static int approved;

        // the store's catalogue: each product id's local price (the native plug-in's store reads it too)
        internal static readonly Dictionary<string, string> Catalogue = new Dictionary<string, string>(JsonSerializer.Deserialize<Dictionary<string, string>>(
            File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "stubs", "UnityEngine", "store_catalogue.json"))), StringComparer.OrdinalIgnoreCase);

        // tests only: the billing service pays for the next purchase
        public static void ApproveNextPurchaseForTest() { approved++; }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener);
            foreach (ProductDefinition d in builder.definitions)
                store.products.products.Add(new Product { definition = d, metadata = new ProductMetadata { localizedPriceString = Catalogue.GetValueOrDefault(d.id, "") } });
            // Initialisation always succeeds in this stub, one posted call later. The real service
            // can report failure instead.
            Engine.Post(() => listener.OnInitialized(store, store));
        }

        class Store : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;
            readonly ProductCollection collection = new ProductCollection();
            public Store(IStoreListener listener) { this.listener = listener; }
            public ProductCollection products { get { return collection; } }
            public void InitiatePurchase(Product product)
            {
                if (approved == 0)
                {
                    Engine.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
                    return;
                }
                approved--;
                // The transaction id comes from the frame count and the receipt is built locally
                // in a fixed shape. Real receipts come from the store.
                product.transactionID = "T" + Engine.FrameCount;
                product.receipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + product.definition.id + "\"}";
                Engine.Post(() => listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product }));
            }
        }
    }
}
