using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Assets.Runtime.Data;
using Assets.Scripts.Core;
using Assets.Scripts.Level;
using Assets.Scripts.Player;
using Assets.Scripts.Themes;
using Assets.Scripts.Tools;
using Assets.Scripts.UI;
using TabTale.Plugins.PSDK;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Loads the start's scene (play/Scene.cs) as a fresh process would, and drives it with the start's session
    /// commands (play/Session.cs).
    /// </summary>
    public static class TestScene
    {
        /// <summary>
        /// Resets the engine (a fresh temp data folder unless keepData) and the game's statics, loads the scene and
        /// runs frames until the first screen has faded in.
        /// </summary>
        public static void Load(int seed = 1, bool keepData = false)
        {
            if (!keepData)
            {
                string folder = Path.Combine(Path.GetTempPath(), "scene-tests-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                EngineHost.DataFolder = folder;
            }
            EngineHost.Reset(seed);
            ResetStatics();
            EngineHost.LoadScene(Scene.Build);
            // At least a second: the publishing SDK is ready half a second in, and the best score is read then.
            for (int i = 0; i < 180 && (i < 60 || GuiController.Instance.GetCurrentState() == GuiState.Gameplay || Scene.Fade.color.a > 0f); i++)
            {
                EngineHost.Frame();
            }
        }

        /// <summary>Quits (the app saves), edits the saved player data if asked, and launches again on the same data.</summary>
        public static void Relaunch(Action<PlayerData> edit = null)
        {
            if (edit != null)
            {
                edit(GameDataManager.playerData);
            }
            EngineHost.ApplicationQuit();
            Load(keepData: true);
        }

        /// <summary>The statics a fresh process starts with: the game's flags and events, the stand-ins' test switches.</summary>
        private static void ResetStatics()
        {
            foreach (FieldInfo f in typeof(EventsManager).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (typeof(Delegate).IsAssignableFrom(f.FieldType))
                {
                    f.SetValue(null, null);
                }
            }
            DailyPrize.firstPrizeReceived = false;
            GameController.move = false;
            GameController.testAchievementsMode = false;
            GameoverScreen.reviveUsed = false;
            GuiController.paused = false;
            GameDataManager.playerData = null;
            InternetChecker.InternetAvaiable = true;
            ControlSchemeManager.IsDrag = ControlSchemeManager.IsDefaultDrag();
            PsdkWrapper.RvReadyForTests = false;
            PsdkWrapper.LocationsReadyForTests = false;
            UnityPurchasing.ApprovePurchasesForTests = false;
            LocalNotification.Scheduled.Clear();
            SocialWrapper.Instance.ReportedScores.Clear();
            SocialWrapper.Instance.UnlockedAchievements.Clear();
            GiftNotification.nextGiftTime = default;
            SetStatic(typeof(CoinsCounter), "sessionCoinsCollected", 0);
            SetStatic(typeof(DailyPrize), "coinsPassedToTarget", 0);
            SetStatic(typeof(DailyPrize), "coinsCounterTextScaleEffectElapsed", 0f);
            SetStatic(typeof(PlayerTowerController), "cubesCount", 0);
            PlayerTowerController.invincible = false;
            PlayerTowerController.lastObstacle = default;
            PlayerMapLinker.needNewChunkFast = false;
            LevelMover.forwardSpeed = 0f;
            LevelMover.changeHeightSpeed = 0.1f;
            SetStatic(typeof(StageMeshData), "prevMeshWasDifficult", false);
            SetStatic(typeof(PlayerInputListener), "PointerDownEvent", (Action<PointerEventData>)delegate { });
            foreach (FieldInfo f in typeof(ObjectPool).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
            {
                if (f.GetValue(null) is IDictionary pool)
                {
                    pool.Clear();
                }
                else
                {
                    f.SetValue(null, null);
                }
            }
        }

        private static void SetStatic(Type type, string field, object value)
        {
            type.GetField(field, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value);
        }

        public static GuiState State => GuiController.Instance.GetCurrentState();

        public static PlayerData Data => GameDataManager.playerData;

        /// <summary>Taps the object NAME as the start's `click` does; fails when no tap could reach it.</summary>
        public static void Click(string name)
        {
            Assert.Null(Session.Click(name));
        }

        /// <summary>Taps and waits for the screen change (a fade lasts 0.5 s each way).</summary>
        public static void Go(string name, float seconds = 1.5f)
        {
            Click(name);
            Seconds(seconds);
        }

        public static void Frames(int n)
        {
            EngineHost.Frames(n);
        }

        public static void Seconds(float s)
        {
            EngineHost.Seconds(s);
        }

        public static string Label(string name)
        {
            return EngineHost.Find(name).GetComponent<TMP_Text>().text;
        }

        public static bool Shown(string name)
        {
            GameObject go = EngineHost.Find(name);
            return go != null && go.activeInHierarchy;
        }

        public static bool Logged(string text)
        {
            return EngineHost.Log.Exists(l => l.Contains(text));
        }
    }
}
