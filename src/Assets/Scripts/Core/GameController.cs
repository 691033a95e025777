/*
 * Drives the life of a run: starting it (or the tutorial on first play), losing, reviving, sharing
 * a new record, returning to the menu and restarting. Most transitions ask GuiController for a new
 * state and subscribe a one-shot handler to EventsManager.OnTransitionFaded. That handler
 * unsubscribes itself before acting, so its work runs once, after the fade. The static move flag
 * turns on when a run starts and off on loss or return to the menu. A loss waits one second, then
 * either shows the game-over screen when a revive is possible or ends the run directly.
 */
using Assets.Scripts.Level;
using Assets.Scripts.Player;
using Assets.Scripts.Sound;
using Assets.Scripts.Themes;
using Assets.Scripts.Tools;
using Assets.Scripts.Tutorial;
using Assets.Scripts.UI;
using System.Collections;
using TabTale.Plugins.PSDK;
using UnityEngine;
using UnityEngine.Audio;
using System;
using Assets.Runtime.Data;

namespace Assets.Scripts.Core
{
    public class GameController : Singleton<GameController>
    {
        public const string TutorialPlayedKey = "TutorialPlayedKey";
        /// <summary>
        /// Clip IDs are resolved once, in field initialisers, which run before Awake.
        /// </summary>
        private readonly int gameStarted = SoundManager.ClipNameToId("Play");
        private readonly int allCubesLost = SoundManager.ClipNameToId("AllCubesLost");
        private readonly int backToMain = SoundManager.ClipNameToId("BackToMain");

        public static bool testAchievementsMode;
        public static bool move = false;

        /// <summary>
        /// Cached so that every game over reuses the same one-second wait object.
        /// </summary>
        private WaitForSeconds gameOverDelay = new WaitForSeconds(1);
        private LevelMover levelMover;
        private GuiController guiController;
        private bool newDistanceRecord;

        [SerializeField]
        private GameoverScreen gameoverScreen;
        [SerializeField]
        private ScreenshotHelper screenshotHelper;
        [SerializeField]
        private GameObject cheatButtons;

        private void Awake()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Time.timeScale = 1;

            AudioMixer audioSettingsTemplate = Resources.Load("Master") as AudioMixer;
            // SoundManager's output is the first group matching OtherEffects. Indexing groups[0]
            // requires the Master mixer in Resources to contain such a group.
            AudioMixerGroup[] groups = audioSettingsTemplate.FindMatchingGroups("OtherEffects");
            SoundManager.Init(4, groups[0]);

            EventsManager.OnAllCubesLost += OnAllCubesLost;

            levelMover = Singleton<LevelMover>.Instance;
            guiController = Singleton<GuiController>.Instance;
        }
        
        private void OnDestroy()
        {
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }

        private void OnDisable()
        {
            EventsManager.OnAllCubesLost -= OnAllCubesLost;
        }

        public void OnEnableTestAchievementsModeClick()
        {
            // The flag is static, so it stays set for the rest of the session, even if this object
            // is replaced.
            testAchievementsMode = true;
            cheatButtons.SetActive(true);
        }

        public void OnStartGameClick()
        {
            // The key reads as 0 when it is missing, so a fresh install goes to the tutorial
            // instead of a normal run.
            if (PlayerPrefs.GetInt(TutorialPlayedKey, 0) == 0)
            {
                OnStartTutorialClick();
                return;
            }

            SoundManager.Play(gameStarted);
            // The flag passed to both calls is false for a normal run and true in
            // OnStartTutorialClick.
            Singleton<TutorialController>.Instance.SubscribeToGameEvents(false);
            Singleton<LevelGenerator>.Instance.UnsubscribeFromGameEvents(false);

            EventsManager.OnTransitionFaded += StartGame;
            guiController.ChangeState(GuiState.Gameplay);
        }

        private void StartGame()
        {
            // Unsubscribing first makes the handler one-shot. Otherwise every later fade, such as
            // the one back to the menu, would start a game again.
            EventsManager.OnTransitionFaded -= StartGame;
            EventsManager.StartGame();

            move = true;
        }

