/*
 * Tracks progress toward collection, tower-height and distance achievements, keeps the counters in
 * PlayerPrefs and unlocks achievements through SocialWrapper. Awake loads the saved counters and
 * subscribes to an item event only while that collection is still below its threshold. Each item
 * handler increments its counter, saves it, and unsubscribes once the threshold is reached. Tower
 * height and distance unlock only the highest tier reached in each call. OnDestroy writes
 * PlayerPrefs to disk and removes every handler.
 */
using Assets.Scripts.Core;

using UnityEngine;

namespace Assets.Scripts.Tools
{
    public class AchievementsMonitor : Singleton<AchievementsMonitor>
    {
        private SocialWrapper socialWrapper;

        private const string shovelCollectedKey = "shovelCollectedKey";
        private const string slowMotionCollectedKey = "slowMotionCollectedKey";
        private const string ghostCollectedKey = "ghostCollectedKey";
        private const string chestCollectedKey = "chestCollectedKey";

        private int shovelCollected;
        private int slowMotionCollected;
        private int ghostCollected;
        private int chestCollected;

        /// <summary>
        /// All four collections share this threshold of 20.
        /// </summary>
        private const int collectItemsToUnlock = 20;

        private const string maxCollectedTowerKey = "maxCollectedTowerHeight";
        private int maxCollectedTowerHeight;
        private const int SkyscraperUnlock = 40;
        private const int EquilibristUnlock = 30;
        private const int CircusActorUnlock = 20;
        private const int FirstStackUnlock = 10;

        private const float ChampionUnlock = 800;
        private const float AthleteUnlock = 400;
        private const float LongRangerUnlock = 200;
        private const float HikerUnlock = 100;
        
        private void Awake()
        {
            socialWrapper = SocialWrapper.Instance;

            // GetInt returns 0 for a missing key, so a new player starts every counter at zero.
            maxCollectedTowerHeight = PlayerPrefs.GetInt(maxCollectedTowerKey);
            
            shovelCollected = PlayerPrefs.GetInt(shovelCollectedKey);
            slowMotionCollected = PlayerPrefs.GetInt(slowMotionCollectedKey);
            ghostCollected = PlayerPrefs.GetInt(ghostCollectedKey);
            chestCollected = PlayerPrefs.GetInt(chestCollectedKey);
            
            // Tower height stays subscribed for the object's whole lifetime, unlike the item
            // collections.
            EventsManager.OnCollectedCubesAmountChanged += OnCollectedCubesAmountChanged;
            
            if (shovelCollected < collectItemsToUnlock)
            {
                EventsManager.OnShovelCollected += OnShovelCollected;
            }
            if (slowMotionCollected < collectItemsToUnlock)
            {
                EventsManager.OnSlowMotionBonusCollected += OnSlowMotionBonusCollected;
            }
            if (ghostCollected < collectItemsToUnlock)
            {
                EventsManager.OnGhostCollected += OnGhostCollected;
            }
            if (chestCollected < collectItemsToUnlock)
            {
                EventsManager.OnCoinCollected += OnCoinCollected;
            }
        }

        private void OnDestroy()
        {
            PlayerPrefs.Save();
            EventsManager.OnCollectedCubesAmountChanged -= OnCollectedCubesAmountChanged;
            // Removing a handler that was never added, or that was already removed, does nothing
            // for a C# event, so all four can be removed unconditionally.
            EventsManager.OnShovelCollected -= OnShovelCollected;
            EventsManager.OnSlowMotionBonusCollected -= OnSlowMotionBonusCollected;
            EventsManager.OnGhostCollected -= OnGhostCollected;
            EventsManager.OnCoinCollected -= OnCoinCollected;
            
        }

        private void OnCoinCollected(CoinType coinType)
        {
            // Only chest coins count toward this achievement; other coin types are ignored.
            if (coinType != CoinType.Chest)
            {
                return;
            }

            chestCollected++;
            if (CheckCollection(chestCollected, chestCollectedKey, "ACHIEVEMENT_ID_CHESTS"))
            {
                EventsManager.OnCoinCollected -= OnCoinCollected;
            }
        }

