/*
 * Drives the game-over panel that offers a revive. On enable it shows the gold and rewarded-video
 * revive buttons according to coin count and ad readiness, centring whichever one stands alone,
 * and starts a countdown coroutine that ends the run through the game controller when it finishes.
 * Choosing a revive stops that countdown: paying gold revives at once, while the video path waits
 * for the ad-closed event, which revives on reward or restarts the countdown otherwise. A revive
 * switches the GUI to gameplay and performs the actual revive only when the transition-faded event
 * fires. It then sets the static reviveUsed flag, which makes CanRevive refuse until a restart
 * event clears it.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Sound;
using Assets.Scripts.Tools;
using System.Collections;
using TabTale.Plugins.PSDK;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class GameoverScreen : MonoBehaviour
    {
        #region Members

        [SerializeField] private GameObject reviveForGoldButton = default;
        [SerializeField] private TMP_Text reviveForGoldValueLabel = default;
        [SerializeField] private GameObject reviveForCommercial = default;
        [SerializeField] private TMP_Text reviveStartCountdown = default;
        /// <summary>
        /// Duration of the game-over countdown in seconds; Awake turns it into a per-second
        /// progress factor by dividing by it.
        /// </summary>
        [SerializeField] private float gameOverCountdown = default;
        public GameSettingsData gameSettingsData = default;

        private readonly int gameEnded = SoundManager.ClipNameToId("Gameover");
        /// <summary>
        /// Reciprocal of the countdown duration, e.g. 5 seconds gives 0.2, so the loop's progress t
        /// reaches 1 after 5 seconds of accumulated deltaTime.
        /// </summary>
        private float gameOverCountdownFactor = default;
        private GuiController guiController = default;
        private RectTransform reviveForGoldRectTransform = default;
        private Vector2 reviveForGoldDefaultPos = default;
        private Vector2 reviveForGoldCentralPos = default;

        private RectTransform reviveForRvRectTransform = default;
        private Vector2 reviveForRvDefaultPos = default;
        private Vector2 reviveForRvCentralPos = default;
        private GameController gameController = default;
        private Coroutine gameoverCountdown = default;
        /// <summary>
        /// Static, so it is shared by every instance and survives disabling the panel; only
        /// OnRestart clears it.
        /// </summary>
        public static bool reviveUsed = false;
        /// <summary>
        /// Cached and reused for each step of CountdownBeforeRevive instead of allocating a new
        /// wait per step.
        /// </summary>
        WaitForSeconds delayBetweenCount = new WaitForSeconds(0.4f);
        PsdkWrapper psdkWrapper;
        /// <summary>
        /// Minimum distance a run must reach before CanRevive allows a revive.
        /// </summary>
        const float passToRevive = 20;

        #endregion Members

        #region Initialize

        private void Awake()
        {
            gameOverCountdownFactor = 1f / gameOverCountdown;

            reviveForRvRectTransform = reviveForCommercial.GetComponent<RectTransform>();
            reviveForRvDefaultPos = reviveForRvRectTransform.anchoredPosition;
            reviveForRvCentralPos = reviveForRvDefaultPos;
            // The centred position keeps the default y and zeroes x, putting the button on its
            // anchor horizontally when the other button is hidden.
            reviveForRvCentralPos.x = 0;

            reviveForGoldRectTransform = reviveForGoldButton.GetComponent<RectTransform>();
            reviveForGoldDefaultPos = reviveForGoldRectTransform.anchoredPosition;
            reviveForGoldCentralPos = reviveForGoldDefaultPos;
            reviveForGoldCentralPos.x = 0;

            guiController = Singleton<GuiController>.Instance;

            gameController = Singleton<GameController>.Instance;

            psdkWrapper = PsdkSingleton<PsdkWrapper>.Instance;

            // Subscribed in Awake and removed in OnDestroy, so both handlers stay bound while the
            // panel is merely disabled.
            PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdDidClosedWithResultEvent += OnRewardVideoClosed;

            EventsManager.OnRestart += OnRestart;
        }

        private void OnRewardVideoClosed(bool rewarded)
        {
            // The ad-closed event is global, so closes that happen outside the game-over state are
            // ignored.
            if (Singleton<GuiController>.Instance.GetCurrentState() != GuiState.Gameover)
            {
                return;
            }

            if (rewarded)
            {
                StartRevive();
                PsdkWrapper.Instance.LogEvent("RV_complete", new System.Collections.Generic.Dictionary<string, object>() {
                                                                                { "game_time", PsdkWrapper.GetTimeForLogEvents() / 60 },
                                                                                { "type", "REVIVE" }
                                                                                });
            }
            else
            {
                // An unrewarded close starts a fresh countdown from the full duration, since the
                // earlier one was stopped when the ad was requested.
                gameoverCountdown = StartCoroutine(GameoverCountdown());
            }
        }

        private void OnDestroy()
        {
            EventsManager.OnRestart -= OnRestart;
            PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdDidClosedWithResultEvent -= OnRewardVideoClosed;
        }

        private void OnRestart()
        {
            reviveUsed = false;
        }

        private void OnEnable()
        {
            reviveForGoldValueLabel.text = gameSettingsData.reviveForGoldCost.ToString();

            // Reads the count through GameDataManager.GetCollectedCoinsCount, while
            // CanReviveForCoins and the gold click read playerData.coinsCollected directly.
            var canReviveForGold = GameDataManager.GetCollectedCoinsCount() >= gameSettingsData.reviveForGoldCost;

            // Each button is centred when the other one is hidden: the video button when gold is
            // unaffordable, the gold button when no ad is ready.
            SetRvButtonByCenter(!canReviveForGold);
            reviveForGoldButton.SetActive(canReviveForGold);

            var isRvReady = PsdkWrapper.Instance.IsRvReady();

            reviveForCommercial.SetActive(isRvReady);

            SetGoldReviveButtonByCenter(!isRvReady);

            PsdkWrapper.Instance.LogEvent("RV_impression", new System.Collections.Generic.Dictionary<string, object>() {
                                                                                { "game_time", PsdkWrapper.GetTimeForLogEvents() / 60 },
                                                                                { "type", "REVIVE" }
                                                                                });

            reviveStartCountdown.text = string.Empty;
            // Every enable restarts the countdown from the full duration.
            gameoverCountdown = StartCoroutine(GameoverCountdown());
        }

        private void SetRvButtonByCenter(bool byCenter)
        {
            reviveForRvRectTransform.anchoredPosition = byCenter ? reviveForRvCentralPos : reviveForRvDefaultPos;
        }

        private void SetGoldReviveButtonByCenter(bool byCenter)
        {
            reviveForGoldRectTransform.anchoredPosition = byCenter ? reviveForGoldCentralPos : reviveForGoldDefaultPos;
        }

        private bool CanReviveForCoins()
        {
            return GameDataManager.playerData.coinsCollected >= gameSettingsData.reviveForGoldCost;
        }
        #endregion Initialize

        #region UiEvents

        public void OnHomeClick()
        {
            // Stops the countdown so it cannot call OnGameOverCountdownEnded a second time after
            // this call.
            if (gameoverCountdown != null)
            {
                StopCoroutine(gameoverCountdown);
            }

            gameController.OnGameOverCountdownEnded();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Checks run in order: a revive already used, a short run, then no means to pay. Example:
        /// with a record of 100, a distance of 50 fails the final 60% test, while 70 passes; any
        /// distance under 20 is refused regardless.
        /// </summary>
        public bool CanRevive(float distancePassed)
        {
            if (reviveUsed)
            {
                return false;
            }

            if (distancePassed < passToRevive)
            {
                return false;
            }

            if (!CanReviveForCoins() && !PsdkWrapper.Instance.IsRvReady())
            {
                return false;
            }


            return distancePassed >= GameDataManager.playerData.distanceRecord * 0.6f;
        }

        public void OnReviveForGoldClick()
        {
            if (GameDataManager.playerData.coinsCollected < gameSettingsData.reviveForGoldCost)
            {
                SoundManager.Play("Error");
                return;
            }

            // Coins are spent before the revive starts, and the counter event updates the
            // displayed total.
            GameDataManager.playerData.coinsCollected -= gameSettingsData.reviveForGoldCost;
            EventsManager.RefreshCoinsCounter();

            StopCoroutine(gameoverCountdown);

            StartRevive();
        }

        public void OnReviveForCommercialClick()
        {
            PsdkWrapper.Instance.LogEvent("RV", new System.Collections.Generic.Dictionary<string, object>() {
                                                                                { "game_time", PsdkWrapper.GetTimeForLogEvents() / 60 },
                                                                                { "type", "REVIVE" }
                                                                                });
            // The countdown is paused while the ad plays; OnRewardVideoClosed restarts it or
            // revives, and if no ad is ready it restarts immediately.
            StopCoroutine(gameoverCountdown);

            if (psdkWrapper.IsRvReady())
            {
                psdkWrapper.ShowRewardAd();
            }
            else
            {
                gameoverCountdown = StartCoroutine(GameoverCountdown());
            }
        }

        #endregion UiEvents

        /// <summary>
        /// The revive does not happen here; Revive is attached to the transition-faded event before
        /// the GUI switches to gameplay.
        /// </summary>
        void StartRevive()
        {
            EventsManager.OnTransitionFaded += Revive;
            guiController.ChangeState(GuiState.Gameplay);
        }

        #region Countdowns

        private void Revive()
        {
            // Unsubscribes itself so the revive runs once per request, then sets the flag that
            // blocks further revives.
            EventsManager.OnTransitionFaded -= Revive;
            reviveUsed = true;
            gameController.Revive();
        }

        /// <summary>
        /// Shows 1, 2, 3 and Go! at 0.4-second intervals, about 1.6 seconds in all, then clears the
        /// label and requests the revive the same way StartRevive does.
        /// </summary>
        private IEnumerator CountdownBeforeRevive()
        {
            reviveStartCountdown.text = "1";
            yield return delayBetweenCount;

            reviveStartCountdown.text = "2";
            yield return delayBetweenCount;

            reviveStartCountdown.text = "3";
            yield return delayBetweenCount;

            reviveStartCountdown.text = "Go!";
            yield return delayBetweenCount;


            reviveStartCountdown.text = string.Empty;

            EventsManager.OnTransitionFaded += Revive;
            guiController.ChangeState(GuiState.Gameplay);
        }

        private IEnumerator GameoverCountdown()
        {
            SoundManager.Play(gameEnded);
            // Remaining seconds shown on the label; the "#0" format rounds, so 4.6 remaining
            // displays as "5".
            float timeElapsed = gameOverCountdown;

            // t is normalised progress from 0 to 1, independent of the label value, so the loop
            // ends after the configured duration whatever frame times occur.
            for (float t = 0; t < 1f; t += Time.deltaTime * gameOverCountdownFactor)
            {
                reviveStartCountdown.text = timeElapsed.ToString("#0");
                timeElapsed -= Time.deltaTime;

                yield return null;
            }

            // Reached only if the coroutine was not stopped by a revive or home click, ending the
            // run.
            gameController.OnGameOverCountdownEnded();
        }

        #endregion Countdowns

        /// <summary>
        /// One-shot transition-faded handler: it removes itself first, then returns to the main
        /// menu.
        /// </summary>
        private void ResetBackgroundAfterGameover()
        {
            EventsManager.OnTransitionFaded -= ResetBackgroundAfterGameover;
            gameController.OnReturnToMainMenu();
        }
    }
}
