/*
 * Scrolls the level toward the player and turns the scrolled length into the shown distance and
 * best score. It also places the previous-record marker. While GameController.move is set, Update
 * raises forwardSpeed at intervals and moves the level and transitions root along negative z. It
 * also eases the level down one unit per LowerLevelHeight call and passes the new z to
 * PlayerMapLinker. Event handlers reset this state on start and restart, and shift the distance
 * origin when the tutorial ends. The record is loaded and saved through PlayerData and
 * PlayerPrefs.
 */
using System;
using System.Collections;
using Assets.Scripts.Core;
using Assets.Scripts.Player;
using Assets.Scripts.Tools;
using Assets.Scripts.UI;
using TabTale.Plugins.PSDK;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Level
{
	public class LevelMover : Singleton<LevelMover>
	{
		private const string PLAYER_SCORE_CDP_KEY = "playerScore";

		[SerializeField]
		private Transform transitionsRoot;
		[SerializeField]
		private Transform previousRecordMark;
		[SerializeField]
		private TMP_Text distancePassedLabel;
		private GameObject distancePassedRoot;
		[SerializeField]
		private TMP_Text lastRunScore;
		[SerializeField]
		private GameObject gameName;
		[SerializeField]
		private TMP_Text bestScoreMainMenu;
		[SerializeField]
		private TMP_Text[] bestDistanceScoreScreenshot;
		[SerializeField]
		private UntilNewRecordCounter untilNewRecordCounter;
		[HideInInspector]
		public AnimationCurve onLevelDownCurve;
		[HideInInspector]
		public int worldLevelHeight;
		/// <summary>
		/// Count of pending one-unit drops: LowerLevelHeight makes it more negative, and
		/// ChangeWorldLevelHeight works it back to 0.
		/// </summary>
		private int additionalWorldHeight;
		[HideInInspector]
		public float changeWorldLevelHeightElapsed;
		[NonSerialized]
		public static float forwardSpeed;
		[NonSerialized]
		public static float changeHeightSpeed = 0.1f;

		private Transform transform;
		private CameraFollow cameraFollow;
		public GameSettingsData gameSettingsData;

		private PlayerMapLinker playerMapLinker;
		private SocialWrapper socialWrapper;
		private AchievementsMonitor achievementsMonitor;

		private float speedIncreaseTimeElapsed = -1;
		private float increaseSpeedRate;
		private float increaseSpeedEverySeconds;
		private float defaultForwardSpeed;
		private Vector3 position;
		public const float DistanceModifier = 0.2f;
		private float tutorialDistancePassed;
		private PlayerData playerData;
		private bool tutorialStarted;
		private PlayerController _playerController;


		private PsdkEventSystem psdkEventSystem;

		private void Awake()
		{
			psdkEventSystem = PsdkEventSystem.Instance;
			transform = base.transform;
			position = transform.position;
			distancePassedRoot = distancePassedLabel.transform.parent.gameObject;
			cameraFollow = CameraFollow.Instance;
			playerMapLinker = PlayerMapLinker.Instance;
			socialWrapper = SocialWrapper.Instance;
			achievementsMonitor = AchievementsMonitor.Instance;

			// Copies every key of the camera's level-down curve except the last into this object's
			// own curve; CameraFollow.Instance must exist by Awake.
			Keyframe[] ks = cameraFollow.onLevelDownCurve.keys;
			int ksLenForUse = ks.Length - 1;
			Keyframe[] ksForUse = new Keyframe[ksLenForUse];
			for (int i = 0; i < ksLenForUse; i++)
			{
				ksForUse[i] = ks[i];
			}
			onLevelDownCurve = new AnimationCurve {keys = ksForUse};

			EventsManager.OnRestart += OnRestart;
			EventsManager.OnStartGame += OnStartGame;
			EventsManager.OnPlayerDataLoaded += OnPlayerDataLoaded;
			EventsManager.OnChunkGenerated += OnChunkGenerated;
			EventsManager.OnTutorialCompleted += OnTutorialCompleted;
			EventsManager.OnTutorialStarted += OnTutorialStarted;
			psdkEventSystem.onPsdkReady += OnPsdkReady;

			_playerController = FindObjectOfType<PlayerController>();
		}

		private void OnDisable()
		{
			EventsManager.OnRestart -= OnRestart;
			EventsManager.OnStartGame -= OnStartGame;
			EventsManager.OnPlayerDataLoaded -= OnPlayerDataLoaded;
			EventsManager.OnChunkGenerated -= OnChunkGenerated;
			EventsManager.OnTutorialCompleted -= OnTutorialCompleted;
			EventsManager.OnTutorialStarted -= OnTutorialStarted;

			psdkEventSystem.onPsdkReady -= OnPsdkReady;
		}

		private void OnPsdkReady() {
			// Reads the record saved by CheckDistanceRecord; playerData must already be set by
			// OnPlayerDataLoaded.
			playerData.distanceRecord = PlayerPrefs.GetInt("best_score", 0);
			bestScoreMainMenu.text = string.Format("Best {0}", playerData.distanceRecord.ToString("#"));
		}

		private void OnStartGame()
		{
			ResetValuesToDefaults();
		}

		private void OnRestart()
		{
			StopAllCoroutines();
			tutorialStarted = false;

			ResetValuesToDefaults();
			SpawnPreviousRecord();
		}

		private void ResetValuesToDefaults()
		{
			changeWorldLevelHeightElapsed = 0.0f;
			additionalWorldHeight = 0;
			tutorialDistancePassed = 0.0f;
			worldLevelHeight = 0;

			changeHeightSpeed = 0.1f;

			// Starting at -1 adds one second before the first speed increase.
			speedIncreaseTimeElapsed = -1.0f;
			forwardSpeed = defaultForwardSpeed;

			transform.position = Vector3.zero;
			transitionsRoot.position = Vector3.zero;
			position = transform.position;
		}

		private void OnTutorialStarted()
		{
			tutorialStarted = true;

			previousRecordMark.gameObject.SetActive(false);
			distancePassedRoot.SetActive(false);
			untilNewRecordCounter.TutorialInProgress(true);
		}

		private void OnTutorialCompleted()
		{
			tutorialStarted = false;

			// Taken while the old offset still applies. GetPassedDistance subtracts it from then
			// on, so the shown distance counts from the tutorial's end.
			tutorialDistancePassed = GetPassedDistance();
			distancePassedRoot.SetActive(true);
			untilNewRecordCounter.RecalcDistanceToTurnOnCounter(tutorialDistancePassed);
			untilNewRecordCounter.TutorialInProgress(false);

			if (playerData.distanceRecord < 5.0f)
				return;

			// The mark's z is set in level units: the tutorial offset plus the record, divided by
			// 0.2. For example, a record of 40 with no offset puts it at z 200.
			previousRecordMark.transform.localPosition = new Vector3(0, 0, (tutorialDistancePassed + playerData.distanceRecord) / DistanceModifier);
			previousRecordMark.gameObject.SetActive(true);
		}

		public void TutorialCanceled()
		{
			tutorialStarted = false;

			distancePassedRoot.SetActive(true);
			untilNewRecordCounter.TutorialInProgress(false);

			SpawnPreviousRecord();
		}

		private void OnEnable()
		{
			forwardSpeed = gameSettingsData.startSpeed;
			defaultForwardSpeed = forwardSpeed;
			increaseSpeedRate = gameSettingsData.increaseSpeedRate;
			increaseSpeedEverySeconds = gameSettingsData.increaseSpeedEverySeconds;
		}

		private void OnPlayerDataLoaded(PlayerData playerData)
		{
			this.playerData = playerData;
			untilNewRecordCounter.OnPlayerDataLoaded(playerData);

			if (playerData.distanceRecord > 0.0f)
			{
				bestScoreMainMenu.text = string.Format("Best {0}", playerData.distanceRecord.ToString("#"));
				foreach (var label in bestDistanceScoreScreenshot)
				{
					label.text = playerData.distanceRecord.ToString("#");
				}
			}

			SpawnPreviousRecord();
		}

		private void Update()
		{
			if (!GameController.move)
				return;

			MoveLevel();
		}

		private void MoveLevel() {
			float deltaTime = Time.deltaTime;
			// Speed is updated before the move. The player linker gets the distance as a positive
			// z. Both roots get the same position, so transitions scroll with the chunks.
			IncreaseSpeed(deltaTime);
			position.z -= forwardSpeed * deltaTime;
			ChangeWorldLevelHeight(deltaTime);
			playerMapLinker.OnPlayerZChanged(position.z * -1);

			UpdateDistancePassed();

			transform.position = position;
			transitionsRoot.position = position;
		}

		private void UpdateDistancePassed()
		{
			float distancePassed = GetPassedDistance();
			achievementsMonitor.NewDistanceRecord(distancePassed);
			distancePassedLabel.text = string.Format("<mspace=2.75em>{0}", distancePassed.ToString("#"));
			untilNewRecordCounter.OnDistancePassed(distancePassed);
		}

		private void ChangeWorldLevelHeight(float deltaTime)
		{
			// Elapsed time grows faster at higher speed: with deltaTime 0.02, speed 10 and
			// changeHeightSpeed 0.1, it adds 0.04 per frame. A curve value of 0 puts y at
			// worldLevelHeight, and 1 keeps the current y.
			changeWorldLevelHeightElapsed += deltaTime + deltaTime * forwardSpeed * changeHeightSpeed;
			position.y = Mathf.Lerp(worldLevelHeight, position.y, onLevelDownCurve.Evaluate(changeWorldLevelHeightElapsed));

			// Once the curve has run past 1 with drops pending, one unit is taken. With more than
			// one drop pending, changeHeightSpeed 50 makes the next step finish almost at once:
			// 0.02 + 0.02*10*50 = 10.02 per frame.
			if (changeWorldLevelHeightElapsed > 1 && additionalWorldHeight < 0)
			{
				if (additionalWorldHeight < -1)
					changeHeightSpeed = 50.0f;
				else
					changeHeightSpeed = 0.1f;

				worldLevelHeight--;
				additionalWorldHeight++;
				changeWorldLevelHeightElapsed = 0;
			}
		}

		public bool CheckDistanceRecord()
		{
			var result = false;
			float distancePassed = GetPassedDistance();
			// A run inside the tutorial counts as zero, so it never sets a record.
			if (tutorialStarted)
				distancePassed = 0.0f;

			if (distancePassed > playerData.distanceRecord)
			{
				// The record is stored truncated to whole units, under the key that OnPsdkReady
				// reads.
				playerData.distanceRecord = (int)distancePassed;
				PlayerPrefs.SetInt("best_score", (int)playerData.distanceRecord);
				socialWrapper.ReportScore((long)distancePassed);
				result = true;
			}

			// The first finished run swaps the game name for the last-run panel.
			if (!lastRunScore.transform.parent.gameObject.activeInHierarchy)
			{
				gameName.SetActive(false);
				lastRunScore.transform.parent.gameObject.SetActive(true);
			}

			lastRunScore.text = distancePassed.ToString("#");
			bestScoreMainMenu.text = string.Format("Best {0}", playerData.distanceRecord.ToString("#"));
			foreach (var label in bestDistanceScoreScreenshot)
			{
				label.text = playerData.distanceRecord.ToString("#");
			}

			return result;
		}

		public float GetPassedDistance()
		{
			// The level moves toward negative z, so z -500 gives 500*0.2 = 100, minus the tutorial
			// offset.
			return position.z*-1*DistanceModifier - tutorialDistancePassed;
		}

		private void OnChunkGenerated(Vector3 position)
		{
			// Only chunks generated at or behind the mark's z move it. The mark takes that chunk's
			// height so it sits on the level.
			if (position.z > previousRecordMark.position.z)
				return;

			var newRecordPosition = previousRecordMark.position;
			newRecordPosition.y = position.y;
			previousRecordMark.position = newRecordPosition;
		}

		private void SpawnPreviousRecord()
		{
			// Records under 5 hide the mark. Otherwise it goes at record / 0.2 in level units, so
			// 12 puts it at z 60.
			if (playerData.distanceRecord < 5)
			{
				previousRecordMark.gameObject.SetActive(false);
				return;
			}

			previousRecordMark.transform.localPosition = new Vector3(0, 0, playerData.distanceRecord/DistanceModifier);
			previousRecordMark.gameObject.SetActive(true);
		}

		public void LowerLevelHeight()
		{
			additionalWorldHeight--;
			cameraFollow.OnHeightChanged();
		}

		private void IncreaseSpeed(float deltaTime)
		{
			speedIncreaseTimeElapsed += deltaTime;
			if (speedIncreaseTimeElapsed < increaseSpeedEverySeconds)
				return;

			// float.MinValue keeps the elapsed time far below the interval, so no second ramp
			// starts while this one runs. The coroutine resets it to 0 when done.
			speedIncreaseTimeElapsed = float.MinValue;
			StartCoroutine(IncreaseForwardSpeed());
		}

		private IEnumerator IncreaseForwardSpeed()
		{
			var oldForwardSpeed = forwardSpeed;
			var newForwardSpeed = forwardSpeed * increaseSpeedRate;
			float t;

			// t grows by half of deltaTime, so the ramp lasts about two seconds; speed 10 with
			// rate 1.1 ends at 11.
			for (t = 0.0f; t < 1.0f; t += Time.deltaTime * 0.5f)
			{
				forwardSpeed = Mathf.Lerp(oldForwardSpeed, newForwardSpeed, t);
				yield return null;
			}

			forwardSpeed = newForwardSpeed;
			speedIncreaseTimeElapsed = 0.0f;
		}
	}
}
