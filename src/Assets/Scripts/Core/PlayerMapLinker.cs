/*
 * Tracks the player's grid cell across a chain of level chunks and fires cell-based triggers.
 * Movement callbacks round the player's x and z into a column and an absolute row. The row inside
 * the current chunk is that absolute row minus passedChunksDepth, which grows at each chunk
 * handover. At a handover the old chunk goes to the recycler and the nearest chunk ahead by local
 * z becomes the next one. Pickups are matched by distance on every move, traps and chests on cell
 * change, and two static listener lists are polled every frame; SetStartChunk must run before
 * movement callbacks do anything.
 */
using System;
using System.Collections.Generic;
using Assets.Editing;
using Assets.Scripts.Level;
using Assets.Scripts.Obstacles;
using Assets.Scripts.Player;
using Assets.Scripts.Tools;
using UnityEngine;
namespace Assets.Scripts.Core
{
	public class PlayerMapLinker : Singleton<PlayerMapLinker>
	{
		/// <summary>
		/// Static lists that other code fills; Update polls them and removes each entry once it
		/// fires or falls behind z 0.
		/// </summary>
		public static List<ITriggeredByPlayer> playerPositionListeners  = new List<ITriggeredByPlayer>();
		public static List<PlayerTrigger> wallPlayerPositionListeners  = new List<PlayerTrigger>();
		/// <summary>
		/// Set by GetNextChunkMap: true when no chunk lay ahead, false once one is found.
		/// </summary>
		public static bool needNewChunkFast;
		
		/// <summary>
		/// Largest x gap between the player and a neighbouring pickup cell that still triggers it;
		/// Awake replaces this default with the stored setting.
		/// </summary>
		public float MinimumPickupDistance  = 0.95f;

		/// <summary>
		/// Added to the z position before rounding it to a row.
		/// </summary>
		private float zOffset;
		private int playerXIndex;
		private int playerZIndex;
		/// <summary>
		/// Rows of all chunks handed over so far, plus each new chunk's transition depth;
		/// subtracting it from playerZIndex gives the row inside currentChunkMap.
		/// </summary>
		private int    passedChunksDepth;
		private int    nextChunkTransitionDepth;

		private ChunkMap currentChunkMap;
		private ChunkMap nextChunkMap;
		private Vector3  playerAtPos;
		
		private List<Transform> visibleTest = new List<Transform>();
		
		/// <summary>
		/// Rows scanned by IsCellVisible, the player's own row included.
		/// </summary>
		const int VisibleRange = 10;
		
		[SerializeField]
		private ChunkMap[] chunkMaps;
		[SerializeField]
		private ChunkRecycler chunkRecycler;
		[SerializeField]
		private GameObject    buryPitSignPrefab;
		[SerializeField]
		private GameObject    buryPitSignGroundPrefab;
		

		public void Awake()
		{
			MinimumPickupDistance = GameEditingManager.GetPickupMinimumDistance();
			
			// The static lists outlive any instance, so clearing them drops entries left from an
			// earlier one.
			playerPositionListeners.Clear ();
			wallPlayerPositionListeners.Clear ();

			EventsManager.OnRestart += OnRestart;
		} 

		public void OnDisable()
		{
			EventsManager.OnRestart -= OnRestart;
		}

		/// <summary>
		/// currentChunkMap is left as is here until SetStartChunk replaces it.
		/// </summary>
		public void OnRestart()
		{
			nextChunkMap = null;
			passedChunksDepth = 0;
			nextChunkTransitionDepth = 0;
			playerXIndex = 0;
			playerZIndex = 0;
		}

		public void OnPlayerXChanged(float newPlayerX)
		{
			// Pickups are checked on every x change, even within one column, because their test
			// uses the exact x distance.
			CheckCollisions(newPlayerX);

			// Example: 3.4 and 2.6 both round to column 3, so moving between them raises no side
			// event.
			int newPlayerXIndex = Mathf.RoundToInt(newPlayerX);
			if(playerXIndex == newPlayerXIndex)
				return;

			playerXIndex = newPlayerXIndex;
			EventsManager.PlayerMovedSide(playerXIndex);
			OnPositionChanged();
		}

