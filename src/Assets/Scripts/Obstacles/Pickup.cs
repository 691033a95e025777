using Assets.Scripts.Core;
using Assets.Scripts.Level;
using Assets.Scripts.Player;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Obstacles
{
	/// <summary>
	/// A cube, coin, chest or bonus lying on a cell. It is collected once: its model disappears and
	/// the cell object goes back to the pool with its chunk. Clear cells carry one with nothing to
	/// give, because the linker asks every cell but Empty, RollingObstacle and TopStuff for a
	/// trigger.
	/// </summary>
	public class Pickup : MonoBehaviour, ITriggeredByPlayer
	{
		/// <summary>
		/// Rows ahead, in the player's lane and the lanes beside it, that a shovel fills.
		/// </summary>
		private const int ShovelDepth = 12;

		[SerializeField]
		private CellType cellType;
		[SerializeField]
		private GameObject model;
		private bool collected;

		private void OnEnable()
		{
			collected = false;
			model.SetActive(true);
		}

		public Transform GetTransform()
		{
			return transform;
		}

		public void OnPlayerEnter()
		{
			if (collected || cellType == CellType.Clear || !GameController.move)
				return;

			collected = true;
			model.SetActive(false);

			switch (cellType)
			{
				case CellType.Cube:
					PlayerTowerController.Instance.AddCube();
					break;
				case CellType.Coin:
					EventsManager.CoinCollected(CoinType.Coin);
					break;
				case CellType.Chest:
					EventsManager.CoinCollected(CoinType.Chest);
					break;
				case CellType.ShovelBonus:
					EventsManager.ShovelCollected();
					BuryPitsAhead();
					break;
				case CellType.SlowMotionBonus:
					EventsManager.SlowMotionBonusCollected();
					break;
				case CellType.GhostBonus:
					EventsManager.GhostCollected(transform);
					break;
			}
		}

		private static void BuryPitsAhead()
		{
			int buried = 0;
			for (int lane = -1; lane <= 1; lane++)
			{
				var pits = PlayerMapLinker.Instance.GetNearToPlayerPits(lane, ShovelDepth);
				if (pits == null)
					continue;

				foreach (PitObstacleController pit in pits)
				{
					if (pit.Bury())
						buried++;
				}
			}
			Debug.LogFormat("Shovel::Buried {0} pits ahead", buried);
		}
	}
}
