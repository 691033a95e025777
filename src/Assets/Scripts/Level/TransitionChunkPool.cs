/*
 * Holds transition chunk prefabs with their depths. It hands out a random entry and registers one
 * pooled instance of each prefab with ObjectPool. It can also rebuild the list, or the depths,
 * from a given array of objects.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Tools;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Level
{
	[Serializable]
	public class TransitionChunkData
	{
		public GameObject transitionChunkPrefab;
		public int depth;
	}
	[CreateAssetMenu(fileName = "TransitionChunkPool", menuName = "Add TransitionChunkPool")]
	public class TransitionChunkPool : ScriptableObject
	{
		[SerializeField]
		private List<TransitionChunkData> transitionChunks;

		public TransitionChunkData GetRandom()
		{
			// Uniform pick; the list must not be empty.
			return transitionChunks[UnityEngine.Random.Range(0, transitionChunks.Count)];
		}

		public void AddTransitionsToObjectPool()
		{
			foreach (var transitionChunkData in transitionChunks)
			{
				ObjectPool.CreatePool(transitionChunkData.transitionChunkPrefab, 1);
			}
		}

		public void RecalcEndPoints()
		{
			foreach (var transitionChunkData in transitionChunks)
			{
				float farthestPoint = 0f;
				foreach (Transform child in transitionChunkData.transitionChunkPrefab.transform)
				{
					if (child.localPosition.z > farthestPoint)
						farthestPoint = child.localPosition.z;
				}

				// Depth is the largest child local z, counted from 0, truncated, plus one: a
				// farthest child at 7.6 gives 8.
				transitionChunkData.depth = (int)farthestPoint + 1;
			}
		}

		public void RefreshChunks(Object[] chunks)
		{
			transitionChunks.Clear();

			foreach (var chunk in chunks)
			{
				// Entries that are not GameObjects get a null prefab, and depths stay 0 until
				// RecalcEndPoints runs.
				transitionChunks.Add(new TransitionChunkData { transitionChunkPrefab = chunk as GameObject });
			}
		}
	}
}