		public void OnPlayerZOffsetChanged(float offset)
		{
			zOffset = offset;
		}

		public void OnPlayerZChanged(float newPlayerZ)
		{
			// Forward moves test pickups against the rounded column rather than the exact x.
			CheckCollisions(playerXIndex);

			// Example: z 4.3 with offset 0.4 gives 4.7, which rounds to row 5.
			int newPlayerZIndex = Mathf.RoundToInt(newPlayerZ + zOffset);

			if(newPlayerZIndex == playerZIndex)
				return;

			playerZIndex = newPlayerZIndex;
			OnPositionChanged();
		}

		public void SetStartChunk(ChunkMap startChunk)
		{
			nextChunkMap = null;
			currentChunkMap = startChunk;
			passedChunksDepth = 0;
			nextChunkTransitionDepth = 0;
		}

		/// <summary>
		/// Scans up to VisibleRange rows from the player's row across all 9 columns and returns
		/// true on the first cell of the given type, skipping cells with no object. Returns false
		/// once the player is past the chunk's last row. It needs a current chunk, since
		/// currentChunkMap is read without a null check.
		/// </summary>
		public bool IsCellVisible(CellType cellType)
		{
			int playerRow = playerZIndex - passedChunksDepth;
			if(playerRow >= currentChunkMap.chunkDepth)
				return false;
			
			visibleTest.Clear ();

			int endRow = Mathf.Min(playerRow + VisibleRange, currentChunkMap.chunkDepth);
			// endRow is exclusive; the scan ends at the last row of the chunk.
			for(int r = playerRow; r < endRow; r++)
			{ 
				for(int c = 0; c < 9; c++)
				{
					if (currentChunkMap.cellMap [c, r].gameObject == null)
					{
						continue;
					}
					
					visibleTest.Add (currentChunkMap.cellMap [c, r].gameObject.transform);
					
					if (currentChunkMap.cellMap[c, r].cellType == cellType)
						return true;
				}
			}

			// The scan goes on into the next chunk only when the current chunk ran out first.
			// Example: chunk depth 20 and player row 15 give endRow 20, under 25, so rows 0 to 4
			// of the next chunk are scanned; a short chunk is scanned only up to its depth minus
			// 2.
			if(nextChunkMap != null && endRow < playerRow + VisibleRange)
			{
				endRow = Mathf.Min(5, nextChunkMap.chunkDepth - 1);
				for(int r = 0; r < endRow; r++)
				{ 
					for(int c = 0; c < 9; c++)
					{
						visibleTest.Add (nextChunkMap.cellMap [c, r].gameObject.transform);
						
						if (nextChunkMap.cellMap[c, r].cellType == cellType)
							return true;
					}
				}
			}

			return false;
		}

		public void Update()
		{
			// Polled every frame because listeners fire by their own transform positions, not by
			// player moves.
			InvokePlayerPositionListeners ();
			InvokeWallPlayerListeners ();
		}

		private void CheckCollisions(float current_position)
		{
			if (currentChunkMap == null) {
				return;
			}

			// Row inside the current chunk; the three calls cover the columns left of, at and
			// right of the player in that row.
			int player_row = playerZIndex - passedChunksDepth;
			CheckNextCellTrigger (current_position, player_row, -1); // DL
			CheckNextCellTrigger (current_position, player_row, 0);  // DM
			CheckNextCellTrigger (current_position, player_row, 1);  // DR
		}

