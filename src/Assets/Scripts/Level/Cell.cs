using Assets.Scripts.Themes;
using UnityEngine;

namespace Assets.Scripts.Level
{
	/// <summary>
	/// Represents one cell in a level map.
	/// </summary>
	public class Cell
	{

		#region Public Variables

		/// <summary>
		/// The type of object that this cell contains.
		/// </summary>
		public CellType cellType;

		/// <summary>
		/// The type of ground tile that this cell contains.
		/// </summary>
		public GroundType groundType;

		/// <summary>
		/// The actual object that is instantiated from the cellType and ground.
		/// </summary>
		public GameObject gameObject;

		#endregion
		/// <summary>
		/// Trap cells fire when the player enters the cell; the side pickup check skips them.
		/// </summary>
		public bool IsTrap()
		{
			switch (cellType)
			{
				// A RollingObstacle counts as a trap here while NothingToTrigger also excludes it
				// from side pickups.
				case CellType.RollingObstacle:
				case CellType.TrapObstacle:
				case CellType.Pit:
					return true;
				default:
					return false;
			}
		}
	}
}
