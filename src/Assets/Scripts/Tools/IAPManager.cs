/*
 * Registers one non-consumable ad-removal product and three consumable coin packs with Unity IAP,
 * and starts asynchronous store initialization on wake. On success the controller and extensions
 * are kept and localized coin prices are sent to StoreScreen; on failure, initialization is
 * retried a limited number of times. A purchase logs an analytics event, then starts a store
 * purchase only if the controller exists. Results come back through ProcessPurchase or
 * OnPurchaseFailed, and both report to onPurchase.
 */
using Assets.Scripts.UI;
using System;
using System.Collections.Generic;
using TabTale.Plugins.PSDK;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Assets.Scripts.Tools

{
    public class IAPManager : Singleton<IAPManager>, IStoreListener
    {
        private IStoreController controller;
        private IExtensionProvider extensions;

        private const string noAdsProductId = "com.norsano.pigpile.noads";

        public const string smallPackOfCoins = "com.norsano.pigpile.heap.coins";

        public const string mediumPackOfCoins = "com.norsano.pigpile.bag.coins";

        public const string bigPackOfCoins = "com.norsano.pigpile.chest.coins";

        /// <summary>
        /// Receives true and the product ID from ProcessPurchase, or false and the ID from
        /// OnPurchaseFailed.
        /// </summary>
        public Action<bool, string> onPurchase;

        private PsdkWrapper psdkWrapper;
        int initializeTries;

        private void Awake()
        {
            psdkWrapper = PsdkWrapper.Instance;

            InitIapPurchases();
        }

        public void InitIapPurchases()
        {
            // Only OnInitialized sets both fields, so calls do nothing once the store is ready;
            // until then each call starts a new initialization.
            if (controller != null && extensions != null)
                return;

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            // The first argument is the cross-store product ID used by the constants, and the IDs
            // entry replaces it with a different ID on Google Play only.
            builder.AddProduct(noAdsProductId,
            ProductType.NonConsumable, new IDs()
            {
                {"com.norsano.piggy.pile.noads", "GooglePlay"}
            });

            builder.AddProduct(smallPackOfCoins,
            ProductType.Consumable, new IDs()
            {
                {"com.norsano.piggy.pile.heap.coins", "GooglePlay"}
            }
        );
            builder.AddProduct(mediumPackOfCoins,
            ProductType.Consumable, new IDs()
            {
                {"com.norsano.piggy.pile.bag.coins", "GooglePlay"}
            }
        );
            builder.AddProduct(bigPackOfCoins,
            ProductType.Consumable, new IDs()
            {
                {"com.norsano.piggy.pile.chest.coins", "GooglePlay"}
            }
        );
            UnityPurchasing.Initialize(this, builder);
        }

        #region INTERFACE_IMPLEMENTATION

        #region IS_STORE_LISTENER

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            this.controller = controller;
            this.extensions = extensions;
            // Prices come from store metadata, so the store screen gets localized prices only
            // after initialization succeeds.
            StoreScreen.Instance.SetRealCostOfCoins(smallPackOfCoins, GetProductPrice(controller.products.WithID(smallPackOfCoins)));
            StoreScreen.Instance.SetRealCostOfCoins(mediumPackOfCoins, GetProductPrice(controller.products.WithID(mediumPackOfCoins)));
            StoreScreen.Instance.SetRealCostOfCoins(bigPackOfCoins, GetProductPrice(controller.products.WithID(bigPackOfCoins)));
        }

        private static string GetProductPrice(Product product)
        {
            // For example, a localized price of 0.99 with currency code USD becomes "0.99 USD".
            return string.Format("{0} {1}", product.metadata.localizedPrice, product.metadata.isoCurrencyCode);
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // The counter starts at 0 and each retry raises it, so at most ten retries follow the
            // first failure.
            if (initializeTries < 10)
            {
                initializeTries++;
                InitIapPurchases();
            }
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            // This reports the cross-store product ID that matches the constants, while the
            // analytics event and purchase report below use the store-specific ID.
            onPurchase(true, e.purchasedProduct.definition.id);

            // Only the ad-removal product disables ads here; this method does nothing else
            // specific to coin packs.
            if (e.purchasedProduct.definition.id.Equals(noAdsProductId, StringComparison.Ordinal))
                PsdkSingleton<PsdkWrapper>.Instance.DisableAdsPermanently();

            PurchaseEventCompleted(e.purchasedProduct.definition.storeSpecificId, e.purchasedProduct.metadata.localizedPrice.ToString());
            psdkWrapper.ReportPurchase(e.purchasedProduct.metadata.localizedPrice.ToString(), e.purchasedProduct.metadata.isoCurrencyCode, e.purchasedProduct.definition.storeSpecificId);

            // We return Complete, informing IAP that the processing on our side is done 
            // and the transaction can be closed.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            onPurchase(false, i.definition.id);
        }

        #endregion //IS_STORE_LISTENER

        #endregion //INTERFACE_IMPLEMENTATION

        public bool PurchaseNoAds()
        {
            // The event is logged before the readiness check, so it is recorded even when false is
            // returned.
            PurchaseEvent(noAdsProductId);
            InitIapPurchases();
            // Initialization finishes through the OnInitialized callback, so while the store is
            // not ready this returns false without starting a purchase.
            if (controller == null)
                return false;

            controller.InitiatePurchase(noAdsProductId);
            return true;
        }

        public bool Purchase(string productId)
        {
            PurchaseEvent(productId);
            InitIapPurchases();
            if (controller == null)
                return false;

            controller.InitiatePurchase(productId);
            return true;
        }

        public void RestoreIAP(Action<bool> onRestore)
        {
            // This uses the Apple extension through the extensions field, which only OnInitialized
            // sets, so it needs a completed initialization.
            extensions.GetExtension<IAppleExtensions>().RestoreTransactions(onRestore);
        }

        private void PurchaseEvent(string itemId)
        {
            var param = new Dictionary<string, object>
            {
                { "game_time", PsdkWrapper.GetTimeForLogEvents() / 60 },
                { "item_id", itemId }
            };
            PsdkWrapper.Instance.LogEvent("iap_purchase", param);
        }

        private void PurchaseEventCompleted(string itemId, string price)
        {
            var param = new Dictionary<string, object>
            {
                { "game_time", PsdkWrapper.GetTimeForLogEvents() / 60 },
                { "item_id", itemId }
            };
            // Logs under a separate event name, keyed by the store-specific ID that
            // ProcessPurchase passes in.
            PsdkWrapper.Instance.LogEvent("iap_purchase_completed", param);
        }
    }
}