		/// <summary>
		/// Fires a pickup in the column at offset direction from the rounded position when that
		/// cell's object lies within MinimumPickupDistance in x. Example: position 3.4 with
		/// direction 1 gives column 4, and a cell at x 4 is 0.6 away, within the 0.95 default, so
		/// it fires.
		/// </summary>
		private void CheckNextCellTrigger(float player_position, int row, int direction)
		{
			int 	nearPlayerColumn = Mathf.RoundToInt(player_position);

			try
			{
				int col = nearPlayerColumn + direction;
				// Columns run 0 to 8; offsets off the grid are ignored.
				if(col < 0 || col > 8)
					return;

				Cell lineCell = currentChunkMap.cellMap [col, row];
				CellType cellAtType = lineCell.cellType;

				// Empty, rolling obstacle and top stuff cells have nothing to pick up. Traps are
				// left to OnPositionChanged, which handles them on cell change.
				if (NothingToTrigger (cellAtType) || lineCell.IsTrap ())
					return;
				
				Vector3 cellPosition = lineCell.gameObject.transform.position;
				
				float dist = Mathf.Abs(cellPosition.x - player_position);
				
				if(dist > MinimumPickupDistance) 
					return;

				FindTriggeredByPlayer(lineCell).OnPlayerEnter();
				return;
			}
			catch (Exception)
			{
				// Any exception in the lookup is written to the native and Unity logs and then
				// treated as a pit fall at this object's position.
				var message = string.Format("CheckNextCellTrigger exception, column:{0}, row: {1}, chunk: {2}", nearPlayerColumn, row, currentChunkMap);
				TabTale.Plugins.PSDK.PsdkUtils.NativeLog(message);
				UnityEngine.Debug.LogError(message);
				PlayerTowerController.Instance.OnPitFall(transform.position);
			}
		}

		private void OnPositionChanged()
		{
			if (currentChunkMap == null) {
				return;
			}

			int playerRow = playerZIndex - passedChunksDepth;
			
			// Raised before any handover, so the row sent can reach or pass the chunk depth.
			EventsManager.PlayerMovedForward(playerRow);
			
			if(playerRow >= currentChunkMap.chunkDepth)
			{
				if (nextChunkMap == null)
				{
					// The chunk ahead is fetched lazily, once the player first reaches the end
					// row.
					nextChunkMap = GetNextChunkMap();
					if (nextChunkMap != null)
					{
						nextChunkTransitionDepth = nextChunkMap.chunkTransitionDepth;
					}
				}
				// The player may run past the chunk end by the next chunk's transition depth
				// before handing over; until then, or while no chunk ahead is placed, the step
				// returns here with no chest or trap checks.
				if (nextChunkMap == null || playerRow - (currentChunkMap.chunkDepth + nextChunkTransitionDepth) < 0)
				{
					return;
				}
				// Example: chunk depth 20 and next transition depth 3. Rows 20 to 22 return early.
				// At row 23 passedChunksDepth grows by 20 and then by 3, so the same position
				// becomes row 0 of the new chunk.
				passedChunksDepth += currentChunkMap.chunkDepth;
				
				ChunkMap oldMap = currentChunkMap;
				currentChunkMap = nextChunkMap;
				// The old chunk is recycled only after currentChunkMap points at its successor.
				chunkRecycler.RecycleChunk(oldMap);
				passedChunksDepth += currentChunkMap.chunkTransitionDepth;
				nextChunkMap = GetNextChunkMap();

				if (nextChunkMap != null)
				{
				    nextChunkTransitionDepth = nextChunkMap.chunkTransitionDepth;
				}

				playerRow = 0;
			}

			// Chest checks run before the trap check on the player's own cell.
			CheckChestTrigger(playerRow);
			
			Cell playerAtCell = currentChunkMap.cellMap[playerXIndex, playerRow];

			if(playerAtCell.IsTrap())
				FindTriggeredByPlayer(playerAtCell).OnPlayerEnter();
		}

		private ITriggeredByPlayer FindTriggeredByPlayer(Cell playerAtCell)
		{
			// Ghost bonus and cube cells keep the trigger component on a child object; other cells
			// keep it on the cell's own object.
			if (playerAtCell.cellType == CellType.GhostBonus || playerAtCell.cellType == CellType.Cube)
				return playerAtCell.gameObject.GetComponentInChildren<ITriggeredByPlayer>();

			return playerAtCell.gameObject.GetComponent<ITriggeredByPlayer>();
		}

