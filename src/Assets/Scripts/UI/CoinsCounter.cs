/*
 * Shows the player's saved coin total and adds collected coins to it, while keeping a separate
 * static count for the current session. Data-loaded stores the PlayerData and the chest value.
 * Coin-collected adds 1, or the chest value, to both totals and refreshes the label, and restart
 * clears the session count. It also shows or hides a cross icon beside the counter, shifting the
 * layout's left padding, and logs an analytics event when the cross is shown outside Settings.
 */
namespace Assets.Scripts.UI
{
    using System.Collections.Generic;
    using Core;
    using TabTale.Plugins.PSDK;
    using TMPro;
    using Tools;
    using UnityEngine;
    using UnityEngine.UI;

    public class CoinsCounter : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text coinsLabel;

        [SerializeField]
        private Image greenCross;

        [SerializeField]
        private HorizontalLayoutGroup coinsCounterGroup;

        private RectTransform coinsCounterRectTransform;
        /// <summary>
        /// The padding with the cross is the authored value; without the cross it is 50 less.
        /// </summary>
        private int leftPaddingWithCross;
        private int leftPaddingWithoutCross;

        private PlayerData playerData;
        private int coinsPerChest;
        /// <summary>
        /// Static, so it is shared by all instances and readable through
        /// GetCollectedAtSessionCoins; cleared on every restart event.
        /// </summary>
        private static int sessionCoinsCollected;

        private void Awake()
        {
            this.leftPaddingWithCross = this.coinsCounterGroup.padding.left;
            this.leftPaddingWithoutCross = this.leftPaddingWithCross - 50;
            this.coinsCounterRectTransform = this.coinsCounterGroup.GetComponent<RectTransform>();
            EventsManager.OnAllDataLoaded += this.OnAllDataLoaded;
            EventsManager.OnCoinCollected += this.OnCoinCollected;
            EventsManager.OnRefreshCoinsCounter += this.RefreshCounter;
            EventsManager.OnRestart += OnRestart;
        }

        private void OnDestroy()
        {
            EventsManager.OnAllDataLoaded -= this.OnAllDataLoaded;
            EventsManager.OnCoinCollected -= this.OnCoinCollected;
            EventsManager.OnRefreshCoinsCounter -= this.RefreshCounter;
            EventsManager.OnRestart -= OnRestart;
        }

        private void OnRestart()
        {
            sessionCoinsCollected = 0;
        }

        private void OnAllDataLoaded(PlayerData playerData, GameSettingsData gameSettingsData)
        {
            this.playerData = playerData;
            this.RefreshCounter();
            this.coinsPerChest = gameSettingsData.chestCoinsValue;
        }

        private void OnPlayerDataLoaded(PlayerData playerData)
        {
            this.playerData = playerData;
            this.RefreshCounter();
        }

        private void OnCoinCollected(CoinType coinType)
        {
            // Chest coins add the configured chest value and every other type adds 1. With
            // chestCoinsValue 10, a chest raises both totals by 10.
            int coinValue = coinType == CoinType.Chest ? this.coinsPerChest : 1;
            // Needs OnAllDataLoaded to have run first, since playerData is only set there or in
            // OnPlayerDataLoaded.
            this.playerData.coinsCollected += coinValue;
            CoinsCounter.sessionCoinsCollected += coinValue;
            this.RefreshCounter();
        }

        private void RefreshCounter()
        {
            this.coinsLabel.SetText(this.playerData.coinsCollected.ToString());
        }

        public static int GetCollectedAtSessionCoins()
        {
            return sessionCoinsCollected;
        }

        public void SetGreenCrossVisible(bool visible)
        {
            // The log call comes before the early return, so it fires on every visible request
            // outside Settings, even when the cross is already shown.
            if (visible && GuiController.Instance.GetCurrentState() != GuiState.Settings)
            {
                // Sends the wrapper's game time value divided by 60 as the event parameter.
                PsdkSingleton<PsdkWrapper>.Instance.LogEvent("iap_shop_impression", new Dictionary<string, object>
                {
                    { "game_time", PsdkWrapper.GetTimeForLogEvents() / 60 }
                });
            }
            // No icon or layout work when the cross is already in the requested state.
            if (this.greenCross.gameObject.activeSelf == visible)
            {
                return;
            }
            this.greenCross.gameObject.SetActive(visible);
            this.coinsCounterGroup.padding.left = visible ? this.leftPaddingWithCross : this.leftPaddingWithoutCross;
            // Marks the layout for rebuild so the changed padding takes effect.
            LayoutRebuilder.MarkLayoutForRebuild(this.coinsCounterRectTransform);
        }
    }
}
