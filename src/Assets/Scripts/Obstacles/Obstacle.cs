using Assets.Scripts.Core;
using Assets.Scripts.Level;
using Assets.Scripts.Player;
using UnityEngine;

namespace Assets.Scripts.Obstacles
{
	/// <summary>
	/// A rolling or trap obstacle; it knocks cubes out of the tower. A rolling one starts rolling
	/// down its lane toward the player once it is near and hits the player wherever it meets them;
	/// a trap waits on its cell.
	/// </summary>
	public class Obstacle : MonoBehaviour, ITriggeredByPlayer
	{
		private const float RollFromDistance = 25f;

		[SerializeField]
		private CellType cellType = CellType.TrapObstacle;
		[SerializeField]
		private int cost = 1;
		[SerializeField]
		private float rollSpeed;
		private bool hit;

		private void OnEnable()
		{
			hit = false;
			if (rollSpeed > 0)
				PlayerMapLinker.playerPositionListeners.Add(this);
		}

		private void OnDisable()
		{
			PlayerMapLinker.playerPositionListeners.Remove(this);
		}

		private void Update()
		{
			if (rollSpeed <= 0 || hit || !GameController.move)
				return;

			float z = transform.position.z;
			if (z > RollFromDistance || z < -RollFromDistance)
				return;

			Vector3 position = transform.localPosition;
			position.z -= rollSpeed * Time.deltaTime;
			transform.localPosition = position;
		}

		public Transform GetTransform()
		{
			return transform;
		}

		/// <summary>
		/// The linker also calls this when the player enters the obstacle's cell; a rolling one
		/// that has left its cell is not there any more.
		/// </summary>
		public void OnPlayerEnter()
		{
			if (hit || !GameController.move || Mathf.Abs(transform.position.z) > 1f)
				return;

			hit = true;
			PlayerTowerController.Instance.OnObstacleHit(cellType, cost);
		}
	}
}
