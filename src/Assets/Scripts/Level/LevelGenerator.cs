/*
 * Decides what each new level chunk holds and how far its height steps, then asks ChunkGenerator
 * to build it. A game start resets the counters and builds a start chunk plus two more, each on
 * its own frame. Each chunk recycled through EventsManager triggers one more chunk. For each
 * chunk, difficulty rises a step whenever the current stage's duration has passed. Every count is
 * drawn by GenerateValue, which reads that difficulty.
 */
using System;
using System.Collections;
using Assets.Scripts.Core;
using Assets.Scripts.Player;
using Assets.Scripts.Themes;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Level
{
	public class LevelGenerator : Singleton<LevelGenerator>
	{
		[NonSerialized]
		public int chunkHeight;

		private readonly ChunkParameters chunkParameters = new ChunkParameters();
		private ChunkGenerator chunkGenerator;
		public GameSettingsData gameSettingsData;

		private Transform transform;

		private int cubesGiven;

		private int difficulty;
		private const int DefaultDifficulty = 0;

		private float lastDifficultyCheckTime;
		private int currentDifficultyStepIndex;
		private int difficultyStepsPassedCounter;

		/// <summary>
		/// Starts true because Awake subscribes. UnsubscribeFromGameEvents keeps it in step, so
		/// repeated calls with the same argument do nothing.
		/// </summary>
		private bool subscridedToGameEvents = true;

		private void Awake()
		{
			transform = base.transform;
			chunkGenerator = GetComponent<ChunkGenerator>();

			EventsManager.OnChunkRecycled += OnChunkRecycled;
			EventsManager.OnStartGame += OnRestart;
			EventsManager.OnTutorialCompleted += OnTutorialCompleted;
		}

		public void UnsubscribeFromGameEvents(bool unsubscribe)
		{
			if (subscridedToGameEvents == !unsubscribe)
				return;

			subscridedToGameEvents = !unsubscribe;
			// Only the chunk-recycled and game-start handlers are toggled; the tutorial handler
			// stays attached until OnDisable.
			if (unsubscribe)
			{
				EventsManager.OnChunkRecycled -= OnChunkRecycled;
				EventsManager.OnStartGame -= OnRestart;
			}
			else
			{
				EventsManager.OnChunkRecycled += OnChunkRecycled;
				EventsManager.OnStartGame += OnRestart;
			}
		}

		private void TestDistributor()
		{
			float exponent = 0.5f;
			int min = 0, max = 50;
			int value = GenerateValue(min, max, exponent);
			Debug.LogFormat("GetTest diff: {4} min:{0} max:{1} distr:{2} value - {3}", min, max, exponent, value, difficulty);
		}

		private void OnDisable()
		{
			EventsManager.OnChunkRecycled -= OnChunkRecycled;
			EventsManager.OnStartGame -= OnRestart;
			EventsManager.OnTutorialCompleted -= OnTutorialCompleted;
		}

		private void OnTutorialCompleted()
		{
			UnsubscribeFromGameEvents(false);
			lastDifficultyCheckTime = Time.time;
		}

		private void OnRestart()
		{
			chunkHeight = 0;
			cubesGiven = 0;
			difficulty = DefaultDifficulty;

			difficultyStepsPassedCounter = gameSettingsData.difficultyStageDurationsInSec.Count;
			lastDifficultyCheckTime = Time.time;
			currentDifficultyStepIndex = 0;

			transform.position = Vector3.zero;

			chunkGenerator.OnRestart();
			GenerateFirstPartOfChunks();
		}

		private void GenerateFirstPartOfChunks()
		{
			StartCoroutine(GenerateStartChunks());
		}

		private IEnumerator GenerateStartChunks()
		{
			GenerateStartChunk();
			// Each yield defers the next build to a later frame.
			yield return null;

			GenerateChunk();
			yield return null;

			GenerateChunk();
		}

		private void OnChunkRecycled()
		{
			GenerateChunk();
		}

		private void OnEnable()
		{
		    difficultyStepsPassedCounter = gameSettingsData.difficultyStageDurationsInSec.Count;
		}

		private void GenerateStartChunk()
		{
			chunkGenerator.GenerateStartChunk();
		}

		private void GenerateChunk()
		{
			// The parameters are built first, as the call's argument, so cubesGiven already
			// includes this chunk's cubes. The height step below is then drawn between 0 and
			// cubesGiven minus chunkHeight. It is at least 1 unless that range is 0.
			chunkGenerator.GenerateChunk(GenerateParamsForChunk(), chunkHeight);
			chunkHeight += GenerateValue(0, cubesGiven - chunkHeight, gameSettingsData.cubesDistribution, false);
		}

		private void IncreaseDifficulty()
		{
			// Waits until the current stage's duration in seconds has passed since the last step;
			// this check runs only when a chunk is generated.
			if (Time.time - lastDifficultyCheckTime < gameSettingsData.difficultyStageDurationsInSec[currentDifficultyStepIndex])
				return;

			lastDifficultyCheckTime = Time.time;
			currentDifficultyStepIndex++;

			// Past the last stage, the index wraps to 0 and difficulty drops by
			// difficultyStepIncrement minus one; an increment of 3 lowers it by 2. Otherwise it
			// rises by one. In both cases it is then capped and ThemesLocator.ChangeStage runs.
			if (currentDifficultyStepIndex >= gameSettingsData.difficultyStageDurationsInSec.Count)
			{
			    currentDifficultyStepIndex = 0;
                difficultyStepsPassedCounter++;
				difficulty -= gameSettingsData.difficultyStepIncrement - 1;
			}
			else
			{
				difficulty++;
			}

			if (difficulty > chunkGenerator.maxChunkDifficulty)
				difficulty = chunkGenerator.maxChunkDifficulty;
            
			ThemesLocator.ChangeStage();
		}

		private ChunkParameters GenerateParamsForChunk()
		{   
			IncreaseDifficulty();
			
			chunkParameters.cubesAmount = GenerateValue(1, gameSettingsData.cubesMaxPerChunk, gameSettingsData.cubesDistribution, false);
			cubesGiven += chunkParameters.cubesAmount;

			int playerLives = PlayerTowerController.GetCubesCount();
			// With enough cubes, the chunk gets one extra when a random roll exceeds
			// extraLivePossibility. With fewer, it adds Random.Range(1, min - lives), whose
			// integer upper bound is exclusive: min 5 and 2 lives adds 1 or 2. These extras are
			// not added to cubesGiven.
			if (playerLives >= gameSettingsData.tryKeepPlayerLivesMin)
			{
				if (UnityEngine.Random.value > gameSettingsData.extraLivePossibility)
				{
					chunkParameters.cubesAmount++;
				}
			}
			else
			{
				chunkParameters.cubesAmount += UnityEngine.Random.Range(1, gameSettingsData.tryKeepPlayerLivesMin - playerLives);
			}
			
			chunkParameters.coinsAmount = GenerateValue(0, gameSettingsData.coinsMaxPerChunk, gameSettingsData.coinsDistribution);
			chunkParameters.chestAmount = chunkHeight < 5 ? 0 : GenerateValue(0, gameSettingsData.chestMaxPerChunk, gameSettingsData.chestDistribution);
			chunkParameters.rollingObstaclesAmount = GenerateValue(0, gameSettingsData.rollingObstaclesMaxPerChunk, gameSettingsData.rollingObstaclesDistribution);
			chunkParameters.trapObstaclesAmount = GenerateValue(0, gameSettingsData.trapObstaclesMaxPerChunk, gameSettingsData.trapObstaclesDistribution);
			chunkParameters.shovelBonusAmount = GenerateValue(0, gameSettingsData.shovelBonusMaxPerChunk, gameSettingsData.shovelBonusDistribution);
			chunkParameters.slowMotionBonusAmount = GenerateValue(0, gameSettingsData.slowMotionBonusMaxPerChunk, gameSettingsData.slowMotionBonusDistribution);
			chunkParameters.ghostBonusAmount = GenerateValue(0, gameSettingsData.ghostMaxPerChunk, gameSettingsData.ghostBonusDistribution);

			if (GameController.testAchievementsMode)
			{
				chunkParameters.chestAmount++;
				chunkParameters.coinsAmount += 5;
				chunkParameters.shovelBonusAmount += 3;
				chunkParameters.slowMotionBonusAmount += 3;
				chunkParameters.ghostBonusAmount += 3;
			}

			chunkParameters.minDifficulty = difficulty;
			chunkParameters.maxDifficulty = difficulty + 1;

			return chunkParameters;
		}



		/// <summary>
		/// Exponential randomizer
		/// </summary>
		/// <param name="exponent">0 - very bad, 1 - norm, 2 - too good</param>
		private int GenerateValue(int min, int max, float exponent, bool allowZero = true)
		{
			// Builds a histogram of max*5 samples from an exponential distribution between min and
			// max, each rounded into its bucket. Min 0 and max 50 gives 51 buckets and 250
			// samples.
			var results = new int[max + 1 - min];
			for (int i = 0; i < results.Length; i++)
			{
				results[i] = 0;
			}

			var experiments = max*5;
			for (int i = 0; i < experiments; i++)
			{
				float exp = RandomFromDistribution.RandomRangeExponential(min, max, exponent,
					RandomFromDistribution.Direction_e.Right);
				int exp_round = Mathf.RoundToInt(exp);
				results[exp_round - min]++;
			}

			// Difficulty as a share of maxChunkDifficulty picks a bucket, and the number of
			// samples in that bucket is the result. Difficulty 2 of 4 is 50 percent, so bucket
			// round(50*0.5) = 25. The result is then raised to 1 when zero is not allowed, and
			// capped at max.
			float percentOfMaxDiff = (difficulty*100)/(float) chunkGenerator.maxChunkDifficulty;
			var result = results[Mathf.RoundToInt((results.Length - 1) * percentOfMaxDiff * 0.01f)];

			if (!allowZero && result < 1)
				result = 1;

			if (result > max)
				result = max;

			return result;
		}
	}
}
