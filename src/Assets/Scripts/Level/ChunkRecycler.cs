/*
 * Empties chunks that have scrolled past and recycles their children a few at a time. RecycleChunk
 * starts a coroutine that waits one second, then waits until the game is moving. It then detaches
 * the chunk's children and raises EventsManager.ChunkRecycled. If a transition lies at world z
 * below 0, its children are detached too. Update recycles the queued children in batches. A
 * restart stops pending coroutines, so those chunks keep their children.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Level
{
	public class ChunkRecycler : MonoBehaviour
	{
		[SerializeField]
		private Transform transitionsRoot;
		private int transitionsCount;
		private const string NextThemeTag = "NewThemeStarted";
		/// <summary>
		/// Shared by every running recycle coroutine; it is set while any of them waits on a
		/// stopped game, which adds one more second of delay.
		/// </summary>
		private bool gameOverOnRecycle;

		private List<Transform> objectsToRecycle = new List<Transform>();
		private readonly WaitForSeconds delayBeforeRecycle = new WaitForSeconds(1f);

		private void Awake()
		{
			transitionsCount = transitionsRoot.childCount;
			EventsManager.OnRestart += OnRestart;
		}

		private void OnDestroy()
		{
			EventsManager.OnRestart -= OnRestart;
		}

		private void OnRestart()
		{
			gameOverOnRecycle = false;
			StopAllCoroutines();
		}

		private void Update()
		{
			for (int i = objectsToRecycle.Count - 1; i >= 0; i--)
			{
				objectsToRecycle[i].Recycle();
				objectsToRecycle.RemoveAt(i);

				// The loop stops after any index divisible by 30, so the queue drains in slices:
				// with 75 entries one frame handles 74 to 60, the next 59 to 30, the last 29 to 0.
				if (i % 30 == 0)
					break;
			}
		}

		public void RecycleChunk(ChunkMap chunkMap)
		{
			StartCoroutine(RecycleChunkMap(chunkMap));
		}

		private IEnumerator RecycleChunkMap(ChunkMap chunkMap)
		{
			yield return delayBeforeRecycle;
			while (!GameController.move)
			{
				gameOverOnRecycle = true;
				yield return null;
			}

			if (gameOverOnRecycle)
			{
				gameOverOnRecycle = false;
				yield return delayBeforeRecycle;
			}

			CollectChildrenToRecycle(chunkMap.transform);
			EventsManager.ChunkRecycled();

		    Transform transition = FindTransitionToRecycle();
			if (transition == null)
				yield break;

			CollectChildrenToRecycle(transition);
		}

		private void CollectChildrenToRecycle(Transform transformToRecycle)
		{
			for (int i = transformToRecycle.childCount - 1; i >= 0; i--)
				objectsToRecycle.Add(transformToRecycle.GetChild(i));

			// Detaching empties the parent at once, before its queued children are recycled.
			transformToRecycle.DetachChildren();
		}

        private Transform FindTransitionToRecycle()
	    {
            for (int i = 0; i < transitionsCount; i++)
            {
				Transform transition = transitionsRoot.GetChild(i);

	            if (transition.position.z < 0)
					return transition;
			}
            return null;
	    }
	}
}
