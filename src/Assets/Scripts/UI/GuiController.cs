/*
 * Drives the game's screen flow. Each GuiState maps to a set of UI objects, and ChangeState swaps
 * them, usually behind a full-screen image that fades in and out on unscaled time, so it still
 * runs while the game is paused. When that image is fully opaque, EventsManager.TransitionFaded is
 * raised. Pause, unpause and return-home logic attach one-shot handlers to that event so their
 * work happens while the screen is covered. Pausing sets Time.timeScale to zero and a three-step
 * countdown restores it. The back key and app backgrounding feed the same pause, home and quit
 * paths, and the more-apps button depends on internet access and PSDK readiness.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Sound;
using Assets.Scripts.Tools;
using Assets.Scripts.Tutorial;
using System;
using System.Collections;
using System.Collections.Generic;
using TabTale.Plugins.PSDK;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
	public class GuiController : Singleton<GuiController>
	{
		[SerializeField]
		private GameObject gameplay;
		[SerializeField]
		private GameObject store;
		[SerializeField]
		private GameObject[] shareDistanceRecord;
		[SerializeField]
		private GameObject pauseMenu;
		[SerializeField]
		private GameObject startMenu;
		[SerializeField]
		private GameObject gameover;
		[SerializeField]
		private GameObject[] dailyPrize;
		[SerializeField]
		private GameObject notification;
		[SerializeField]
		private GameObject skinScroller;
		[SerializeField]
		private GameObject tutorial;
		[SerializeField]
		private GameObject settings;
		[SerializeField]
		private GameObject[] shareProgress;
		[SerializeField]
		private TMP_Text pauseMenuContdown;
		[SerializeField]
		private float transitionFadeSpeed = 2f;
		[Space(10f)]
		[SerializeField]
		private AnimationCurve fadeCurve;
		[SerializeField]
		private Image transitionFade;
		/// <summary>
		/// Working copy of the fade image's color. Its alpha is changed here and then the whole
		/// struct is assigned back to the image.
		/// </summary>
		private Color transitionColor;
		[Space(10f)]
		[SerializeField]
		private GameoverScreen gameoverScreen;
		[SerializeField]
		private BulletTimeButton bulletTimeButton;
		[SerializeField]
		private ShareProgressScreen shareProgressScreen;
		[Space(10f)]
		[SerializeField]
		private Image[] shareIcons;
		[SerializeField]
		private Sprite androidShareIcon;
		[SerializeField]
		private GameObject noInternetConnectionPopup;
		[SerializeField]
		private GameObject pausePopUp;
		[SerializeField]
		private CommonButton moreAppsBtn;
		[HideInInspector]
		public static bool paused = false;
		/// <summary>
		/// Filled in Awake with eleven states. ChangeState and FadeoutToState index it directly, so
		/// a state without an entry throws KeyNotFoundException.
		/// </summary>
		private readonly Dictionary<GuiState, GameObject[]> states = new Dictionary<GuiState, GameObject[]>(10);
		private PsdkWrapper psdkWrapper;
		private readonly WaitForSeconds delayBetweenAnimations = new WaitForSeconds(1f);
		private GuiState state;
		/// <summary>
		/// Read only by ChangeState, to pick the transition style and speed.
		/// </summary>
		private GuiState prevState;
		private int backToMainSound = SoundManager.ClipNameToId("BackToMain");
		private int pauseSound;
		private int pauseCountDown;
		private int unpaused;
		private float appPausedAt;
		private BackgroundSoundController backgroundSoundController;
		private GameController gameController;
		private CoinsCounter coinsCounter;
		/// <summary>
		/// The time scale in effect when pause was pressed, so a non-1 scale comes back unchanged
		/// on unpause.
		/// </summary>
		private float timeScaleOnPause;
		/// <summary>
		/// True from an unpause click until OnUnpause runs. It blocks a second countdown and also
		/// blocks OnHomeClick during the countdown.
		/// </summary>
		private bool unpausedClicked;

		private void Awake()
		{
			// The fade image starts fully opaque, so the first screen stays covered until
			// something fades it from 1 to 0, as FadeoutToState does.
			this.transitionColor = this.transitionFade.color;
			this.transitionColor.a = 1f;
			this.transitionFade.color = this.transitionColor;
			this.coinsCounter = base.GetComponent<CoinsCounter>();
			this.backgroundSoundController = Singleton<BackgroundSoundController>.Instance;
			this.gameController = Singleton<GameController>.Instance;
			this.pauseSound = SoundManager.ClipNameToId("Pause");
			this.pauseCountDown = SoundManager.ClipNameToId("Pause_Countdown");
			this.unpaused = SoundManager.ClipNameToId("Unpaused");
			EventsManager.OnInternetBecomeAvailable += OnInternetBecomeAvailable;
			this.states.Add(GuiState.Gameplay, new GameObject[] { this.gameplay });
			// The start menu and the skin scroller are shown and hidden together as one state.
			this.states.Add(GuiState.StartMenu, new GameObject[] { this.startMenu, this.skinScroller });
			this.states.Add(GuiState.Gameover, new GameObject[] { this.gameover });
			this.states.Add(GuiState.Store, new GameObject[] { this.store });
			this.states.Add(GuiState.DailyPrize, this.dailyPrize);
			this.states.Add(GuiState.Tutorial, new GameObject[] { this.tutorial });
			this.states.Add(GuiState.Settings, new GameObject[] { this.settings });
			this.states.Add(GuiState.AskAboutNotification, new GameObject[] { this.notification });
			this.states.Add(GuiState.ShareDistanceRecord, this.shareDistanceRecord);
			this.states.Add(GuiState.Pause, new GameObject[] { this.pauseMenu });
			this.states.Add(GuiState.ShareProgress, this.shareProgress);
			this.psdkWrapper = PsdkSingleton<PsdkWrapper>.Instance;
			// On Android every share icon gets the Android sprite, and SetNativeSize resizes it to
			// that sprite's pixel size.
			if (Application.platform == RuntimePlatform.Android) {
				foreach (Image img in this.shareIcons) {
					img.sprite = this.androidShareIcon;
					img.SetNativeSize();
				}
			}
			this.moreAppsBtn.OnEnabled += this.OnMoreAppsBtnEnabled;
		}

		private void OnInternetBecomeAvailable(bool available)
		{
			this.moreAppsBtn.ShowButton(available && PsdkSingleton<PsdkWrapper>.Instance.IsLocationReady("moreApps"));
		}

		private void OnDisable()
		{
			EventsManager.OnInternetBecomeAvailable -= OnInternetBecomeAvailable;
			this.moreAppsBtn.OnEnabled -= this.OnMoreAppsBtnEnabled;
		}

		public void ChangeState(GuiState newState)
		{
            // Until the first daily prize is received, a return to StartMenu from Gameover,
            // Gameplay or ShareDistanceRecord is redirected to DailyPrize. For example, Gameover
            // with StartMenu requested becomes DailyPrize and takes the normal faded path.
            if (!DailyPrize.firstPrizeReceived)
            {
                if (this.state == GuiState.Gameover || this.state == GuiState.Gameplay || this.state == GuiState.ShareDistanceRecord)
                {
                    if (newState == GuiState.StartMenu)
                    {
                        newState = GuiState.DailyPrize;
                    }
                }
            }

            if (newState == GuiState.Store)
			{
				PsdkSingleton<PsdkWrapper>.Instance.LogEvent("RV_impression", new Dictionary<string, object>
				{
					{
						"game_time",
						PsdkWrapper.GetTimeForLogEvents() / 60
					},
					{
						"type",
						"COINS"
					}
				});
			}

			// The ambient sound switches at once, before any fade starts.
			this.backgroundSoundController.SwitchAmbient(newState);
			// The objects to hide are read from the current state before that state is overwritten
			// below.
			GameObject[] hide = this.states[this.state];
			GameObject[] show = this.states[newState];
			
			this.prevState = this.state;
			this.state = newState;

			// Leaving Gameover or Gameplay for the start menu uses ReturnToMainMenu. Its extra
			// one-second wait applies only when coming from Gameover.
			if ((this.prevState == GuiState.Gameover || this.prevState == GuiState.Gameplay) && this.state == GuiState.StartMenu)
			{
				base.StartCoroutine(this.ReturnToMainMenu(hide, show, this.prevState != GuiState.Gameplay, this.transitionFadeSpeed));
			}
			else if (this.state == GuiState.Pause)
			{
				// Pause swaps objects on the same frame without a fade. OnTransition still raises
				// TransitionFaded.
				this.OnTransition(hide, show);
			}
			else
			{
				float speed = this.transitionFadeSpeed;
				// Doubling halves each fade half. With transitionFadeSpeed 2, each half lasts
				// about 1/2 s; doubled to 4, it lasts about 1/4 s.
				if (this.state == GuiState.Gameover || (this.prevState == GuiState.Gameover && this.state == GuiState.Gameplay) || this.prevState == GuiState.Pause)
				{
					speed *= 2f;
				}
				base.StartCoroutine(this.MakeTransition(hide, show, speed));
			}
		}

		private void SetOriginOfScreen(GuiState guiState)
		{
		}

		/// <summary>
		/// The objects are swapped only while the screen is fully covered, so the whole transition
		/// takes about 2/speed seconds.
		/// </summary>
		private IEnumerator MakeTransition(GameObject[] hide, GameObject[] show, float speed)
		{
			yield return this.FadeTransitionImage(0f, 1f, speed);
			this.OnTransition(hide, show);
			yield return this.FadeTransitionImage(1f, 0f, speed);
		}

		/// <summary>
		/// Fades in and out without changing state and only raises TransitionFaded, so listeners
		/// can act behind the cover.
		/// </summary>
		private IEnumerator FlashScreenCoroutine(float speed)
		{
			yield return this.FadeTransitionImage(0f, 1f, speed);
			EventsManager.TransitionFaded();
			yield return this.FadeTransitionImage(1f, 0f, speed);
		}

		/// <summary>
		/// TransitionFaded is raised before the swap. The green cross is forced on because
		/// StartMenu is a state that shows it.
		/// </summary>
		private IEnumerator ReturnToMainMenu(GameObject[] hide, GameObject[] show, bool playGameOverAnimation, float speed)
		{
			if (playGameOverAnimation)
			{
				yield return this.delayBetweenAnimations;
            }
			yield return this.FadeTransitionImage(0f, 1f, speed);
            EventsManager.TransitionFaded();
			
			foreach (GameObject obj in hide)
			{
				obj.SetActive(false);
			}
			foreach (GameObject obj in show)
			{
				obj.SetActive(true);
			}

			this.coinsCounter.SetGreenCrossVisible(true);
			yield return this.FadeTransitionImage(1f, 0f, speed);

		}

		private void ShowInterstitial()
		{
			this.psdkWrapper.ShowSessionStart(null);
		}

		private void OnApplicationPause(bool pauseStatus)
		{
			if (pauseStatus)
			{
				// Records when the app went to the background so the absence can be measured on
				// resume.
				this.appPausedAt = Time.realtimeSinceStartup;
				if (this.state == GuiState.Gameplay)
				{
					// Going to the background during gameplay pauses the game. OnPauseClick still
					// returns early if GameController.move is false.
					this.OnPauseClick();
				}
            }
			else
			{
				// After more than 300 s (up to an hour) in the background, a session-start ad is
				// shown, but only outside gameplay; after more than an hour the scene reloads.
				if (Time.realtimeSinceStartup - appPausedAt > 300f && (Time.realtimeSinceStartup - appPausedAt) / 60 <= 60f)
				{
					// No session-start ad is shown while the gameplay screen is active.
					if (!this.gameplay.gameObject.activeInHierarchy)
					{
						this.psdkWrapper.ShowSessionStart(false, null);
					}
                }
				else if ((Time.realtimeSinceStartup - appPausedAt) / 60 > 60f)
				{
					// Loads build scene index 0 and replaces every loaded scene.
					SceneManager.LoadScene(0, LoadSceneMode.Single);

				}
            }
		}

		/// <summary>
		/// TransitionFaded is raised before the swap, so one-shot handlers such as OnUnpause and
		/// RecycleScene run before the new state's objects are activated.
		/// </summary>
		private void OnTransition(GameObject[] hide, GameObject[] show)
		{
			EventsManager.TransitionFaded();

			foreach (GameObject obj in hide)
			{
				obj.SetActive(false);
			}
			foreach (GameObject obj in show)
			{
				obj.SetActive(true);
			}

			this.coinsCounter.SetGreenCrossVisible(this.ShowGreenCrossState(this.state));
		}

		public void FlashScreen()
		{
			base.StartCoroutine(this.FlashScreenCoroutine(this.transitionFadeSpeed));
		}

		/// <summary>
		/// t rises by unscaledDeltaTime * speed each frame, so the fade runs even at timeScale 0
		/// and lasts about 1/speed seconds; speed 2 gives about 0.5 s. fadeCurve shapes the alpha
		/// between from and to. The image blocks raycasts from the start of a fade-in until a
		/// fade-out ends. After the loop, alpha is snapped to the target value, because t stops
		/// before reaching exactly 1.
		/// </summary>
		private IEnumerator FadeTransitionImage(float from, float to, float speed)
		{
			if (from < 0.1f)
			{
				this.transitionFade.raycastTarget = true;
			}
			for (float t = 0f; t < 1f; t += Time.unscaledDeltaTime * speed)
			{
				this.transitionColor.a = Mathf.Lerp(from, to, this.fadeCurve.Evaluate(t));
				this.transitionFade.color = this.transitionColor;
				yield return null;
			}
			if (to < 0.1f)
			{
				this.transitionFade.raycastTarget = false;
			}
			this.transitionColor.a = to;
			this.transitionFade.color = this.transitionColor;
			yield break;
		}

		/// <summary>
		/// Hides the current state's objects unless it is already the target, shows the target's
		/// objects, then fades from opaque to clear. It assumes the screen is already covered. It
		/// skips the ambient switch, prevState and TransitionFaded.
		/// </summary>
		public void FadeoutToState(GuiState startState)
		{
			if (this.state != startState)
			{
				GameObject[] guiElements = this.states[this.state];
				foreach (GameObject gameObject in guiElements)
				{
					gameObject.SetActive(false);
				}
			}
			this.state = startState;
			GameObject[] guiElementsAppear = this.states[this.state];
			foreach (GameObject gameObject in guiElementsAppear)
			{
				gameObject.SetActive(true);
			}
			base.StartCoroutine(this.FadeTransitionImage(1f, 0f, this.transitionFadeSpeed));
		}

		public void OnStoreClick()
		{
			PsdkSingleton<PsdkWrapper>.Instance.LogEvent("iap_shop", new Dictionary<string, object>
			{
				{
					"game_time",
					PsdkWrapper.GetTimeForLogEvents() / 60
				},
				{
					"type",
					"COINS"
				}
			});
			this.ChangeState(GuiState.Store);
		}

		public void OnTutorialClick()
		{
			this.ChangeState(GuiState.Tutorial);
		}

		public void OnShareProgressClick()
		{
			this.ChangeState(GuiState.ShareProgress);
		}

		public void OnSettingsClick()
		{
			this.ChangeState(GuiState.Settings);
		}

		public void OnBestScoreClick()
		{
            // The best-score screen stays closed until the first daily prize has been received.
            if (!DailyPrize.firstPrizeReceived)
            {
                return;
            }
			this.ChangeState(GuiState.ShareDistanceRecord);
		}

		public GuiState GetCurrentState()
		{
			return this.state;
		}

		public void OnShowMoreAppsClick()
		{
			if (!InternetChecker.InternetAvaiable)
			{
				this.ShowNoInternetConnectionPopup();
			}
			else
			{
				this.psdkWrapper.Show("moreApps");
			}
		}

		public void ShowNoInternetConnectionPopup()
		{
			this.noInternetConnectionPopup.SetActive(true);
		}

		public void ShowSceneTransition()
		{
		}

		public void OnCoinsCounterClick()
		{
			// The coins counter opens the store only in states where the green cross is shown.
			if (!this.ShowGreenCrossState(this.state))
			{
				return;
			}
			this.OnStoreClick();
		}

		public void OnPauseClick()
		{
			// Pausing is ignored unless GameController.move is true.
			if (!GameController.move)
			{
				return;
			}
			SoundManager.Play(pauseSound);
			GuiController.paused = true;
			this.pausePopUp.SetActive(true);
			this.pauseMenuContdown.text = string.Empty;
			// ChangeState(Pause) swaps the objects at once, then the current scale is saved and
			// time stops.
			this.ChangeState(GuiState.Pause);
			this.timeScaleOnPause = Time.timeScale;
			Time.timeScale = 0f;
		}

		public void OnUnpauseClick()
		{
			if (this.unpausedClicked)
			{
				return;
			}
			this.unpausedClicked = true;
			pausePopUp.SetActive(false);
			StartCoroutine(this.UnPause());
		}

		/// <summary>
		/// The countdown waits on real time because timeScale is 0 and WaitForSeconds would never
		/// finish. OnUnpause is subscribed before ChangeState(Gameplay). Coming from Pause,
		/// ChangeState uses a double-speed MakeTransition, whose midpoint event runs OnUnpause
		/// while the screen is covered. The countdown takes about 1.5 s before that.
		/// </summary>
		private IEnumerator UnPause()
		{
			this.pauseMenuContdown.text = "3";
			SoundManager.Play(this.pauseCountDown);
			yield return this.WaitForRealtimeSeconds(0.5f);
			this.pauseMenuContdown.text = "2";
			SoundManager.Play(this.pauseCountDown);
			yield return this.WaitForRealtimeSeconds(0.5f);
			this.pauseMenuContdown.text = "1";
			SoundManager.Play(this.pauseCountDown);
			yield return this.WaitForRealtimeSeconds(0.5f);
			SoundManager.Play(this.unpaused);
			EventsManager.OnTransitionFaded += this.OnUnpause;
			this.ChangeState(GuiState.Gameplay);
			yield break;
		}

		private void OnUnpause()
		{
			// Unsubscribes first so that later TransitionFaded events do not run this handler
			// again.
			EventsManager.OnTransitionFaded -= this.OnUnpause;
			GuiController.paused = false;
			this.unpausedClicked = false;
			Time.timeScale = this.timeScaleOnPause;
		}

		/// <summary>
		/// Subtracts each frame's unscaled delta until the given duration has passed.
		/// </summary>
		private IEnumerator WaitForRealtimeSeconds(float duration)
		{
			while (duration > 0f)
			{
				duration -= Time.unscaledDeltaTime;
				yield return null;
			}
			yield break;
		}

		public void OnHomeClick()
		{
			if (this.unpausedClicked)
			{
				return;
			}
			// RecycleScene is attached before the state change, so it runs when that transition
			// raises TransitionFaded.
			EventsManager.OnTransitionFaded += this.RecycleScene;
			this.ChangeState(GuiState.StartMenu);
			SoundManager.Play(this.backToMainSound);
		}

		/// <summary>
		/// A one-shot handler. If the game was paused, the time scale is reset to 1 rather than to
		/// the saved value before the game controller resets for the menu.
		/// </summary>
		private void RecycleScene()
		{
			EventsManager.OnTransitionFaded -= this.RecycleScene;
			if (GuiController.paused)
			{
				GuiController.paused = false;
				Time.timeScale = 1f;
			}

            gameController.OnReturnToMainMenu();
        }

		/// <summary>
		/// Among the mapped states, it returns true only for StartMenu, Tutorial, Settings,
		/// AskAboutNotification and ShareProgress.
		/// </summary>
		private bool ShowGreenCrossState(GuiState newState)
		{
			return newState != GuiState.Gameover && 
                newState != GuiState.Gameplay && 
                newState != GuiState.Pause && 
                newState != GuiState.ShareDistanceRecord && 
                newState != GuiState.Store&&
                newState!=GuiState.DailyPrize;
		}

		private void OnMoreAppsBtnEnabled()
		{
			Debug.Log("More Apps::On Enabled");
			// Starts a fresh internet check before reading the cached availability flag.
			InternetChecker.Instance.CheckInternet();
			this.moreAppsBtn.ShowButton(InternetChecker.InternetAvaiable && PsdkSingleton<PsdkWrapper>.Instance.IsLocationReady("moreApps"));
		}

        private void Update()
        {
            // The platform back key (Escape on Android) reaches the game only here.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                this.HandleBackButton();
            }
        }

        /// <summary>
        /// The back key maps to actions by state: Gameplay pauses, Pause starts the unpause
        /// countdown, StartMenu quits, and any other state goes home to the start menu.
        /// </summary>
        public void HandleBackButton()
        {
            switch (state)
            {
                case GuiState.Gameplay:
                    OnPauseClick();
                    break;
                case GuiState.Pause:
                    OnUnpauseClick();
                    break;
                case GuiState.StartMenu:
                    Quit();
                    break;
                default:
                    OnHomeClick();
                    break;
            }
        }

        private void Quit()
        {
            // Has no effect inside the Unity editor.
            Application.Quit();
        }
    }
}
