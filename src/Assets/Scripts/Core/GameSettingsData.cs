/*
 * Editor-created settings asset, added through Create/GameSettingsData. The values set on the
 * asset replace the defaults written here. GameDataManager.LoadSettings copies chestCoinsValue,
 * shareScreenshotCoinsBonusAmount, the three coin-pack gains and coinsForVideo into its own static
 * fields. Every other field reaches other scripts only through the instance passed to
 * EventsManager.AllDataLoaded.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core
{
    [CreateAssetMenu(fileName = "GameSettingsData", menuName = "Create/GameSettingsData", order = 1)]
    public class GameSettingsData : ScriptableObject
    {
        public float startSpeed = 12.5f;
        public float increaseSpeedRate = 1.03f;
        public float increaseSpeedEverySeconds = 20f;
        public float strafeSpeed = 2.5f;
        public float strafeSensetive = 20f;

        public int cubesMaxPerChunk = 20;
        public float cubesDistribution = 2f;
        public int coinsMaxPerChunk = 50;
        public float coinsDistribution = 0.5f;
        public int chestMaxPerChunk = 1;
        public float chestDistribution = 3.5f;
        public int chestCoinsValue = 50;
        public int rollingObstaclesMaxPerChunk = 3;
        public float rollingObstaclesDistribution = 2f;
        public int trapObstaclesMaxPerChunk = 2;
        public float trapObstaclesDistribution = 1.2f;

        public int shovelBonusMaxPerChunk = 1;
        public float shovelBonusDistribution = 3f;
        public int ghostMaxPerChunk = 1;
        public float ghostBonusDistribution = 3.5f;
        public int slowMotionBonusMaxPerChunk = 1;
        public float slowMotionBonusDistribution = 3.5f;
        public float slowMotionBonusDuration = 3f;
        public float slowMotionValue = 0.6f;

        public int tryKeepPlayerLivesMin = 5;
        public float extraLivePossibility = 0.7f;
        public int reviveForGoldCost = 50;

        /// <summary>
        /// The default holds three stage durations, in seconds: 20, 15 and 7.
        /// </summary>
        public List<float> difficultyStageDurationsInSec = new List<float>() { 20, 15, 7 };
        public int difficultyStepIncrement = 2;

        public int prizeRestorePeriodInHours = 4;
        public int prizeCoinsAmount = 50;
        public int firstPrizeCoinsAmount = 100;

        public int shareScreenshotCoinsBonusAmount = 10;

        public int smallPackOfCoinsGain = 200;
        public int mediumPackOfCoinsGain = 600;
        public int bigPackOfCoinsGain = 2000;

        public int coinsForVideo = 30;
    }
}