        public void OnStartTutorialClick()
        {
            Singleton<TutorialController>.Instance.SubscribeToGameEvents(true);
            Singleton<LevelGenerator>.Instance.UnsubscribeFromGameEvents(true);
            EventsManager.OnTransitionFaded += StartGame;
            guiController.ChangeState(GuiState.Gameplay);
        }

        public void OnAllCubesLost()
        {
            SoundManager.Play(allCubesLost);
            move = false;
            // The record check is taken now, while the distance is final, and
            // OnGameOverCountdownEnded reads it later.
            newDistanceRecord = levelMover.CheckDistanceRecord();
            // Restores normal time so that slow motion cannot stretch the one-second
            // WaitForSeconds, which counts scaled time.
            Time.timeScale = 1;
            StartCoroutine(DelayAfterGameOver());
        }

        private IEnumerator DelayAfterGameOver()
        {
            yield return gameOverDelay;
            // A revive is offered only if the game-over screen allows it for the distance covered;
            // otherwise the run ends without one.
            if (gameoverScreen.CanRevive(levelMover.GetPassedDistance()))
            {
                guiController.ChangeState(GuiState.Gameover);
            }
            else
            {
                OnGameOverCountdownEnded();
            }
        }

        private void OnPlayedLogEvent()
        {
            // Score is the distance rounded to the nearest integer; for example, 123.6 is logged
            // as 124.
            PsdkWrapper.Instance.LogEvent("played", new System.Collections.Generic.Dictionary<string, object>
                {
                    {"score", Mathf.RoundToInt(levelMover.GetPassedDistance())},
                    {"revive", GameoverScreen.reviveUsed.ToString()},
                    {"game_time",  PsdkWrapper.GetTimeForLogEvents() / 60},
                    {"fail_reason",  PlayerTowerController.lastObstacle.ToString()}
                });
        }

        public void OnGameOverCountdownEnded()
        {
            // With a new distance record, the ShowFail callback prepares a screenshot and opens
            // the share screen. Otherwise the callback returns to the main menu.
            if (newDistanceRecord)
            {
                PsdkWrapper.Instance.ShowFail(()=>
                {
                    screenshotHelper.PrepareGuiScreenshot();
                    guiController.ChangeState(GuiState.ShareDistanceRecord);
                });
            }
            else
            {
                PsdkWrapper.Instance.ShowFail(MoveToMainMenu);
            }

            // Saving and logging run as soon as ShowFail returns, whether or not its callback has
            // fired yet.
            GameDataManager.SavePlayerData();
            OnPlayedLogEvent();
        }

        private void MoveToMainMenu()
        {

            SoundManager.Play(backToMain);
            // The world reset waits for the fade handler instead of running before the menu
            // change.
            EventsManager.OnTransitionFaded += ResetBackgroundAfterGameover;
            guiController.ChangeState(GuiState.StartMenu);
        }

        private void ResetBackgroundAfterGameover()
        {
            EventsManager.OnTransitionFaded -= ResetBackgroundAfterGameover;
            OnReturnToMainMenu();
        }

        public void Revive()
        {
            SoundManager.Play(gameStarted);
            Singleton<PlayerTowerController>.Instance.Revive();
        }

        /// <summary>
        /// Stops movement, returns pooled objects, resets themes and raises Restart without
        /// starting a new run. It is also reached through ResetBackgroundAfterGameover.
        /// </summary>
        public void OnReturnToMainMenu()
        {
            move = false;
            ObjectPool.RecycleAll();
            Singleton<ThemesPool>.Instance.OnRestart();
            EventsManager.Restart();
        }

        public void OnRestartClick()
        {
            SoundManager.Play(gameStarted);
            EventsManager.OnTransitionFaded += RestartGame;
            guiController.ChangeState(GuiState.Gameplay);
        }

        /// <summary>
        /// Performs the same reset as OnReturnToMainMenu, then StartGame, all under one fade.
        /// Restart is raised before StartGame.
        /// </summary>
        private void RestartGame()
        {
            EventsManager.OnTransitionFaded -= RestartGame;
            ObjectPool.RecycleAll();
            Singleton<ThemesPool>.Instance.OnRestart();
            EventsManager.Restart();
            EventsManager.StartGame();

            move = true;
        }
    }
}