		/// <summary>
		/// Needs at least 9 cubes and a player cell that is not itself a chest. It then tries the 8
		/// surrounding cells, plus the cells two columns left and right on the same and previous
		/// rows.
		/// </summary>
		private void CheckChestTrigger(int z)
		{
			Cell cell = currentChunkMap.cellMap[playerXIndex, z];
			if(cell.cellType == CellType.Chest)
				return;
			
			if(PlayerTowerController.GetCubesCount() < 9)
				return;

			GridIndex playerAt = new GridIndex(playerXIndex, z);
			AttemptChestTrigger(playerAt + new GridIndex(-1, -1));
			AttemptChestTrigger(playerAt + new GridIndex(-1, 0));
			AttemptChestTrigger(playerAt + new GridIndex(-1, 1));
			AttemptChestTrigger(playerAt + new GridIndex(0, 1));
			AttemptChestTrigger(playerAt + new GridIndex(1, 1));
			AttemptChestTrigger(playerAt + new GridIndex(1, 0));
			AttemptChestTrigger(playerAt + new GridIndex(1, -1));
			AttemptChestTrigger(playerAt + new GridIndex(0, -1));
			
			AttemptChestTrigger(playerAt + new GridIndex(-2, -0));
			AttemptChestTrigger(playerAt + new GridIndex(-2, -1));
			
			AttemptChestTrigger(playerAt + new GridIndex(+2, +0));
			AttemptChestTrigger(playerAt + new GridIndex(+2, -1));
		}

		private void AttemptChestTrigger(GridIndex index)
		{
			// Offsets outside the current chunk's columns or rows are dropped, so chests in the
			// next chunk are never reached.
			if(index.Column < 0 || index.Row < 0)
				return;
			if(index.Column > 8 || index.Row >= currentChunkMap.chunkDepth)
				return;

			Cell cell = currentChunkMap.cellMap[index.Column, index.Row];
			if(cell.cellType != CellType.Chest)
				return;

			UnityEngine.Debug.LogFormat("Chest Triggered::{0}x{1}", index.Column, index.Row);
			cell.gameObject.GetComponent<ITriggeredByPlayer>().OnPlayerEnter();
		}

		/// <summary>
		/// Picks the chunk whose local z is at least one past the current chunk's and closest to
		/// it. Example: with the current chunk at 0 and chunks at 0, 30 and 60, the threshold is 1
		/// and the one at 30 is picked. Returns null and logs an error when none lies ahead.
		/// </summary>
		private ChunkMap GetNextChunkMap()
		{
			float playerZ = currentChunkMap.transform.localPosition.z + 1;

			float closestDistance = Mathf.Infinity;

			ChunkMap closestMap = null;

			for(int i = 0; i < chunkMaps.Length; i++)
			{
				ChunkMap currentChunk = chunkMaps[i];

				float z = currentChunk.transform.localPosition.z;

				if(z < playerZ)
					continue;

				float distance = z - playerZ;

				if(distance < closestDistance)
				{
					closestDistance = distance;
					closestMap = currentChunk;
				}
			}

			if (closestMap == null)
			{
				UnityEngine.Debug.LogError ("Failed to find closest chunk");
				needNewChunkFast = true;
			}
			else
			{
				needNewChunkFast = false;
			}
			
			return closestMap;
		}

		private void InvokePlayerPositionListeners()
		{
			// Walks backwards so RemoveAt does not skip the next entry. Listeners behind z 0 are
			// dropped and those beyond 0.999 wait. One whose rounded x matches the player's column
			// fires once and is removed.
			for (int i = playerPositionListeners.Count - 1; i >= 0; i--) {
				ITriggeredByPlayer listener = playerPositionListeners [i];
				Transform t = listener.GetTransform ();
				if (t.position.z < 0) {
					playerPositionListeners.RemoveAt (i);
					continue;
				}

				if (t.position.z > 0.999f) {
					continue;
				}

				if (Mathf.RoundToInt (t.position.x) == playerXIndex) {
					listener.OnPlayerEnter ();
					playerPositionListeners.RemoveAt (i);
				}
			}
		}

