// Stands in for Unity IAP (UnityEngine.Purchasing): the configuration builder and the store. The store answers unpaid:
// it initializes with the builder's products at placeholder prices and declines every purchase, unless a test's own
// call sets UnityPurchasing.ApprovePurchasesForTests. Its steps are logged as "[billing] ..." lines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    /// <summary>Store-specific ids of a product, filled by a collection initializer: { storeId, storeName }.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> byStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (var store in stores)
                byStore[store] = id;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => byStore.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        /// <summary>The stand-in is no particular store, so the store-specific id is the product id.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.Add(new ProductDefinition(id, id));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Set only by a test's own call: purchases then go through ProcessPurchase as paid.</summary>
        public static bool ApprovePurchasesForTests;

        /// <summary>
        /// OnInitialized follows one frame later when the listener is an active MonoBehaviour (the real store answers
        /// asynchronously), otherwise at once. Prices are placeholders: 0.99, 1.99, ... USD in the builder's order.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = new Product[builder.products.Count];
            for (int i = 0; i < products.Length; i++)
                products[i] = new Product(builder.products[i], new ProductMetadata(0.99m + i, "USD"));
            var store = new Store(listener, new ProductCollection(products));
            Debug.Log($"[billing] initialize {products.Length} products");

            var behaviour = listener as MonoBehaviour;
            if (behaviour != null && behaviour.gameObject.activeInHierarchy)
                behaviour.StartCoroutine(InitializedNextFrame(listener, store));
            else
                listener.OnInitialized(store, store);
        }

        private static IEnumerator InitializedNextFrame(IStoreListener listener, Store store)
        {
            yield return null;
            listener.OnInitialized(store, store);
        }

        private class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener listener;

            public Store(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(string productId)
            {
                var product = products.WithID(productId);
                if (product == null)
                {
                    Debug.Log($"[billing] purchase {productId}: unknown product");
                    return;
                }

                if (ApprovePurchasesForTests)
                {
                    Debug.Log($"[billing] purchase {productId}: approved for a test ({product.metadata.localizedPrice.ToString(CultureInfo.InvariantCulture)} {product.metadata.isoCurrencyCode})");
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    Debug.Log($"[billing] purchase {productId}: declined (unpaid)");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            }

            public T GetExtension<T>() where T : IStoreExtension => this is T extension ? extension : default;

            public void RestoreTransactions(Action<bool> callback)
            {
                Debug.Log("[billing] restore transactions: nothing to restore");
                callback?.Invoke(false);
            }
        }
    }
}
