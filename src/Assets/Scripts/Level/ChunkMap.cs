using Assets.Scripts.Themes;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Level
{
	/// <summary>
	/// Holds one chunk's grid of cells, indexed [x across the width, z along the depth], and fills
	/// it from a generated map before reuse.
	/// </summary>
	public class ChunkMap : MonoBehaviour
	{
		[HideInInspector]
		public BoxCollider recyclerCollider;
		[HideInInspector]
		public int chunkDepth;
		[HideInInspector]
		public int chunkTransitionDepth;

		private const int ChunkWidth = 9; // currently not parametrizable
		private int maxDepth;
		[HideInInspector]
		public Cell[,] cellMap = new Cell[ChunkWidth, 100];
		private StageDataWithMesh themeStageData;

		private void Awake()
		{
			recyclerCollider = GetComponent<BoxCollider>();

			// Every slot gets a Cell object, so SetNewParams can copy fields into existing cells
			// instead of storing the caller's cells.
			for (int i = 0; i < ChunkWidth; i++)
			{
				for (int j = 0; j < 100; j++)
				{
					cellMap[i, j] = new Cell();
				}
			}
		}

		public void ClearIfAny()
		{
			int n = transform.childCount;
			if (n == 0)
				return;

			// Walks backwards because recycling a child detaches it and shifts the indices of
			// those after it.
			for (int i = n - 1; i >= 0; i--)
				transform.GetChild(i).gameObject.Recycle();
		}

		public void SetNewParams(Cell[,] newCellMap, int chunkDepth, int chunkTransitionDepth)
		{
			this.chunkDepth = chunkDepth;
			this.chunkTransitionDepth = chunkTransitionDepth;

			// Copies only the field values, so later edits to newCellMap do not reach this chunk.
			// newCellMap must be at least ChunkWidth wide; a deeper one grows cellMap to its depth.
			maxDepth = newCellMap.GetLength(1);
			if (cellMap.GetLength(1) < maxDepth)
				cellMap = ChunkGenerator.ResizeArray<Cell>(cellMap, ChunkWidth, maxDepth);

			for (int x = 0; x < ChunkWidth; x++)
			{
				for (int z = 0; z < maxDepth; z++)
				{
					Cell cell = cellMap[x, z] ?? (cellMap[x, z] = new Cell());
					Cell newCell = newCellMap[x, z];

					cell.cellType = newCell.cellType;
					cell.groundType = newCell.groundType;
					cell.gameObject = newCell.gameObject;
				}
			}

			themeStageData = ThemesLocator.GetCurrentStageData();
		}

		public GroundType DefineGroundMesh(Vector3 localPosition)
		{
			// we check the left and back neighbors for pits
			int x = Mathf.RoundToInt(localPosition.x);
			int z = Mathf.RoundToInt(localPosition.z);
			// The neighbor lookups need x + 1 and z - 1 in range. Cells in the last column and
			// the first row fall through to the boundary rules below.
			if (x + 1 < ChunkWidth && z - 1 >= 0)
			{
				Cell leftNeighbor = cellMap[x + 1, z];
				Cell backNeighbor = cellMap[x, z - 1];

				if (leftNeighbor.cellType == CellType.Pit && backNeighbor.cellType == CellType.Pit)
					return GroundType.Cube3;
				if (leftNeighbor.cellType == CellType.Pit)
					return GroundType.Cube2;
				if (backNeighbor.cellType == CellType.Pit)
					return GroundType.Cube6;
			}

			// can not define by neighbors, so we set by own position
			bool leftBoundry = x == ChunkWidth - 1;
			bool backBoundry = z == 0;
			if (leftBoundry && backBoundry)
				return GroundType.Cube3;
			if (leftBoundry)
				return GroundType.Cube6;
			if (backBoundry)
				return GroundType.Cube2;

			return GroundType.Cube5;
		}

		public ShovelEffectHelper DefineGroundMeshForShovelBonus(Vector3 localPosition, GroundType newGroundType)
		{
			// when we using shovel bonus on the some cell with pit, we should change pit type and neighbors pit types
			int x = Mathf.RoundToInt(localPosition.x);
			int z = Mathf.RoundToInt(localPosition.z);
			ShovelEffectHelper shovelEffectData = new ShovelEffectHelper();

			const int LeftNeighborIndex = -1;
			// The neighbor at x - 1 is changed only if it exists, is not a pit, and is empty or
			// tagged "Ground".
			if (x + LeftNeighborIndex >= 0)
			{
				Cell leftNeighbor = cellMap[x + LeftNeighborIndex, z];
				if (leftNeighbor.cellType != CellType.Pit && (leftNeighbor.gameObject == null || leftNeighbor.gameObject.CompareTag("Ground")))
				{
					GroundType leftType = GroundType.Cube5;
					var leftCellObject = leftNeighbor.gameObject;

					if (leftCellObject == null)
					{
						Debug.LogFormat("this should not happen... cell {0} | ground {1}", leftNeighbor.cellType, leftNeighbor.groundType);
					}
					else
					{
						MeshFilter leftCellFilter = leftCellObject.GetComponent<MeshFilter>();

						if (leftCellFilter != null)
						{
							shovelEffectData.neighborCellFilter = leftCellFilter;
							shovelEffectData.neighborCellNewMesh = themeStageData.mesh.GetGroundMesh(leftType);
						}
					}
				}
			}
			// This mesh is always set, even when no neighbor is changed.
			shovelEffectData.buriedObstacleMesh = themeStageData.mesh.GetGroundMesh(newGroundType);

			return shovelEffectData;
		}

	}
}
