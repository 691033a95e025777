/*
 * Lists the kinds of cell a level chunk can hold.
 */
namespace Assets.Scripts.Level
{
	public enum CellType
	{
		Empty,
		Clear,
		Cube,
		Coin,
		Chest,
		Pit,
		Wall,
		RollingObstacle,
		TrapObstacle,
		TopStuff,
		ShovelBonus,
		SlowMotionBonus,
		GhostBonus
	}
}
