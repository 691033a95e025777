using Assets.Scripts.Core;
using Assets.Scripts.Player;
using UnityEngine;

namespace Assets.Scripts.Obstacles
{
	/// <summary>
	/// A wall block on a cell. The tower pays one cube per unit of height to get over it. It
	/// registers itself with PlayerMapLinker while active, so the linker fires it when it reaches the
	/// player's lane.
	/// </summary>
	public class PlayerTrigger : MonoBehaviour, ITriggeredByPlayer
	{
		public int height = 1;
		private bool triggered;

		private void OnEnable()
		{
			triggered = false;
			PlayerMapLinker.wallPlayerPositionListeners.Add(this);
		}

		private void OnDisable()
		{
			PlayerMapLinker.wallPlayerPositionListeners.Remove(this);
		}

		public Transform GetTransform()
		{
			return transform;
		}

		public void OnPlayerEnter()
		{
			if (triggered || !isActiveAndEnabled)
				return;

			triggered = true;
			PlayerTowerController.Instance.OnWallHit(this);
		}
	}
}
