/*
 * Plays the start menu, daily prize, store, settings, pause, back key and revive rules through
 * TestScene's session helpers, checking GUI state, labels, PlayerPrefs and the save after each
 * step. Relaunch takes a callback that edits the save and the prefs for the next launch, so tests
 * set coins, records and prize dates without playing for them. Static flags for tests pick a
 * branch directly: purchase approval, a ready rewarded video and ready locations.
 */
using System;
using System.Linq;
using Assets.Editing;
using Assets.Runtime.Data;
using Assets.Scripts.Core;
using Assets.Scripts.Level;
using Assets.Scripts.Player;
using Assets.Scripts.UI;
using TabTale.Plugins.PSDK;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static Tests.TestScene;

namespace Tests
{
    /// <summary>The jobs of the start, played through the scene as a session would, and the rules they rest on.</summary>
    public class SceneTests
    {
        /// <summary>
        /// Moves the last prize five hours back, in the general date format. The timing test shows
        /// this makes the prize due, while three hours does not.
        /// </summary>
        private static void PrizeDue(PlayerData data)
        {
            data.LastPrizeOpenedDate = DateTime.Now.AddHours(-5).ToString("G");
        }

        [Fact]
        public void LaunchShowsTheStartMenuWithBestScoreAndCoins_ASecondLaunchFindsTheSavedCoins()
        {
            Load();
            Assert.Equal(GuiState.StartMenu, State);
            Assert.False(Shown("GameplayScreen"));
            Assert.True(Shown("OnStartGameClick") && Shown("GreenCross"));
            Assert.Equal("0", Label("Coins"));
            // The callback writes 345 coins and a best score of 42, and the next launch must show
            // both.
            Relaunch(d =>
            {
                d.coinsCollected = 345;
                PlayerPrefs.SetInt("best_score", 42);
            });
            Assert.Equal("345", Label("Coins"));
            Assert.Equal("Best 42", Label("BestScore"));
        }