		private void InvokeWallPlayerListeners()
		{
			for (int i = wallPlayerPositionListeners.Count - 1; i >= 0; i--) {
				PlayerTrigger listener = wallPlayerPositionListeners [i];
				Transform t = listener.GetTransform ();
				if (t.position.z < 0) {
					wallPlayerPositionListeners.RemoveAt (i);
					continue;
				}

				// While invincible, walls fire from up to z 2.999 instead of 0.999, earlier than
				// other listeners.
				float shift = PlayerTowerController.invincible ? 2f : 0;
				
				if (t.position.z > (0.999f + shift)) {
					continue;
				}

				if (Mathf.RoundToInt (t.position.x) == playerXIndex) {
					listener.OnPlayerEnter ();
					wallPlayerPositionListeners.RemoveAt (i);
				}
			}
		}

		private bool NothingToTrigger(CellType cellType)
		{
			return cellType == CellType.Empty || cellType == CellType.RollingObstacle || cellType == CellType.TopStuff;
		}

		/// <summary>
		/// Collects pits in the column nearCellX away from the player's over the next depth rows,
		/// going on into the next chunk when the current one runs out. Example: chunk depth 20,
		/// player row 17 and depth 5 scan rows 17 to 19 here, then rows 0 and 1 of the next chunk.
		/// </summary>
		public List<PitObstacleController> GetNearToPlayerPits(int nearCellX, int depth)
		{
			int playerRow = playerZIndex - passedChunksDepth;
			if (currentChunkMap.chunkDepth >= playerRow + depth)
			{
				return GetNearToPlayerPits (nearCellX, playerRow, playerRow + depth, currentChunkMap);
			}

			int diff = currentChunkMap.chunkDepth - playerRow;
			List<PitObstacleController> pits = GetNearToPlayerPits (nearCellX, playerRow, currentChunkMap.chunkDepth, currentChunkMap);

			int newDepth = depth - diff;
			// Uses the next chunk already found, or looks one up, which also updates
			// needNewChunkFast.
			List<PitObstacleController> nextPits = GetNearToPlayerPits (nearCellX, 0, newDepth, nextChunkMap ?? GetNextChunkMap());
			
			if (nextPits != null)
				pits.AddRange (nextPits);
			return pits;
		}

		private List<PitObstacleController> GetNearToPlayerPits(int nearCellX, int depthFrom, int depthTo, ChunkMap chunkMap)
		{
			int nextCellX = playerXIndex + nearCellX;
			// Returns null for a column off the grid or no chunk ahead; the public overload then
			// returns that null too, or skips it for the next chunk.
			if (chunkMap == null || nextCellX < 0 || nextCellX >= 9)
				return null;
			
			List<PitObstacleController> pits  = new List<PitObstacleController> ();
			
			// Every cell with an object gets a marker from SpawnBuryPitSign, the pit or ground
			// variant, but only pits go into the list.
			for (int z = depthFrom; z < depthTo; z++)
			{
				Cell cell = chunkMap.cellMap[nextCellX, z];
				bool isPit = cell.cellType == CellType.Pit;
				if (cell.gameObject == null)
					continue;

				SpawnBuryPitSign (cell.gameObject.transform, isPit);
				if (!isPit)
					continue;
				
				pits.Add(cell.gameObject.GetComponent<PitObstacleController>());
			}

			return pits;
		}

		private void SpawnBuryPitSign(Transform cell, bool pit)
		{
			// The marker keeps the cell's local x and z under the same parent, at height 0.
			Vector3 pos = cell.localPosition;
			pos.y = 0;

			if (pit)
			{
				buryPitSignPrefab.Spawn (cell.parent, pos);
			}
			else
			{
				buryPitSignGroundPrefab.Spawn (cell.parent, pos);
			}
		}
    }

}
