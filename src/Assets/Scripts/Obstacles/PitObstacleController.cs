using Assets.Scripts.Core;
using Assets.Scripts.Level;
using Assets.Scripts.Player;
using UnityEngine;

namespace Assets.Scripts.Obstacles
{
	/// <summary>
	/// A hole in the ground. The first time the player enters it, the tower drops its bottom cube
	/// into it and runs on over the filled hole. A shovel buries it with ground instead.
	/// </summary>
	public class PitObstacleController : MonoBehaviour, ITriggeredByPlayer
	{
		[SerializeField]
		private GameObject fillingCube;
		private MeshFilter meshFilter;
		private bool filled;

		private void Awake()
		{
			meshFilter = GetComponent<MeshFilter>();
		}

		/// <summary>
		/// A pooled pit comes back open.
		/// </summary>
		private void OnEnable()
		{
			filled = false;
			meshFilter.mesh = null;
			fillingCube.SetActive(false);
		}

		public Transform GetTransform()
		{
			return transform;
		}

		/// <summary>
		/// A ghost tower floats over and leaves the pit open.
		/// </summary>
		public void OnPlayerEnter()
		{
			if (filled || !GameController.move || PlayerTowerController.invincible)
				return;

			filled = true;
			fillingCube.SetActive(true);
			PlayerTowerController.Instance.OnPitFall(transform.position);
		}

		/// <summary>
		/// Fills the pit with ground (the shovel bonus); the left neighbour's ground mesh loses its
		/// pit edge as well. False when it was filled already.
		/// </summary>
		public bool Bury()
		{
			if (filled)
				return false;

			filled = true;
			ChunkMap chunkMap = transform.parent.GetComponent<ChunkMap>();
			Vector3 cellPosition = transform.localPosition;
			ShovelEffectHelper shovelEffect = chunkMap.DefineGroundMeshForShovelBonus(cellPosition, chunkMap.DefineGroundMesh(cellPosition));
			meshFilter.mesh = shovelEffect.buriedObstacleMesh;
			shovelEffect.SetNewMeshToNeighbor();
			return true;
		}
	}
}