        private void OnGhostCollected(Transform transform)
        {
            ghostCollected++;
            if (CheckCollection(ghostCollected, ghostCollectedKey, "ACHIEVEMENT_ID_GHOSTS"))
            {
                EventsManager.OnGhostCollected -= OnGhostCollected;
            }
        }

        private void OnSlowMotionBonusCollected()
        {
            slowMotionCollected++;
            if (CheckCollection(slowMotionCollected, slowMotionCollectedKey, "ACHIEVEMENT_ID_SLOW_MOTION"))
            {
                EventsManager.OnSlowMotionBonusCollected -= OnSlowMotionBonusCollected;
            }
        }

        private void OnShovelCollected()
        {
            shovelCollected++;
            if (CheckCollection(shovelCollected, shovelCollectedKey, "ACHIEVEMENT_ID_SHOVELS"))
            {
                EventsManager.OnShovelCollected -= OnShovelCollected;
            }
        }

        /// <summary>
        /// The count is saved on every increment, before the threshold test. Example: going from 19
        /// to 20 saves 20, unlocks the achievement and returns true, so the caller unsubscribes and
        /// counting stops at 20.
        /// </summary>
        private bool CheckCollection(int collectedAmount, string collectionKey, string achievementId)
        {
            PlayerPrefs.SetInt(collectionKey, collectedAmount);

            if (collectedAmount < collectItemsToUnlock)
            {
                return false;
            }

            socialWrapper.UnlockAchievement(achievementId);

            return true;
        }

        private void OnCollectedCubesAmountChanged(int collectedCubes)
        {
            // An equal value passes this check, so reaching the stored record again saves it again
            // and re-sends that tier's unlock; for example, a stored 25 with an incoming 25
            // unlocks CIRCUS_ACTOR again.
            if (maxCollectedTowerHeight > collectedCubes)
            {
                return;
            }
            
            maxCollectedTowerHeight = collectedCubes;
            PlayerPrefs.SetInt(maxCollectedTowerKey, maxCollectedTowerHeight);

            // Tiers are tested from highest to lowest and the first match returns, so 35 unlocks
            // only EQUILIBRIST and not the lower tiers; below 10 only the new maximum is saved.
            if (collectedCubes >= SkyscraperUnlock)
            {
                socialWrapper.UnlockAchievement("ACHIEVEMENT_ID_SKYSCRAPER");
                return;
            }

            if (collectedCubes >= EquilibristUnlock)
            {
                socialWrapper.UnlockAchievement("ACHIEVEMENT_ID_EQUILIBRIST");
                return;
            }

            if (collectedCubes >= CircusActorUnlock)
            {
                socialWrapper.UnlockAchievement("ACHIEVEMENT_ID_CIRCUS_ACTOR");
                return;
            }

            if (collectedCubes >= FirstStackUnlock)
            {
                socialWrapper.UnlockAchievement("ACHIEVEMENT_ID_FIRST_STACK");
                return;
            }
        }

        /// <summary>
        /// Nothing is stored here; the caller decides that the distance is a record. Example: 450
        /// passes the 100 check, misses 800 and unlocks only ATHLETE.
        /// </summary>
        public void NewDistanceRecord(float newDistance)
        {
            if (newDistance < HikerUnlock)
            {
                return;
            }

            if (newDistance >= ChampionUnlock)
            {
                socialWrapper.UnlockAchievement("ACHIEVEMENT_ID_CHAMPION");
                return;
            }
            
            if (newDistance >= AthleteUnlock)
            {
                socialWrapper.UnlockAchievement("ACHIEVEMENT_ID_ATHLETE");
                return;
            }
            
            if (newDistance >= LongRangerUnlock)
            {
                socialWrapper.UnlockAchievement("ACHIEVEMENT_ID_LONG_RANGER");
                return;
            }
            
            if (newDistance >= HikerUnlock)
            {
                socialWrapper.UnlockAchievement("ACHIEVEMENT_ID_HIKER");
                return;
            }
        }
    }
}
