/*
 * Loads and saves the player's profile and exposes game settings through static fields. Start
 * loads player data first and raises PlayerDataLoaded. It then runs a coroutine that copies values
 * from the gameSettingsData asset, fills the share-bonus labels, logs a shop impression and, one
 * frame later, raises AllDataLoaded with both objects. The profile is saved through the
 * PlayerPrefs-backed DataManager on pause, on quit, at game over and when saves are cleared.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Themes;
using Assets.Scripts.Tools;
using Assets.Scripts.UI;
using TMPro;
using TabTale.Plugins.PSDK;
using UnityEngine;

namespace Assets.Scripts.Core
{
    public class GameDataManager : Singleton<GameDataManager>
    {
        private static readonly DataManager dataManager = new DataManager(DataManager.SerializerType.Json);
        private static readonly DataManager savesDataManager = new DataManager(DataManager.SerializerType.PlayerPrefs);

        [SerializeField]
        public SkinsContainer skinsContainer;
        [SerializeField]
        private TMP_Text shareScreenshotBonusValue;
        [SerializeField]
        private TMP_Text shareCollectionScreenshotBonusValue;
        public static PlayerData playerData;
        public GameSettingsData gameSettingsData;

        private const string GameSettingsFileName = "GameSettings";
        private const string PlayerDataFileName = "PlayerData";

        [HideInInspector]
        public static int chestCoinsValue;
        [HideInInspector]
        public static int shareScreenshotCoinsBonusAmount;
        [HideInInspector]
        public static int smallPackOfCoinsGain;
        [HideInInspector]
        public static int mediumPackOfCoinsGain;
        [HideInInspector]
        public static int bigPackOfCoinsGain;
        [HideInInspector]
        public static int coinsForVideo;

        private void Awake()
        {
        }

        private void Start()
        {
            LoadPlayerData();
            LoadGameSettings();
        }

        private void LoadGameSettings()
        {
            StartCoroutine(LoadSettings());
        }

        private IEnumerator LoadSettings()
        {
            chestCoinsValue = gameSettingsData.chestCoinsValue;
            shareScreenshotCoinsBonusAmount = gameSettingsData.shareScreenshotCoinsBonusAmount;
            smallPackOfCoinsGain = gameSettingsData.smallPackOfCoinsGain;
            mediumPackOfCoinsGain = gameSettingsData.mediumPackOfCoinsGain;
            bigPackOfCoinsGain = gameSettingsData.bigPackOfCoinsGain;
            coinsForVideo = gameSettingsData.coinsForVideo;

            // Both labels show the same bonus; for example, 10 becomes "+10".
            var screenshotBonusText = $"+{shareScreenshotCoinsBonusAmount}";
            shareScreenshotBonusValue.text = screenshotBonusText;
            shareCollectionScreenshotBonusValue.text = screenshotBonusText;
            PsdkWrapper.Instance.LogEvent("iap_shop_impression", new Dictionary<string, object> { { "game_time",  PsdkWrapper.GetTimeForLogEvents() / 60 } });
            // The one-frame yield delivers AllDataLoaded on a later frame than PlayerDataLoaded.
            yield return null;

            EventsManager.AllDataLoaded(playerData, gameSettingsData);
        }

        private void LoadPlayerData()
        {
            // A failed or null load is replaced by a fresh profile in which the default skin is
            // both selected and the only unlocked skin.
            var dataLoaded = savesDataManager.TryLoadFromPersistentData(PlayerDataFileName, out playerData);

            if (!dataLoaded || playerData == null)
            {
                playerData = new PlayerData
                {
                    selectedSkin = skinsContainer.defaultSkin,
                    unlockedSkins = new List<SkinType> { skinsContainer.defaultSkin }
                };
            }

            // Also repairs a saved profile whose unlocked list is null or empty, so the list holds
            // at least the default skin.
            if (playerData.unlockedSkins == null || playerData.unlockedSkins.Count == 0)
            {
                playerData.unlockedSkins = new List<SkinType> { skinsContainer.defaultSkin };
            }

            EventsManager.PlayerDataLoaded(playerData);
        }

        /// <summary>
        /// Static, so GameController can save without holding a reference; it writes whatever
        /// playerData holds at the time.
        /// </summary>
        public static void SavePlayerData()
        {
            savesDataManager.SaveToPersistentData(PlayerDataFileName, playerData);
        }

        public void OnClearSavesClick()
        {
            // Resets and saves the profile, clears the daily-prize, ads and tutorial flags, then
            // quits so that the next launch starts from scratch.
            playerData = new PlayerData
            {
                selectedSkin = skinsContainer.defaultSkin,
                unlockedSkins = new List<SkinType> { skinsContainer.defaultSkin }
            };
            SavePlayerData();

            PlayerPrefs.SetInt(DailyPrize.NotifyAboutDailyPrize, 0);
            PlayerPrefs.SetInt("publishing_service/are_ads_disabled", 0);
            PlayerPrefs.SetInt(DailyPrize.FirstPrizeReceived, 0);
            PlayerPrefs.SetInt(GameController.TutorialPlayedKey, 0);
            Application.Quit();
        }

        public static int GetCollectedCoinsCount()
        {
            // Reads the static profile, so it depends on LoadPlayerData having already run.
            return playerData.coinsCollected;
        }

        void OnApplicationPause(bool pause)
        {
            // Saves only when the app goes to the background, not when it resumes.
            if (!pause) return;
            SavePlayerData();
        }

        void OnApplicationQuit()
        {
            SavePlayerData();
        }
    }
}
