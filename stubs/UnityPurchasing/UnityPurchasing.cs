// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing service answering on the next frame from its own listing; a purchase fails as unpaid unless a test's own call makes it pay.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable, NonConsumable
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable, NoProductsAvailable, AppNotKnown
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
    }

    public enum PurchaseProcessingResult
    {
        Complete, Pending
    }

    public class ProductDefinition
    {
        public string id;
        public ProductType type;
    }

    public class ProductMetadata
    {
        public string localizedPriceString;
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public class ProductCollection
    {
        internal List<Product> all = new List<Product>();

        public Product WithID(string id)
        {
            return all.Find(p => p.definition.id == id);
        }
    }

    public class ConfigurationBuilder
    {
        internal Dictionary<string, ProductType> products = new Dictionary<string, ProductType>();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products[id] = type;
            return this;
        }
    }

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
    }

    /// <summary>The store's extensions: here only the restore of owned products.</summary>
    public interface IExtensionProvider
    {
        /// <summary>
        /// Restoring sits on the provider itself here; in Unity IAP it is reached through a store
        /// extension, such as the Apple one, obtained with GetExtension.
        /// </summary>
        void RestoreTransactions(Action<bool> callback);
    }

    public static class UnityPurchasing
    {
        static Dictionary<string, string> listing = new Dictionary<string, string>
        {
            { "com.moonlight.cube.iap.noads", "$2.99" },
            { "com.moonlight.cube.iap.20diamonds", "$0.99" },
            { "com.moonlight.cube.iap.55diamonds", "$1.99" },
            { "com.moonlight.cube.iap.155diamonds", "$4.99" },
            { "com.moonlight.cube.iap.240diamonds", "$9.99" },
            { "com.moonlight.cube.iap.625diamonds", "$19.99" },
            { "com.moonlight.cube.iap.1300diamonds", "$49.99" }
        };
        internal static HashSet<string> owned = new HashSet<string>();
        internal static HashSet<string> paying = new HashSet<string>();
        static StoreRunner runner;

        /// <summary>Fails with NoProductsAvailable when a product is not in the listing.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Later(() =>
            {
                Store store = new Store { listener = listener };
                foreach (KeyValuePair<string, ProductType> product in builder.products)
                {
                    // A single product missing from the listing fails the whole start; Unity IAP
                    // fails with NoProductsAvailable only when none of the products is available.
                    if (!listing.ContainsKey(product.Key))
                    {
                        Debug.Log("[Store] not in the listing: " + product.Key);
                        listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                        return;
                    }
                    store.products.all.Add(new Product
                    {
                        definition = new ProductDefinition { id = product.Key, type = product.Value },
                        metadata = new ProductMetadata { localizedPriceString = listing[product.Key] }
                    });
                }
                listener.OnInitialized(store, store);
            });
        }

        /// <summary>
        /// FOR TESTS ONLY: no start, setting or class of the game calls it. The next purchase of
        /// the product pays, and the product is owned from then on.
        /// </summary>
        public static void PayNextPurchaseForTests(string productId)
        {
            paying.Add(productId);
        }

        internal static void Later(Action action)
        {
            if (!runner)
                runner = new GameObject("[Store]").AddComponent<StoreRunner>();
            runner.StartCoroutine(NextFrame(action));
        }

        static IEnumerator NextFrame(Action action)
        {
            yield return null;
            action();
        }
    }

    class StoreRunner : MonoBehaviour
    {
    }

    class Store : IStoreController, IExtensionProvider
    {
        internal IStoreListener listener;

        public ProductCollection products { get; } = new ProductCollection();

        public void InitiatePurchase(string productId)
        {
            UnityPurchasing.Later(() =>
            {
                Product product = products.WithID(productId);
                bool paid = product != null && UnityPurchasing.paying.Remove(productId);
                Debug.Log("[Store] purchase of " + productId + (paid ? " paid" : " not paid"));
                if (product == null)
                    listener.OnPurchaseFailed(new Product { definition = new ProductDefinition { id = productId } }, PurchaseFailureReason.ProductUnavailable);
                else if (!paid)
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                else
                {
                    if (product.definition.type == ProductType.NonConsumable)
                        UnityPurchasing.owned.Add(productId);
                    // The listener's answer is ignored, so a Pending result is never delivered
                    // again; Unity IAP keeps a pending purchase and redelivers it until it is
                    // confirmed.
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                }
            });
        }

        /// <summary>Each owned product comes back as a purchase.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            UnityPurchasing.Later(() =>
            {
                foreach (Product product in products.all.FindAll(p => UnityPurchasing.owned.Contains(p.definition.id)))
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                // The callback always gets true here; Unity IAP passes false when the restore
                // fails.
                callback?.Invoke(true);
            });
        }
    }
}
