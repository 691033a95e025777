/*
 * Runs the in-app coin store screen. Once game data loads, it shows the coin amounts for three
 * packs and for a rewarded video, and it accepts store prices pushed in from outside. Pack clicks
 * start purchases. A successful purchase, or a rewarded video finished while the store is the
 * current GUI state, credits coins through AddCoins, which refreshes the counter and saves.
 * OnAllDataLoaded must run before any coins are credited, because AddCoins writes to the player
 * data it stores. The video button is enabled only while a rewarded ad is ready, and a coroutine
 * polls for that.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core;
using Assets.Scripts.Tools;
using TabTale.Plugins.PSDK;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class StoreScreen : Singleton<StoreScreen>
    {
        [SerializeField]
        private TMP_Text smallPackCoinsGainValue;

        [SerializeField]
        private TMP_Text smallPackCostValue;

        [SerializeField]
        private TMP_Text mediumPackCoinsGainValue;

        [SerializeField]
        private TMP_Text mediumPackCostGainValue;

        [SerializeField]
        private TMP_Text bigPackCoinsGainValue;

        [SerializeField]
        private TMP_Text bigPackCostGainValue;
        
        [SerializeField]
        private TMP_Text coinsGainForVideoValue;

        [SerializeField]
        private CommonButton rvForCoinsButton;
        
        private IAPManager       iapManager;
        private PlayerData       playerData;
        private PsdkWrapper      psdkWrapper;
        /// <summary>
        /// Cached at load so the amount credited for a video matches the amount shown on the label.
        /// </summary>
        private int              coinsForVideo;


        private void Awake()
        {
            psdkWrapper = PsdkSingleton<PsdkWrapper>.Instance;
            
            iapManager = Singleton<IAPManager>.Instance;
            iapManager.onPurchase += OnPurchase;
            
            EventsManager.OnAllDataLoaded += OnAllDataLoaded;
            PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdDidClosedWithResultEvent += OnRewardVideoClosed;
            rvForCoinsButton.OnEnabled += CheckRvForCoins;
        }

        private void OnDestroy()
        {
            EventsManager.OnAllDataLoaded -= OnAllDataLoaded;
            PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdDidClosedWithResultEvent -= OnRewardVideoClosed;
        }

        /// <summary>
        /// Pack prices are not set here; they arrive separately through SetRealCostOfCoins.
        /// </summary>
        private void OnAllDataLoaded(PlayerData playerData, GameSettingsData gameSettingsData)
        {
            this.playerData = playerData;
            smallPackCoinsGainValue.text = GameDataManager.smallPackOfCoinsGain.ToString();
            mediumPackCoinsGainValue.text = GameDataManager.mediumPackOfCoinsGain.ToString();
            bigPackCoinsGainValue.text = GameDataManager.bigPackOfCoinsGain.ToString();
            coinsForVideo = GameDataManager.coinsForVideo;
            coinsGainForVideoValue.text = coinsForVideo.ToString();
        }


        /// <summary>
        /// Takes a product id and its price text. A null or empty cost leaves the current label
        /// unchanged, and an id matching none of the three packs is ignored.
        /// </summary>
        public void SetRealCostOfCoins(string productId, string cost)
        {
            if (string.IsNullOrEmpty(cost))
            {
                return;
            }

            switch (productId)
            {
                case "com.norsano.pigpile.heap.coins":
                    smallPackCostValue.text = cost;
                    break;

                case "com.norsano.pigpile.bag.coins":
                    mediumPackCostGainValue.text = cost;
                    break;

                case "com.norsano.pigpile.chest.coins":
                    bigPackCostGainValue.text = cost;
                    break;
            }
        }

        private void OnPurchase(bool succeed, string productId)
        {
            if (!succeed)
            {
                return;
            }
            // This runs on any successful purchase, even one whose id matches none of the three
            // packs. Ads are turned off before any coins are credited.
            PsdkSingleton<PsdkWrapper>.Instance.DisableAdsPermanently();
            if (productId.Equals("com.norsano.pigpile.heap.coins"))
            {
                AddCoins(GameDataManager.smallPackOfCoinsGain);
            }
            else if (productId.Equals("com.norsano.pigpile.bag.coins"))
            {
                AddCoins(GameDataManager.mediumPackOfCoinsGain);
            }
            else if (productId.Equals("com.norsano.pigpile.chest.coins"))
            {
                AddCoins(GameDataManager.bigPackOfCoinsGain);
            }
        }

        public void OnSmallPackClick()
        {
            // A false result shows the no-connection popup. A true result only means the request
            // started; coins arrive later through OnPurchase.
            var purchaseProcessed = iapManager.Purchase("com.norsano.pigpile.heap.coins");

            if (!purchaseProcessed)
            {
                GuiController.Instance.ShowNoInternetConnectionPopup();
            }
        }

        public void OnMediumPackClick()
        {
            var purchaseProcessed = iapManager.Purchase("com.norsano.pigpile.bag.coins");

            if (!purchaseProcessed)
            {
                GuiController.Instance.ShowNoInternetConnectionPopup();
            }
        }

        public void OnBigPackClick()
        {
            var purchaseProcessed = iapManager.Purchase("com.norsano.pigpile.chest.coins");

            if (!purchaseProcessed)
            {
                GuiController.Instance.ShowNoInternetConnectionPopup();
            }
        }

        /// <summary>
        /// Depends on playerData having been set by OnAllDataLoaded. The counter is refreshed from
        /// the new total before the data is saved.
        /// </summary>
        public void AddCoins(int amount)
        {
            playerData.coinsCollected += amount;
            EventsManager.RefreshCoinsCounter();
            GameDataManager.SavePlayerData();
        }
        
        public void OnWatchRVForCoinsClick()
        {
            // The game time is logged divided by 60 before the ad is requested.
            PsdkSingleton<PsdkWrapper>.Instance.LogEvent("RV", new Dictionary<string, object>
            {
                { "game_time", PsdkWrapper.GetTimeForLogEvents()/60 },
                { "type", "COINS" }
            });
            psdkWrapper.ShowRewardAd();
        }
        
        /// <summary>
        /// Each time the button raises OnEnabled, a new readiness check starts.
        /// </summary>
        private void CheckRvForCoins()
        {
            StartCoroutine(WaitForRvReady());
        }

        /// <summary>
        /// Sets the button at once from the current readiness and stops if an ad is ready.
        /// Otherwise it rechecks every half second and enables the button once an ad is ready. For
        /// example, an ad that becomes ready at 1.2 seconds is seen at the 1.5-second check.
        /// </summary>
        private IEnumerator WaitForRvReady()
        {
            var rvReady = PsdkSingleton<PsdkWrapper>.Instance.IsRvReady();
            rvForCoinsButton.EnableButton(rvReady);

            if (rvReady)
            {
                yield break;
            }

            while (!rvReady)
            {
                yield return new WaitForSeconds(0.5f);
                rvReady = PsdkSingleton<PsdkWrapper>.Instance.IsRvReady();
            }
            rvForCoinsButton.EnableButton(rvReady);
        }
        
        private void OnRewardVideoClosed(bool rewarded)
        {
            // The close event fires for rewarded ads anywhere in the game, so only closes that
            // happen while the store is showing pay coins.
            if (GuiController.Instance.GetCurrentState() != GuiState.Store)
            {
                return;
            }

            if (!rewarded)
            {
                return;
            }
            
            PsdkSingleton<PsdkWrapper>.Instance.LogEvent("RV_complete", new Dictionary<string, object>
            {
                { "game_time", PsdkWrapper.GetTimeForLogEvents()/60 },
                { "type", "COINS" }
            });

            // The credited amount is the value cached in OnAllDataLoaded, not a fresh read.
            AddCoins(coinsForVideo);
        }
    }
}
