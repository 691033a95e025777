using System;
using System.Collections.Generic;
using Assets.Scripts.Core;
using Assets.Scripts.Obstacles;
using Assets.Scripts.Themes;
using Assets.Scripts.Tools;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Level
{
	/// <summary>
	/// Builds the level from the chunk templates in Resources/Chunks/Templates. Chunks fill the
	/// chunk maps in turn, one after another along z, each behind a transition; the player meets a
	/// chunk standing higher than the one before as a wall across its first row.
	/// </summary>
	public class ChunkGenerator : MonoBehaviour
	{
		private const int ChunkWidth = 9;
		private const string TemplatesPath = "Chunks/Templates";

		/// <summary>
		/// The highest template difficulty; set from the templates in Awake.
		/// </summary>
		public int maxChunkDifficulty;

		[SerializeField]
		private ChunkMap[] chunkMaps;
		/// <summary>
		/// Its children are the transition slots; ChunkRecycler empties the first slot behind the
		/// player, so a slot is moved to its transition's place when reused.
		/// </summary>
		[SerializeField]
		private Transform transitionsRoot;
		[SerializeField]
		private TransitionChunkPool transitionChunkPool;
		/// <summary>
		/// Cell object prefabs indexed by CellType. Ground and top stuff come from the themes.
		/// </summary>
		[SerializeField]
		private GameObject[] cellPrefabs;

		private readonly List<ChunkTemplate> runTemplates = new List<ChunkTemplate>();
		private readonly Dictionary<int, ChunkTemplate> tutorialTemplates = new Dictionary<int, ChunkTemplate>();
		private ChunkTemplate startTemplate;

		private int chunksGenerated;
		private int nextChunkZ;
		private int previousChunkHeight;

		/// <summary>
		/// One chunk as written in the templates file: its cells, row 0 nearest to the player.
		/// </summary>
		private class ChunkTemplate
		{
			public string header;
			public int difficulty;
			public readonly List<string> rows = new List<string>();
		}

		private void Awake()
		{
			LoadTemplates(Resources.Load<TextAsset>(TemplatesPath).text);

			transitionChunkPool.RecalcEndPoints();
			transitionChunkPool.AddTransitionsToObjectPool();
		}

		/// <summary>
		/// Reads the templates: a header line ("start", "chunk DIFFICULTY" or "tutorial INDEX")
		/// followed by its rows, the farthest first; '#' starts a comment.
		/// </summary>
		private void LoadTemplates(string text)
		{
			ChunkTemplate template = null;
			foreach (string rawLine in text.Split('\n'))
			{
				string line = rawLine.Trim();
				int comment = line.IndexOf('#');
				if (comment >= 0)
					line = line.Substring(0, comment).Trim();
				if (line.Length == 0)
					continue;

				string[] words = line.Split(' ');
				if (words[0] == "start" || words[0] == "chunk" || words[0] == "tutorial")
				{
					template = new ChunkTemplate {header = line, difficulty = words.Length > 1 ? int.Parse(words[1]) : 0};
					if (words[0] == "start")
						startTemplate = template;
					else if (words[0] == "tutorial")
						tutorialTemplates[template.difficulty] = template;
					else
					{
						runTemplates.Add(template);
						maxChunkDifficulty = Mathf.Max(maxChunkDifficulty, template.difficulty);
					}
					continue;
				}

				if (template == null || line.Length != ChunkWidth)
					throw new FormatException("Bad chunk template line: " + rawLine);
				template.rows.Insert(0, line);
			}
		}

		/// <summary>
		/// Starts the level afresh: the next chunk is the start chunk at z 0 and every chunk map and
		/// transition slot is emptied and put back at 0.
		/// </summary>
		public void OnRestart()
		{
			chunksGenerated = 0;
			nextChunkZ = 0;
			previousChunkHeight = 0;

			foreach (ChunkMap chunkMap in chunkMaps)
			{
				chunkMap.ClearIfAny();
				chunkMap.transform.localPosition = Vector3.zero;
			}

			foreach (Transform slot in transitionsRoot)
			{
				ClearSlot(slot);
				slot.localPosition = Vector3.zero;
			}

			// Ground needs a current stage; the first run starts before any stage change.
			if (ThemesLocator.GetCurrentStageData() == null)
				ThemesLocator.ChangeStage();
		}

		public void GenerateStartChunk()
		{
			ChunkMap chunkMap = Generate(startTemplate, null, 0, false);
			PlayerMapLinker.Instance.SetStartChunk(chunkMap);
		}

		/// <summary>
		/// Picks a template whose difficulty lies between the parameters' minimum and maximum (the
		/// nearest one if none does), places the items asked for and stands the chunk at
		/// chunkHeight.
		/// </summary>
		public void GenerateChunk(ChunkParameters chunkParameters, int chunkHeight)
		{
			var candidates = new List<ChunkTemplate>();
			int bestDistance = int.MaxValue;
			foreach (ChunkTemplate template in runTemplates)
			{
				int distance = Mathf.Max(chunkParameters.minDifficulty - template.difficulty, template.difficulty - chunkParameters.maxDifficulty, 0);
				if (distance < bestDistance)
				{
					bestDistance = distance;
					candidates.Clear();
				}
				if (distance == bestDistance)
					candidates.Add(template);
			}

			Generate(candidates[Random.Range(0, candidates.Count)], chunkParameters, chunkHeight, false);
		}

		/// <summary>
		/// Uses the tutorial template by index; the items asked for lie across whole rows, so the
		/// player meets them in any lane.
		/// </summary>
		public void GenerateTutorialChunk(ChunkParameters chunkParameters, int chunkHeight, int chunkTemplateIndex, bool wallHitTutorial)
		{
			Generate(tutorialTemplates[chunkTemplateIndex], chunkParameters, chunkHeight, true);
		}

		private ChunkMap Generate(ChunkTemplate template, ChunkParameters chunkParameters, int chunkHeight, bool tutorial)
		{
			ChunkMap chunkMap = chunkMaps[chunksGenerated % chunkMaps.Length];
			chunkMap.ClearIfAny();

			int depth = template.rows.Count;
			Cell[,] cells = new Cell[ChunkWidth, depth];
			int[,] wallHeights = new int[ChunkWidth, depth];
			for (int z = 0; z < depth; z++)
			{
				for (int x = 0; x < ChunkWidth; x++)
				{
					char symbol = template.rows[z][x];
					cells[x, z] = new Cell {cellType = ToCellType(symbol)};
					if (char.IsDigit(symbol))
						wallHeights[x, z] = symbol - '0';
				}
			}

			// A chunk standing higher than the one before meets the player with a wall.
			if (chunksGenerated > 0 && chunkHeight > previousChunkHeight)
			{
				for (int x = 0; x < ChunkWidth; x++)
				{
					cells[x, 0].cellType = CellType.Wall;
					wallHeights[x, 0] = chunkHeight - previousChunkHeight;
				}
			}

			if (chunkParameters != null)
			{
				if (tutorial)
					PlaceItemRows(cells, chunkParameters);
				else
					PlaceItems(cells, chunkParameters);
			}

			int transitionDepth = chunksGenerated > 0 ? SpawnTransition() : 0;
			int chunkZ = nextChunkZ + transitionDepth;
			chunkMap.transform.localPosition = new Vector3(0, chunkHeight, chunkZ);
			nextChunkZ = chunkZ + depth;

			chunkMap.SetNewParams(cells, depth, transitionDepth);
			// Rows past the chunk's depth are read while the player crosses the transition behind
			// it, so they must not keep the cells of an earlier, deeper chunk.
			for (int z = depth; z < chunkMap.cellMap.GetLength(1); z++)
			{
				for (int x = 0; x < ChunkWidth; x++)
				{
					chunkMap.cellMap[x, z].cellType = CellType.Empty;
					chunkMap.cellMap[x, z].gameObject = null;
				}
			}

			for (int z = 0; z < depth; z++)
			{
				for (int x = 0; x < ChunkWidth; x++)
				{
					Cell cell = chunkMap.cellMap[x, z];
					cell.gameObject = SpawnCell(chunkMap, cell.cellType, new Vector3(x, 0, z), wallHeights[x, z]);
				}
			}

			Debug.LogFormat("Chunk Generator::{0} <- {1}, z {2}, height {3}, stage {4}", chunkMap.name, template.header, chunkZ,
				chunkHeight, ThemesLocator.GetCurrentStageData().stageType);
			chunksGenerated++;
			previousChunkHeight = chunkHeight;
			EventsManager.ChunkGenerated(chunkMap.transform.position);
			return chunkMap;
		}

		/// <summary>
		/// Spawns a random transition into the slot after the last used one, at the end of the
		/// level so far, and returns its depth.
		/// </summary>
		private int SpawnTransition()
		{
			Transform slot = transitionsRoot.GetChild(chunksGenerated % transitionsRoot.childCount);
			ClearSlot(slot);
			slot.localPosition = new Vector3(0, previousChunkHeight, nextChunkZ);

			TransitionChunkData transition = transitionChunkPool.GetRandom();
			transition.transitionChunkPrefab.Spawn(slot, Vector3.zero);
			return transition.depth;
		}

		private static void ClearSlot(Transform slot)
		{
			for (int i = slot.childCount - 1; i >= 0; i--)
				slot.GetChild(i).gameObject.Recycle();
		}

		/// <summary>
		/// Every cell gets an object: ground, a pit, a wall, or ground with the item or top stuff
		/// standing on it (the item is then the cell's object).
		/// </summary>
		private GameObject SpawnCell(ChunkMap chunkMap, CellType cellType, Vector3 position, int wallHeight)
		{
			if (cellType == CellType.Pit)
				return cellPrefabs[(int) CellType.Pit].Spawn(chunkMap.transform, position);

			if (cellType == CellType.Wall)
			{
				GameObject wall = cellPrefabs[(int) CellType.Wall].Spawn(chunkMap.transform, position);
				wall.GetComponent<PlayerTrigger>().height = wallHeight;
				wall.transform.localScale = new Vector3(1, wallHeight, 1);
				return wall;
			}

			GameObject ground = Place(ThemesLocator.GetGround(chunkMap.DefineGroundMesh(position)), chunkMap, position);
			if (cellType == CellType.Empty)
				return ground;

			if (cellType == CellType.TopStuff)
				return Place(ThemesLocator.GetStuff(), chunkMap, position);

			return cellPrefabs[(int) cellType].Spawn(chunkMap.transform, position);
		}

		private static GameObject Place(GameObject spawned, ChunkMap chunkMap, Vector3 position)
		{
			spawned.transform.SetParent(chunkMap.transform, false);
			spawned.transform.localPosition = position;
			return spawned;
		}

		/// <summary>
		/// Run chunks: the cubes lie in a trail the player can follow, coins in short lines along a
		/// lane, chests and bonuses beside the trail, obstacles on random free cells; nothing goes
		/// in the first row.
		/// </summary>
		private static void PlaceItems(Cell[,] cells, ChunkParameters parameters)
		{
			var free = new List<GridIndex>();
			for (int z = 1; z < cells.GetLength(1); z++)
				for (int x = 0; x < ChunkWidth; x++)
					if (cells[x, z].cellType == CellType.Empty)
						free.Add(new GridIndex(x, z));

			List<GridIndex> trail = PlaceTrail(cells, free, parameters.cubesAmount);
			PlaceLines(cells, free, CellType.Coin, parameters.coinsAmount);

			var beside = free.FindAll(cell => trail.Exists(t => t.Row == cell.Row && Math.Abs(t.Column - cell.Column) == 1));
			PlaceSingles(cells, free, beside, CellType.Chest, parameters.chestAmount);
			PlaceSingles(cells, free, beside, CellType.ShovelBonus, parameters.shovelBonusAmount);
			PlaceSingles(cells, free, beside, CellType.SlowMotionBonus, parameters.slowMotionBonusAmount);
			PlaceSingles(cells, free, beside, CellType.GhostBonus, parameters.ghostBonusAmount);
			PlaceSingles(cells, free, free, CellType.RollingObstacle, parameters.rollingObstaclesAmount);
			PlaceSingles(cells, free, free, CellType.TrapObstacle, parameters.trapObstaclesAmount + parameters.obstaclesAmount);
		}

		/// <summary>
		/// One cube a row up the middle lane, stepping aside around whatever blocks it and drifting
		/// back a lane a row; cubes left over when the rows run out go in lines. Returns the trail.
		/// </summary>
		private static List<GridIndex> PlaceTrail(Cell[,] cells, List<GridIndex> free, int amount)
		{
			const int middle = ChunkWidth / 2;
			var trail = new List<GridIndex>();
			int lane = middle;
			for (int z = 1; z < cells.GetLength(1) && amount > 0; z++)
			{
				int back = lane + Math.Sign(middle - lane);
				if (cells[back, z].cellType == CellType.Empty)
					lane = back;
				else if (cells[lane, z].cellType != CellType.Empty)
				{
					int aside = NearestEmptyLane(cells, lane, z);
					if (aside < 0)
						continue;
					lane = aside;
				}

				cells[lane, z].cellType = CellType.Cube;
				trail.Add(new GridIndex(lane, z));
				free.Remove(new GridIndex(lane, z));
				amount--;
			}

			PlaceLines(cells, free, CellType.Cube, amount);
			return trail;
		}

		private static int NearestEmptyLane(Cell[,] cells, int lane, int z)
		{
			for (int step = 1; step < ChunkWidth; step++)
			{
				foreach (int x in new[] {lane - step, lane + step})
				{
					if (x >= 0 && x < ChunkWidth && cells[x, z].cellType == CellType.Empty)
						return x;
				}
			}
			return -1;
		}

		private static void PlaceLines(Cell[,] cells, List<GridIndex> free, CellType cellType, int amount)
		{
			while (amount > 0 && free.Count > 0)
			{
				GridIndex start = free[Random.Range(0, free.Count)];
				int length = Mathf.Min(amount, Random.Range(3, 7));
				for (int z = start.Row; z < start.Row + length && z < cells.GetLength(1); z++)
				{
					if (cells[start.Column, z].cellType != CellType.Empty)
						break;

					cells[start.Column, z].cellType = cellType;
					free.Remove(new GridIndex(start.Column, z));
					amount--;
				}
			}
		}

		/// <summary>
		/// Puts the items on random cells of candidates (a part of free), then of free once those
		/// run out.
		/// </summary>
		private static void PlaceSingles(Cell[,] cells, List<GridIndex> free, List<GridIndex> candidates, CellType cellType, int amount)
		{
			for (; amount > 0 && free.Count > 0; amount--)
			{
				List<GridIndex> from = candidates.Count > 0 ? candidates : free;
				GridIndex cell = from[Random.Range(0, from.Count)];
				cells[cell.Column, cell.Row].cellType = cellType;
				free.Remove(cell);
				candidates.Remove(cell);
			}
		}

		/// <summary>
		/// Tutorial chunks: one whole row per item asked for, every second row from row 2 on, over
		/// the rows' ground cells.
		/// </summary>
		private static void PlaceItemRows(Cell[,] cells, ChunkParameters parameters)
		{
			var items = new List<CellType>();
			AddItems(items, CellType.Cube, parameters.cubesAmount);
			AddItems(items, CellType.Coin, parameters.coinsAmount);
			AddItems(items, CellType.Chest, parameters.chestAmount);
			AddItems(items, CellType.ShovelBonus, parameters.shovelBonusAmount);
			AddItems(items, CellType.SlowMotionBonus, parameters.slowMotionBonusAmount);
			AddItems(items, CellType.GhostBonus, parameters.ghostBonusAmount);
			AddItems(items, CellType.RollingObstacle, parameters.rollingObstaclesAmount);
			AddItems(items, CellType.TrapObstacle, parameters.trapObstaclesAmount + parameters.obstaclesAmount);

			int row = 2;
			foreach (CellType item in items)
			{
				for (; row < cells.GetLength(1); row += 2)
				{
					bool placed = false;
					for (int x = 0; x < ChunkWidth; x++)
					{
						CellType cellType = cells[x, row].cellType;
						if (cellType != CellType.Empty && cellType != CellType.Clear)
							continue;

						cells[x, row].cellType = item;
						placed = true;
					}

					if (placed)
						break;
				}
				row += 2;
			}
		}

		private static void AddItems(List<CellType> items, CellType cellType, int amount)
		{
			for (int i = 0; i < amount; i++)
				items.Add(cellType);
		}

		private static CellType ToCellType(char symbol)
		{
			switch (symbol)
			{
				case '.': return CellType.Empty;
				case '_': return CellType.Clear;
				case 'o': return CellType.Pit;
				case 'T': return CellType.TopStuff;
				case 'c': return CellType.Cube;
				case 't': return CellType.TrapObstacle;
			}

			if (symbol >= '1' && symbol <= '9')
				return CellType.Wall;

			throw new FormatException("Unknown chunk template cell: " + symbol);
		}

		/// <summary>
		/// Returns a rows x cols copy of original, keeping the overlapping part.
		/// </summary>
		public static T[,] ResizeArray<T>(T[,] original, int rows, int cols)
		{
			var resized = new T[rows, cols];
			int minRows = Math.Min(rows, original.GetLength(0));
			int minCols = Math.Min(cols, original.GetLength(1));
			for (int i = 0; i < minRows; i++)
				for (int j = 0; j < minCols; j++)
					resized[i, j] = original[i, j];
			return resized;
		}
	}
}
