using System;
using System.Collections;
using Assets.Scripts.Core;
using Assets.Scripts.Sound;
using Assets.Scripts.Tools;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.UI
{
	/// <summary>
	/// Daily prize.
	/// </summary>
	public class DailyPrize : MonoBehaviour
	{
		#region Fields
		/// <summary>
		/// The animator for animations box opened.
		/// </summary>
		[SerializeField]
		private Animator prizeBoxAnimator;
		
		/// <summary>
		/// The box opened particles.
		/// </summary>
		[SerializeField]
		private ParticleSystem[] onOpenBoxParticles;

		/// <summary>
		/// The coins blow center.
		/// </summary>
		[SerializeField]
		private Transform coinsBlowCenter;
		
		/// <summary>
		/// The coins models.
		/// </summary>
		[SerializeField]
		private Transform[] coinsModels;
		
		/// <summary>
		/// The coins.
		/// </summary>
		private CoinWrapper[] coins;

		/// <summary>
		/// The total count of coins.
		/// </summary>
		private int coinsCount;

		/// <summary>
		/// The coins material.
		/// </summary>
		[SerializeField]
		private Material coinsMaterial;
		
		/// <summary>
		/// The coin counter icon.
		/// </summary>
		[SerializeField]
		private Transform coinsCounterIcon;
	
		/// <summary>
		/// The coins counter scale effect curve.
		/// </summary>
		[SerializeField]
		private AnimationCurve coinsCounterScaleEffectCurve;
		
		/// <summary>
		/// The coins counter text which scale when coins total updated.
		/// </summary>
		[SerializeField]
		private TMP_Text coinsCounterText;
	
		/// <summary>
		/// The total coins gained text.
		/// </summary>
		[SerializeField]
		private TMP_Text totalCoinsGained;

		/// <summary>
		/// The until new prize timer.
		/// </summary>
		[SerializeField]
		private UntilNewPrizeTimer untilNewPrizeTimer;

		/// <summary>
		/// The open daily prize button.
		/// </summary>
		public GameObject openDailyPrizeButton;

		/// <summary>
		/// The default size of the font.
		/// </summary>
		private float defaultFontSize;
		
		/// <summary>
		/// The font size when scale effect applied.
		/// </summary>
		private float scaledFontSize;

		/// <summary>
		/// If <c>true</c> the prize ready and player can get it.
		/// </summary>
		private bool notifyAboutPrize;
		#endregion

		#region Constants
		/// <summary>
		/// The notify about daily prize key in PlayerPrefs.
		/// </summary>
		public const string NotifyAboutDailyPrize = "NotifyAboutDailyPrize";
		
		/// <summary>
		/// The first prize opened key in PlayerPrefs.
		/// </summary>
		public const string FirstPrizeReceived = "FirstPrizeReceived";
		#endregion

		/// <summary>
		/// The coins passed to target.
		/// </summary>
		protected static int coinsPassedToTarget;
		
		#region Events
		/// <summary>
		/// The elapsed time of the coins counter text scale effect.
		/// </summary>
		protected static float coinsCounterTextScaleEffectElapsed;
		#endregion

		/// <summary>
		/// The gui controller.
		/// </summary>
		private GuiController guiController;

		/// <summary>
		/// The player data.
		/// </summary>
		private PlayerData playerData;
		
		/// <summary>
		/// Prize restore in hours.
		/// </summary>
		private int prizeRestorePeriodInHours;

		/// <summary>
		/// Prize coins amount.
		/// </summary>
		private int prizeCoinsAmount;
		
		/// <summary>
		/// Prize coins per coin.
		/// </summary>
		private int prizePerCoin;

		/// <summary>
		/// The gift sound.
		/// </summary>
		private int giftSound = SoundManager.ClipNameToId("Gift");
		
		/// <summary>
		/// <c>true</c> if first prize received
		/// </summary>
		public static bool firstPrizeReceived;
		
		/// <summary>
		/// The coins init positions.
		/// </summary>
		private Vector3[] initCoinsPositions;
		
		/// <summary>
		/// The previous coins amount.
		/// </summary>
		private int previousCoins;

		#region Privates and protecteds
		/// <summary>
		/// Awake this instance.
		/// </summary>
		private void Awake()
		{	
			// Coins start fully transparent, so their material fill state is alpha 0 until
			// something raises it.
			coinsMaterial.color = new Color(1f, 1f, 1f, 0f); // default fill state for animations
			totalCoinsGained.gameObject.SetActive(false);
			// One coin wrapper per coin model, so the prize is split across coinsModels.Length
			// coins; an empty array would make the later division by coinsCount fail.
			coinsCount = coinsModels.Length;			
			coins = new CoinWrapper[coinsCount];
			initCoinsPositions = new Vector3[coinsCount];
			
			// we setup init axis position for each coins here
			for (int i = 0; i < coinsCount; i++)
			{
				// save init pos
				initCoinsPositions[i] = coinsModels[i].localPosition;
				// start coin animation effect
				coins[i] = new CoinWrapper(coinsModels[i], Random.Range(1f,2f), coinsCounterIcon.localPosition, coinsBlowCenter.localPosition, this);
			}

			// the counter effect settings
			defaultFontSize = coinsCounterText.fontSize;
			// The counter pulses between the inspector font size and 5 points more, e.g. 36 to 41.
			scaledFontSize = defaultFontSize + 5f;

			// A missing key means the player never opted in, so the notification question is asked
			// after the first collected prize.
			if (PlayerPrefs.HasKey(NotifyAboutDailyPrize))
				notifyAboutPrize = PlayerPrefs.GetInt(NotifyAboutDailyPrize) == 1;
            else
                notifyAboutPrize = false;

            // if player not open first prize, we hide new prize restore counter
            if (PlayerPrefs.HasKey(FirstPrizeReceived))
				firstPrizeReceived = PlayerPrefs.GetInt(FirstPrizeReceived) == 1;
            
			// Before the first prize there is no restore period to count down, so the timer stays
			// hidden until OnOpenPrizeClick turns it on.
			if (!firstPrizeReceived)
				untilNewPrizeTimer.gameObject.SetActive(false);

            guiController = Singleton<GuiController>.Instance;
			// Prize amount and timer depend on loaded player and settings data, so they are set up
			// in the handler and not here.
			EventsManager.OnAllDataLoaded += OnAllDataLoaded;
		}

		private void OnDestroy()
		{
			// The handler is static-event based, so it must be removed or a destroyed instance
			// would still be called.
			EventsManager.OnAllDataLoaded -= OnAllDataLoaded;
		}

		/// <summary>
		/// Sets the GIFT PRIZE window
		/// </summary>
		/// <param name="playerData"></param>
		private void OnAllDataLoaded(PlayerData playerData, GameSettingsData gameSettingsData)
		{
			this.playerData = playerData;
			prizeRestorePeriodInHours = gameSettingsData.prizeRestorePeriodInHours;
			// The first prize is always firstPrizeCoinsAmount; later prizes are an integer in
			// [prizeCoinsAmount, firstPrizeCoinsAmount), the upper bound excluded by Random.Range.
			prizeCoinsAmount = firstPrizeReceived ? Random.Range(gameSettingsData.prizeCoinsAmount, gameSettingsData.firstPrizeCoinsAmount) : gameSettingsData.firstPrizeCoinsAmount;
			// Integer division drops the remainder, e.g. 105 coins over 10 models gives 10 per
			// coin; the last coin corrects the total.
			prizePerCoin = prizeCoinsAmount / coinsCount;
			
			// get date last open prize
			DateTime lastOpenDate = DateTime.MinValue;
			bool lastOpenDateNeverExist = false;

            // An unparseable or empty stored date is treated as a new install.
            if (!DateTime.TryParse(playerData.LastPrizeOpenedDate, out lastOpenDate))
			{
				// never been get any prize, so last gift date will be equal to current time
				lastOpenDateNeverExist = true;
				// On a fresh install the install time is stored, so a later launch adds the restore
				// period to it once; this launch counts from the unlock time set here.
				lastOpenDate = DateTime.Now.AddHours(prizeRestorePeriodInHours); // if player install game he wait the time restore prize
				playerData.LastPrizeOpenedDate = DateTime.Now.ToString("G");
			}
			
			// here we can got gift or wait for timer restore...
			DateTime targetDate = lastOpenDateNeverExist ? lastOpenDate : lastOpenDate.AddHours(prizeRestorePeriodInHours);

			// The prize window opens only once the restore period has passed; otherwise the start
			// menu is shown.
			if (targetDate < DateTime.Now)
			{
				guiController.FadeoutToState(GuiState.DailyPrize);
			}
			else
			{
				guiController.FadeoutToState(GuiState.StartMenu);
			}

			// update timer
			untilNewPrizeTimer.SetTimer(targetDate);
		}

		public void ShowPrize()
		{			
			openDailyPrizeButton.SetActive(true);
			guiController.ChangeState(GuiState.DailyPrize);
		}

		/// <summary>
		/// Method is call on fade out, when players slose prize window after we got coins
		/// </summary>
		private void ResetPrizeWindow()
		{
			EventsManager.OnTransitionFaded -= ResetPrizeWindow;
			
			// reset to init positions
			for (int i = initCoinsPositions.Length - 1; i >= 0 ; i--)
			{
				coinsModels[i].localPosition = initCoinsPositions[i];
				coins[i].ResetCoin(initCoinsPositions[i]);
			}
			
			// reset values
			coinsPassedToTarget = 0;
			coinsCounterTextScaleEffectElapsed = 0;
			prizeBoxAnimator.Play("BoxClosed", 0, 0f);
		}
		#endregion

		/// <summary>
		/// Called on open prize button click.
		/// </summary>
		public void OnOpenPrizeClick()
		{
			// The open time is stored as text in general format and parsed back with
			// DateTime.TryParse on the next load.
			DateTime now = DateTime.Now;
			playerData.LastPrizeOpenedDate = now.ToString("G");
			// Shared with GiftNotification, which counts down to and schedules the notification
			// from this value.
			GiftNotification.nextGiftTime = now.AddHours(prizeRestorePeriodInHours);

			if (!firstPrizeReceived)
			{
				// Saved immediately so the first-prize state survives the app being closed before
				// the next save.
				PlayerPrefs.SetInt(FirstPrizeReceived, 1);
				PlayerPrefs.Save();
				firstPrizeReceived = true;
				untilNewPrizeTimer.gameObject.SetActive(true); // тут включал таймер
			}
			
			untilNewPrizeTimer.SetTimer(GiftNotification.nextGiftTime); // тут обновлял таймер
			prizeBoxAnimator.Play("OpenBox", 0, 0f);
			
			// play particle effects
			for (int i = 0; i < onOpenBoxParticles.Length; i++)
			{
				onOpenBoxParticles[i].Play();
			}
		}

		/// <summary>
		/// Called on open box animation end.
		/// </summary>
		public void OnBoxOpened()
		{
			SoundManager.Play(giftSound);

			for (int i = 0; i < coinsCount; i++)
			{
				coins[i].transform.gameObject.SetActive(true);
			}

			StartCoroutine(CoinsEffect());
		}

		/// <summary>
		/// This method is called when the coin counter is reached.
		/// </summary>
		protected void OnCoinFinishFlyToTarget()
		{
			// Each arriving coin adds its share so the counter climbs during the animation.
			playerData.coinsCollected += prizePerCoin;
			
			// When the last coin arrives the total is set exactly, replacing the running sum so
			// the division remainder is not lost, e.g. 100 + 105 rather than 100 + 10×10.
			if (coinsPassedToTarget >= coinsCount)
			{
				playerData.coinsCollected = previousCoins + prizeCoinsAmount;
			}
			
			EventsManager.RefreshCoinsCounter();
		}
		
		/// <summary>
		/// Coins start animation
		/// </summary>
		private IEnumerator CoinsEffect()
		{
			// The shown amount is the full prize, not the rounded per-coin sum.
			totalCoinsGained.text = string.Format("+{0}", prizeCoinsAmount.ToString());
			totalCoinsGained.gameObject.SetActive(true);

			// Taken before any coin lands, so the final total in OnCoinFinishFlyToTarget is based
			// on the balance at open time.
			previousCoins = playerData.coinsCollected;
			// Starting at 1 puts the scale curve at its end until the first coin arrival sets it
			// back to 0.
			coinsCounterTextScaleEffectElapsed = 1f;
			
			// Runs until every coin has counted itself in; a coin that never finishes would keep
			// this loop running.
			while (coinsPassedToTarget < coinsCount)
			{
				float delta = Time.deltaTime;
				
				for (int i = 0; i < coinsCount; i++)
				{
					coins[i].MoveToTarget(delta);
				}
				
				// update counter scale
				coinsCounterTextScaleEffectElapsed += delta*4;
				// Each arrival resets the elapsed time, so the counter text pulses once per coin
				// at four times frame speed.
				coinsCounterText.fontSize= Mathf.Lerp(defaultFontSize, scaledFontSize, coinsCounterScaleEffectCurve.Evaluate(coinsCounterTextScaleEffectElapsed));
				yield return null;
			}

			// Restores the font size in case the curve ended away from the default.
			coinsCounterText.fontSize = defaultFontSize;
			
			// lets notify about new prize + reset values after fade out
			EventsManager.OnTransitionFaded += ResetPrizeWindow;
			
			// if notification not already enabled, ask player about it
			if (!notifyAboutPrize)
				guiController.ChangeState(GuiState.AskAboutNotification);
			else // else just return player to main menu
				guiController.OnHomeClick();
		}

		/// <summary>
		/// Fades out coins model material.
		/// </summary>
		private IEnumerator FadeOutCoins()
		{
			Color color = Color.white;

			// Fades alpha in over about a quarter second.
			for (float t = 0; t < 1; t += Time.deltaTime * 4)
			{
				color.a = Mathf.Lerp(0, 1, t);
				coinsMaterial.color = color;
				yield return null;
			}
			
			// The loop stops just under 1, so alpha is set to full here.
			color.a = 1;
			coinsMaterial.color = color;
		}

		#region CoinWrapper class
		/// <summary>
		/// Coin wrapper container.
		/// </summary>
		private class CoinWrapper
		{
			/// <summary>
			/// The transform.
			/// </summary>
			public Transform transform;
			
			/// <summary>
			/// The start position.
			/// </summary>
			private Vector3 startPosition;
			
			/// <summary>
			/// The coins counter position.
			/// </summary>
			private Vector3 coinsCounterPosition;
			
			/// <summary>
			/// The fly from center direction.
			/// </summary>
			private Vector3 flyFromCenterDirection;
			
			/// <summary>
			/// The rotate coins around.
			/// </summary>
			private Vector3 rotateCoinsAround;
			
			/// <summary>
			/// The move speed.
			/// </summary>
			private float moveSpeed;

			/// <summary>
			/// The move time elapsed.
			/// </summary>
			private float moveTimeElapsed;

			/// <summary>
			/// The daily prize.
			/// </summary>
			private DailyPrize dailyPrize;
			
			/// <summary>
			/// If <c>true</c> the blow complete.
			/// </summary>
			private bool blowComplete;
			
			/// <summary>
			/// If <c>true</c> the target move complete.
			/// </summary>
			private bool targetMoveComplete;

			/// <summary>
			/// Initialize the specified image, speed, coins counter and blowCenter.
			/// </summary>
			/// <param name="image">Image.</param>
			/// <param name="speed">Speed.</param>
			/// <param name="coinsCounter">Coins counter.</param>
			/// <param name="blowCenter">Blow center.</param>
			public CoinWrapper(Transform image, float speed, Vector3 coinsCounter, Vector3 blowCenter, DailyPrize dailyPrize)
			{
				this.dailyPrize = dailyPrize;
				this.coinsCounterPosition = coinsCounter;
				this.moveSpeed = speed;
				this.transform = image;
				this.startPosition = transform.localPosition;
				transform.gameObject.SetActive(false);
				// Each coin bursts outward from the blow center, its direction scaled by a random
				// 1.5 to 2.5.
				flyFromCenterDirection = (startPosition - blowCenter).normalized * Random.Range(1.5f, 2.5f);
				rotateCoinsAround = Random.onUnitSphere;
			}

			/// <summary>
			/// Resets the start position.
			/// </summary>
			public void ResetStartPosition()
			{
				startPosition = transform.localPosition;
				moveTimeElapsed = 0;
			}
			
			/// <summary>
			/// Resets the coin.
			/// </summary>
			public void ResetCoin(Vector3 position)
			{
				startPosition = position;
				moveTimeElapsed = 0;
				blowComplete = false;
				targetMoveComplete = false;
			}

			/// <summary>
			/// Update this instance.
			/// </summary>
			public void MoveFromBlowCenter(float deltaTime)
			{
				moveTimeElapsed += deltaTime * moveSpeed;
				// Slerp with a parameter above 1 is clamped, so the coin rests at the burst point
				// until the check below.
				transform.localPosition = Vector3.Slerp(startPosition, flyFromCenterDirection, moveTimeElapsed);
				transform.Rotate(rotateCoinsAround, moveTimeElapsed * 20);
			
				// Once the burst ends, the current position becomes the start of the flight to the
				// counter and elapsed time restarts.
				if (moveTimeElapsed > 0.99f)
				{
					blowComplete = true;
					ResetStartPosition();
				}
			}

			public void MoveToTarget(float deltaTime)
			{
				if (!blowComplete)
				{
					MoveFromBlowCenter(deltaTime);
				}
				else if(!targetMoveComplete)
				{
					moveTimeElapsed += deltaTime * moveSpeed;
					transform.localPosition = Vector3.Lerp(startPosition, coinsCounterPosition, moveTimeElapsed);
					transform.Rotate(rotateCoinsAround, moveTimeElapsed * 20);

					// The flag ensures each coin increments the shared counter and credits coins
					// only once.
					if (moveTimeElapsed >= 1f)
					{
						transform.gameObject.SetActive(false);
						coinsPassedToTarget++;
						coinsCounterTextScaleEffectElapsed = 0f;
						dailyPrize.OnCoinFinishFlyToTarget();
						targetMoveComplete = true;
					}
				}
			}
		}
		#endregion
	}
}
