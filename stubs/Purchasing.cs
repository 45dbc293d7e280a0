// Stand-in for Unity IAP: a local store that declines payment unless a test sets UnityPurchasing.TestStorePays.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine.Purchasing.Security {
    internal static class Placeholder { }
}

namespace UnityEngine.Purchasing {
    public enum FakeStoreUIMode { StandardUser }
    public enum ProductType { NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable,
        UserCancelled, PaymentDeclined }
    public enum InitializationFailureReason { PurchasingUnavailable }

    public class StandardPurchasingModule {
        public FakeStoreUIMode useFakeStoreUIMode;
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class IDs { public void Add(string id, string store) { } }

    public class ConfigurationBuilder {
        internal readonly ProductCollection products = new ProductCollection();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
        public void AddProduct(string id, ProductType type) { AddProduct(id, type, null); }
        public void AddProduct(string id, ProductType type, IDs ids) {
            // The IDs argument is ignored, and the store-specific ID is always the plain ID,
            // unlike Unity IAP, which maps each store's own product ID.
            products.all.Add(new Product { definition = new ProductDefinition { id = id, storeSpecificId = id, type = type } });
        }
    }

    public class StoreID { public string id, store; }
    public class ProductCatalogItem { public string id; public ProductType type; public List<StoreID> allStoreIDs; }

    public class ProductCatalog {
        public List<ProductCatalogItem> allProducts;
        public static ProductCatalog LoadDefaultCatalog() {
            var opts = new JsonSerializerOptions { IncludeFields = true };
            opts.Converters.Add(new JsonStringEnumConverter());
            // Reads the catalog from a JSON file beside the executable; Unity IAP loads it from
            // the project's resources.
            var json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "IAPProductCatalog.json"));
            return JsonSerializer.Deserialize<ProductCatalog>(json, opts);
        }
    }

    public class ProductDefinition { public string id, storeSpecificId; public ProductType type; }
    public class Product { public ProductDefinition definition; public bool availableToPurchase = true; }
    public class PurchaseEventArgs { }

    public class ProductCollection {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
    }

    public interface IStoreListener {
        void OnInitialized(IStoreController c, IExtensionProvider e);
        void OnInitializeFailed(InitializationFailureReason r);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product p, PurchaseFailureReason r);
    }
    public interface IStoreController { ProductCollection products { get; } void InitiatePurchase(Product p); }
    public interface IStoreExtension { }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> done); }

    public static class UnityPurchasing {
        public static readonly List<string> Calls = new List<string>();
        public static bool TestStorePays; // only a test sets it

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
            Calls.Add("Initialize " + builder.products.all.Count + " products");
            var store = new Store { listener = listener, products = builder.products };
            // Here OnInitialized runs at once, inside Initialize; Unity IAP calls it later, after
            // reaching the store.
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions {
            public IStoreListener listener;
            readonly Dictionary<string, Product> owned = new Dictionary<string, Product>();
            public ProductCollection products { get; set; }
            public T GetExtension<T>() where T : IStoreExtension { return this is T t ? t : default(T); }

            // The store answers a second later, as a store's dialog would.
            public void InitiatePurchase(Product p) { Engine.later.Add((Engine.time + 1, () => Purchase(p))); }
            public void RestoreTransactions(Action<bool> done) { Engine.later.Add((Engine.time + 1, () => Restore(done))); }

            void Purchase(Product p) {
                if (!TestStorePays) {
                    Calls.Add("InitiatePurchase " + p.definition.id + " PaymentDeclined");
                    listener.OnPurchaseFailed(p, PurchaseFailureReason.PaymentDeclined);
                } else {
                    owned[p.definition.id] = p;
                    Calls.Add("InitiatePurchase " + p.definition.id + " paid, " + listener.ProcessPurchase(new PurchaseEventArgs()));
                }
            }

            void Restore(Action<bool> done) {
                Calls.Add("RestoreTransactions " + (TestStorePays ? "true, owned: " + string.Join(",", owned.Keys) : "false"));
                // ProcessPurchase gets an empty PurchaseEventArgs with no product, unlike Unity
                // IAP, which passes the restored product.
                if (TestStorePays) foreach (var p in new List<Product>(owned.Values)) listener.ProcessPurchase(new PurchaseEventArgs());
                done(TestStorePays);
            }
        }
    }
}