        [Fact]
        public void DailyPrizeTiming_AFreshInstallWaitsTheRestorePeriod_APastDateShowsThePrize()
        {
            Load();
            Assert.Equal(GuiState.StartMenu, State);
            // A fresh install shows no countdown to the next prize on the start menu.
            Assert.False(Shown("UntilNewPrize"));
            // Five hours after the install, the next launch finds the first prize due.
            Relaunch(d => d.LastPrizeOpenedDate = DateTime.Parse(d.LastPrizeOpenedDate).AddHours(-5).ToString("G"));
            Assert.Equal(GuiState.DailyPrize, State);
            // Three hours since the last prize is too short, so the launch lands on the start menu
            // instead of the prize.
            Relaunch(d => d.LastPrizeOpenedDate = DateTime.Now.AddHours(-3).ToString("G"));
            Assert.Equal(GuiState.StartMenu, State);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DailyPrizeOpensTheBoxAddsTheCoinsAndAsksAboutTheNotification(bool yes)
        {
            Load();
            Relaunch(PrizeDue);
            Go("OnOpenPrizeClick", 1.1f);
            Assert.Equal("OpenBox", EngineHost.Find("PrizeBox").GetComponent<Animator>().CurrentState);
            Assert.True(Logged("[audio] play Gift"));
            Seconds(4f);
            Assert.Equal(GuiState.AskAboutNotification, State);
            // The first prize pays 100 coins, marks itself received in memory and in PlayerPrefs,
            // and sets the next gift 3.9 to 4.0 hours from now.
            Assert.Equal(100, Data.coinsCollected);
            Assert.Equal("+100", Label("TotalCoinsGained"));
            Assert.True(DailyPrize.firstPrizeReceived);
            Assert.Equal(1, PlayerPrefs.GetInt(DailyPrize.FirstPrizeReceived));
            Assert.InRange((GiftNotification.nextGiftTime - DateTime.Now).TotalHours, 3.9, 4.0);
            Go(yes ? "OnYesClick" : "OnNoClick");
            Assert.Equal(GuiState.StartMenu, State);
            // Back on the menu, the countdown reads just under four hours.
            Assert.StartsWith("03:59:", Label("UntilNewPrizeText"));
            // Only a yes schedules local notification 0 and stores 1 in the notify pref; a no
            // stores 0.
            Assert.Equal(yes, LocalNotification.Scheduled.Contains(0));
            Assert.Equal(yes ? 1 : 0, PlayerPrefs.GetInt(DailyPrize.NotifyAboutDailyPrize));
        }

        [Fact]
        public void StoreShowsThePacksDeclinesThePurchaseAndKeepsTheVideoButtonDisabled()
        {
            Load();
            Go("OnStoreClick");
            Assert.Equal(GuiState.Store, State);
            Assert.Equal(new[] { "200", "600", "2000", "30" }, new[] { "SmallPackCoins", "MediumPackCoins", "BigPackCoins", "VideoCoins" }.Select(Label));
            Assert.Contains("USD", Label("BigPackCost"));
            // Without purchase approval, the small pack adds no coins and leaves ads enabled.
            Click("OnSmallPackClick");
            Frames(2);
            Assert.Equal(0, Data.coinsCollected);
            Assert.Equal(0, PlayerPrefs.GetInt(PsdkWrapper.AdsDisabledKey));
            // The video button must not be white, which shows it as disabled.
            Assert.NotEqual(Color.white, EngineHost.Find("OnWatchRVForCoinsClick").GetComponent<Image>().color);
            Go("StoreScreen.OnHomeClick");
            Assert.Equal(GuiState.StartMenu, State);
        }

        [Fact]
        public void AnApprovedPurchaseAddsItsPackAndDisablesAds()
        {
            Load();
            // The static approval flag makes the store approve the purchase.
            UnityPurchasing.ApprovePurchasesForTests = true;
            Go("OnStoreClick");
            Click("OnMediumPackClick");
            Frames(2);
            Assert.Equal(600, Data.coinsCollected);
            Assert.Equal("600", Label("Coins"));
            Assert.Equal(1, PlayerPrefs.GetInt(PsdkWrapper.AdsDisabledKey));
        }

        [Fact]
        public void GuiStates_TheGreenCrossShowsOnMenusAndOpensTheStoreThere_ReturningHomeBeforeTheFirstPrizeOpensIt()
        {
            Load();
            Go("OnCoinsCounterClick");
            Assert.Equal(GuiState.Store, State);
            Assert.False(Shown("GreenCross"));
            // A second click on the coin counter keeps the store open.
            Go("OnCoinsCounterClick");
            Assert.Equal(GuiState.Store, State);
            Go("StoreScreen.OnHomeClick");
            Assert.True(Shown("GreenCross"));
            Go("OnSettingsClick");
            Assert.True(Shown("GreenCross") && Shown("SettingsScreen") && !Shown("StartMenuScreen"));
            Go("SettingsScreen.OnHomeClick");
            Go("OnStartGameClick");
            Assert.False(Shown("GreenCross"));
            // Before the first prize has been received, asking for the start menu lands on the
            // daily prize instead; once the flag is set, the menu is reached.
            GuiController.Instance.ChangeState(GuiState.StartMenu);
            Assert.Equal(GuiState.DailyPrize, State);
            DailyPrize.firstPrizeReceived = true;
            GuiController.Instance.ChangeState(GuiState.StartMenu);
            Assert.Equal(GuiState.StartMenu, State);
        }

        [Fact]
        public void SettingsSwitchTheScheme_StoreNumbers_OpenTheLinks_AndTheSchemeIsRemembered()
        {
            Load();
            Go("OnSettingsClick");
            Assert.Equal("Drag", Label("InputToggleText"));
            Click("InputToggle");
            Seconds(1f);
            Assert.False(ControlSchemeManager.IsDrag);
            Assert.Equal("Buttons", Label("InputToggleText"));
            Click("EditingTab");
            Assert.True(Shown("EditingPanel") && !Shown("GeneralPanel"));
            // Each field is typed twice, first with numbers, then with words. The stored values
            // must still be the numbers, so text that is not a number leaves them unchanged.
            foreach (string text in new[] { "2.5", "fast" })
            {
                Assert.Null(Session.Type("SideInputSpeed", text));
                Assert.Null(Session.Type("PickupMinimumDistance", text == "fast" ? "far" : "0.8"));
            }
            Assert.Equal(2.5f, PlayerPrefs.GetFloat(ControlSchemeManager.SideInputSpeedKey));
            Assert.Equal(2.5f, UnityEngine.Object.FindObjectOfType<PlayerInputButtons>().Speed);
            Assert.Equal(0.8f, PlayerPrefs.GetFloat("PickupMinimumDistance"));
            Assert.Equal(0.8f, PlayerMapLinker.Instance.MinimumPickupDistance);
            Click("GeneralTab");
            Assert.False(Shown("OnPrivacySettingsButtonClick"));
            foreach (string link in new[] { "ForParents.PrivacyPolicy", "ForParents.TermsOfUse", "WebLinkButton" })
            {
                Click(link);
            }
            Assert.Equal(3, EngineHost.Log.Count(l => l.StartsWith("[app] OpenURL https://publisher.example/")));
            // Even with locations ready, the more-apps button stays hidden on the menu.
            PsdkWrapper.LocationsReadyForTests = true;
            Go("SettingsScreen.OnHomeClick");
            Assert.Equal("OnShowMoreAppsClick is hidden", Session.Click("OnShowMoreAppsClick"));
            // The button scheme must still be chosen after a relaunch.
            Relaunch();
            Assert.False(ControlSchemeManager.IsDrag);
            Go("OnSettingsClick");
            Assert.Equal("Buttons", Label("InputToggleText"));
        }

        [Fact]
        public void TheEditingTabShowsTheStoredPickupDistance_ItsSliderSetsTheSideSpeedAndItsLabel()
        {
            Load();
            // The pref is stored before the tab opens, and the field must show it as 0.8f formats
            // in the current culture.
            PlayerPrefs.SetFloat(GameEditingManager.PickupMinimumDistanceKey, 0.8f);
            Go("OnSettingsClick");
            Click("EditingTab");
            Frames(1);
            Assert.Equal(0.8f.ToString(), EngineHost.Find("PickupMinimumDistance").GetComponent<InputField>().text);
            // Typing into the slider sets its value, which must reach the side speed pref, the
            // buttons' speed and the slider label.
            Assert.Null(Session.Type("SideSpeedSlider", "1.5"));
            Assert.Equal(1.5f, PlayerPrefs.GetFloat(ControlSchemeManager.SideInputSpeedKey));
            Assert.Equal(1.5f, UnityEngine.Object.FindObjectOfType<PlayerInputButtons>().Speed);
            Assert.Equal("1.5", EngineHost.Find("SliderLabel").GetComponent<Text>().text);
        }

        [Fact]
        public void ClearSavesResetsTheSaveAndQuits()
        {
            Load();
            Relaunch(d =>
            {
                d.coinsCollected = 500;
                PlayerPrefs.SetInt(GameController.TutorialPlayedKey, 1);
            });
            Go("OnSettingsClick");
            Click("EditingTab");
            // Clearing the saves asks the app to quit. The next launch keeps the data folder and
            // must find the 500 coins gone and the tutorial flag back at 0.
            Click("OnClearSavesClick");
            Assert.True(EngineHost.QuitRequested);
            Load(keepData: true);
            Assert.Equal(0, Data.coinsCollected);
            Assert.Equal(0, PlayerPrefs.GetInt(GameController.TutorialPlayedKey));
        }

        [Fact]
        public void ShareProgressShowsTheCollection_TheBestScoreScreenOpensOnlyAfterTheFirstPrize()
        {
            Load();
            Go("OnShareProgressClick");
            Assert.Equal(GuiState.ShareProgress, State);
            // Only the first of four skins is owned at the start, so its lock label is empty and
            // the other three show a question mark.
            Assert.Equal("My collection 1/4", Label("CollectionBest"));
            Assert.Equal(new[] { "", "?", "?", "?" }, Enumerable.Range(0, 4).Select(i => Label("SkinIcon" + i + "Lock")));
            Assert.Equal("PigIcon", EngineHost.Find("SkinIcon0").GetComponent<Image>().sprite.name);
            Go("ShareProgressScreen.OnHomeClick");
            // The best-score button does nothing until the first prize is received.
            Go("OnBestScoreClick");
            Assert.Equal(GuiState.StartMenu, State);
            DailyPrize.firstPrizeReceived = true;
            Go("OnBestScoreClick");
            Assert.Equal(GuiState.ShareDistanceRecord, State);
        }

        [Fact]
        public void TheFirstStartRunsTheTutorial_LaterStartsRunTheGame_HomeResetsTheLevel()
        {
            Load();
            Go("OnStartGameClick");
            Assert.Equal(GuiState.Gameplay, State);
            Assert.True(GameController.move);
            // The first start runs the tutorial, with the distance counter hidden. Going home
            // through pause stops the game and resets the passed distance to 0.
            Assert.True(Logged("Subscribing To Game Events::True"));
            Assert.False(Shown("DistancePassed"));
            Click("OnPauseClick");
            Go("PauseScreen.OnHomeClick");
            Assert.Equal(GuiState.StartMenu, State);
            Assert.False(GameController.move);
            Assert.Equal(0f, LevelMover.Instance.GetPassedDistance());
            PlayerPrefs.SetInt(GameController.TutorialPlayedKey, 1);
            Go("OnStartGameClick");
            Seconds(1f);
            Assert.True(Shown("DistancePassed"));
            Assert.True(LevelMover.Instance.GetPassedDistance() > 0f);
        }

        [Fact]
        public void PauseStopsTimeAndResumeCountsDown321()
        {
            Load();
            Go("OnStartGameClick");
            Click("OnPauseClick");
            Assert.Equal(GuiState.Pause, State);
            Assert.Equal(0f, Time.timeScale);
            Click("OnUnpauseClick");
            // Reads the countdown label 15 frames into each of three 30-frame windows; the three
            // readings must be 3, 2 and 1.
            var shown = Enumerable.Range(0, 3).Select(_ =>
            {
                Frames(15);
                string s = Label("PauseCountdown");
                Frames(15);
                return s;
            }).ToArray();
            Assert.Equal(new[] { "3", "2", "1" }, shown);
            Seconds(1f);
            Assert.Equal(GuiState.Gameplay, State);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(GuiController.paused);
        }

        [Fact]
        public void TheBackKeyPausesResumesGoesHomeOrQuits_TheBackgroundPausesARun()
        {
            Load();
            Go("OnStoreClick");
            // Escape in the store returns home, and in a run it pauses. Pressed again, it resumes
            // after the countdown. Going to the background and back pauses a run, and escape on
            // the start menu asks to quit.
            Session.Key("escape");
            Seconds(1.5f);
            Assert.Equal(GuiState.StartMenu, State);
            Go("OnStartGameClick");
            Session.Key("escape");
            Assert.Equal(GuiState.Pause, State);
            Session.Key("escape");
            Seconds(2.5f);
            Assert.Equal(GuiState.Gameplay, State);
            EngineHost.ApplicationPause(true);
            EngineHost.ApplicationPause(false);
            Assert.Equal(GuiState.Pause, State);
            Go("PauseScreen.OnHomeClick");
            Assert.Equal(GuiState.StartMenu, State);
            Session.Key("escape");
            Assert.True(EngineHost.QuitRequested);
        }

        /// <summary>
        /// Each row after the first changes one condition of the passing first row. A used revive,
        /// a distance of 19, 49 coins, or 59 against a record of 100 (under 60%) refuse the revive.
        /// Zero coins with a video ready, or 61 against 100, still allow it.
        /// </summary>
        [Theory]
        [InlineData(false, 100f, 50, 0f, false, true)]
        [InlineData(true, 100f, 50, 0f, false, false)]
        [InlineData(false, 19f, 50, 0f, false, false)]
        [InlineData(false, 100f, 49, 0f, false, false)]
        [InlineData(false, 100f, 0, 0f, true, true)]
        [InlineData(false, 61f, 50, 100f, false, true)]
        [InlineData(false, 59f, 50, 100f, false, false)]
        public void ReviveNeedsTheRunsOnlyChance20DistanceCoinsOrAVideoAnd60PercentOfTheRecord(bool used, float distance, int coins, float record, bool video, bool expected)
        {
            Load();
            // reviveUsed is static, so it is set directly instead of playing to a second game
            // over.
            GameoverScreen.reviveUsed = used;
            PsdkWrapper.RvReadyForTests = video;
            Data.coinsCollected = coins;
            Data.distanceRecord = record;
            Assert.Equal(expected, EngineHost.Find("GameoverScreen").GetComponent<GameoverScreen>().CanRevive(distance));
        }

        [Fact]
        public void DragAndSideButtonsMoveThePlayerBetweenLanesInTheirSchemeOnly()
        {
            Load();
            Go("OnStartGameClick");
            PlayerController player = PlayerController.Instance;
            // Each input is either a drag distance or a button name and a hold length separated by
            // a space. After it, the test waits 30 frames and returns the target lane.
            Func<string, int> drag = dx =>
            {
                Assert.Null(dx.Contains(' ') ? Session.Hold(dx.Split(' ')[0], int.Parse(dx.Split(' ')[1])) : Session.Drag("PlayField", float.Parse(dx)));
                Frames(30);
                return (int)player.TargetPositionX;
            };
            Assert.Equal(4, (int)player.TargetPositionX);
            // A short drag moves one lane towards its side, left as right; a long one several, up to the edge.
            Assert.Equal(new[] { 3, 4, 6, 8, 0 }, new[] { "-20", "20", "60", "200", "-600" }.Select(drag));
            // In the drag scheme the side buttons are not shown. After the switch, a drag of 60
            // from lane 0 leaves the lane unchanged, and holds of 18 and 12 move three lanes right
            // and then two left.
            Assert.Equal("LeftInput is not shown", Session.Hold("LeftInput", 10));
            ControlSchemeManager.SetScheme(ControlSchemeManager.SideInputKey);
            Frames(1);
            Assert.Equal(new[] { 0, 3, 1 }, new[] { "60", "RightInput 18", "LeftInput 12" }.Select(drag));
        }
    }
}
