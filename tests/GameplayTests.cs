/*
 * Plays whole runs through the scene with TestScene's helpers and checks the game's state through
 * its singletons, reading private fields and calling private methods by reflection where needed.
 * StartRun loads the scene, marks the tutorial as played and starts from the menu, waiting until
 * the game moves and the fade stops taking raycasts. Most tests then write cells straight into the
 * current chunk's map a few rows ahead of the player and let simulated time run. They then assert
 * on cubes, coins, log lines and GUI state. The game's state is static and shared, so these tests
 * depend on the one-at-a-time setting in AssemblyInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Core;
using Assets.Scripts.Level;
using Assets.Scripts.Obstacles;
using Assets.Scripts.Player;
using Assets.Scripts.Themes;
using Assets.Scripts.Tools;
using Assets.Scripts.UI;
using UnityEngine;
using Xunit;
using static Tests.TestScene;

namespace Tests
{
    /// <summary>The gameplay jobs of the start played through the scene, and the rules they rest on.</summary>
    public class GameplayTests
    {
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private static int Cubes => PlayerTowerController.GetCubesCount();

        /// <summary>
        /// Reads an instance field by name from the object's runtime type. A private field declared
        /// only on a base class is not found this way, so GetField returns null and the call to
        /// GetValue throws.
        /// </summary>
        private static T Get<T>(object target, string field) => (T)target.GetType().GetField(field, Any).GetValue(target);

        private static void SetCubes(int count)
        {
            // SetCubes is not public, so it is invoked by reflection on the tower singleton. Long
            // runs use a large count such as 1000 so that the tower keeps cubes to spend on walls
            // and pits.
            typeof(PlayerTowerController).GetMethod("SetCubes", Any).Invoke(PlayerTowerController.Instance, new object[] { count });
        }

        /// <summary>
        /// Steps one frame at a time until the condition holds or the frame budget runs out, then
        /// asserts the condition, so a timeout fails the test. A condition that already holds costs
        /// no frames.
        /// </summary>
        private static void Until(Func<bool> condition, int frames = 600)
        {
            for (int i = 0; i < frames && !condition(); i++)
            {
                Frames(1);
            }
            Assert.True(condition());
        }

        private static void StartFromMenu()
        {
            Click("OnStartGameClick");
            // Waits at most 120 frames for the game to move and for the fade to stop catching
            // raycasts, so later clicks and drags are not sent while the fade still covers the
            // screen.
            Until(() => GameController.move && !Scene.Fade.raycastTarget, 120);
        }

        /// <summary>A fresh launch with the tutorial played, and a run started from the menu.</summary>
        private static void StartRun()
        {
            Load();
            // The flag is set after Load and before the start click, so this start goes straight
            // into a run rather than the tutorial that a first start would play.
            PlayerPrefs.SetInt(GameController.TutorialPlayedKey, 1);
            StartFromMenu();
        }

        /// <summary>
        /// These are the four chunk objects the level reuses, ordered by name, not by position.
        /// </summary>
        private static ChunkMap[] ChunkMaps => Enumerable.Range(0, 4).Select(i => EngineHost.Find("Chunk" + i).GetComponent<ChunkMap>()).ToArray();

        /// <summary>
        /// The generator's private prefab array is indexed by the CellType's numeric value, so the
        /// enum order and the array order must match.
        /// </summary>
        private static GameObject Prefab(CellType type) => Get<GameObject[]>(LevelGenerator.Instance.GetComponent<ChunkGenerator>(), "cellPrefabs")[(int)type];

        private static ChunkMap CurrentChunk => Get<ChunkMap>(PlayerMapLinker.Instance, "currentChunkMap");

        /// <summary>
        /// The player's row inside the current chunk is the global row minus the rows of chunks
        /// already passed, e.g. 130 - 120 = row 10. It can be negative, which Room and ClearLane
        /// guard against.
        /// </summary>
        private static int PlayerRow => Get<int>(PlayerMapLinker.Instance, "playerZIndex") - Get<int>(PlayerMapLinker.Instance, "passedChunksDepth");

        /// <summary>Runs on until the current chunk has that many rows left ahead of the player.</summary>
        private static void Room(int rows)
        {
            // Requires a row of 0 or more and rows + 1 more rows inside the chunk. For example,
            // with chunkDepth 40 and rows 5 the player must be at row 34 or less, so Place(…, 5)
            // lands at most on row 39, the last one.
            Until(() => PlayerRow >= 0 && PlayerRow + rows < CurrentChunk.chunkDepth);
        }

        /// <summary>Puts a cell of the type (a wall of the height) in the current chunk, rowsAhead of the player.</summary>
        private static GameObject Place(CellType type, int lane, int rowsAhead, int height = 1)
        {
            ChunkMap chunk = CurrentChunk;
            int row = PlayerRow + rowsAhead;
            // The row must lie inside this chunk and may not be row 0. A cell beyond the chunk's
            // end must be put into the next chunk by hand, as StartChunkEnd does.
            Assert.InRange(row, 1, chunk.chunkDepth - 1);
            // Lane and row are passed as the local x and z under the chunk, so they are also the
            // cell's grid coordinates.
            GameObject cell = Prefab(type).Spawn(chunk.transform, new Vector3(lane, 0, row));
            if (type == CellType.Wall)
            {
                cell.GetComponent<PlayerTrigger>().height = height;
            }
            // As ClearLane also relies on, what lies in a lane is read from cellMap, so the type
            // and the object are recorded there as well as spawned.
            chunk.cellMap[lane, row].cellType = type;
            chunk.cellMap[lane, row].gameObject = cell;
            return cell;
        }

        /// <summary>Empties the player's lane from its row to rowsAhead, so nothing there is picked up or hit.</summary>
        private static void ClearLane(int rowsAhead)
        {
            // Lane 4 is the lane the player starts in, and the drag test asserts that start. Only
            // cellType is reset here, so an object already spawned in a cleared cell stays in the
            // scene.
            for (int row = Math.Max(PlayerRow, 0); row <= PlayerRow + rowsAhead; row++)
            {
                CurrentChunk.cellMap[4, row].cellType = CellType.Empty;
            }
        }

        private static void MoveTo(float x)
        {
            // Setting both the position and the target moves the player at once, with no steering
            // back to an earlier target. A value such as 4.5 stands the tower between lanes 4 and
            // 5.
            PlayerController.Instance.Position.x = x;
            PlayerController.Instance.TargetPositionX = x;
        }

        private static IEnumerable<string> Built(int from = 0)
        {
            // Chunk builds are found in the log by the Chunk Generator:: prefix; from lets a test
            // count only the lines written after a point it noted.
            return EngineHost.Log.Skip(from).Where(l => l.StartsWith("Chunk Generator::"));
        }

        [Fact]
        public void Run_ChunksComeAheadAndGoBehind_DifficultySpeedAndStageRise_TheDistanceCounts()
        {
            StartRun();
            // With 1000 cubes, walls and pits cannot use up the tower during the 40 simulated
            // seconds.
            SetCubes(1000);
            Seconds(40f);
            Assert.True(GameController.move);
            // At least 15 build lines with only four chunk objects means the chunks are rebuilt in
            // turn. The build lines must name chunk 0 or 1 and also chunk 2 or 3.
            Assert.True(Built().Count() >= 15);
            Assert.Contains(Built(), l => l.Contains("<- chunk 0") || l.Contains("<- chunk 1"));
            Assert.Contains(Built(), l => l.Contains("<- chunk 2") || l.Contains("<- chunk 3"));
            // The stage must have reached Snow, and the current background must be the very
            // texture object of the Snow entry in the pool's private themes container.
            Assert.Contains(Built(), l => l.EndsWith("stage Snow"));
            Assert.True(ThemesLocator.IsCurrentTheme(StageType.Snow));
            ThemesContainer themes = Get<ThemesContainer>(ThemesPool.Instance, "themesContainer");
            Assert.Same(themes.stages.Find(s => s.stageType == StageType.Snow).backgroundTexture, ThemesLocator.GetCurrentStageData().backgroundTexture);
            Assert.True(LevelMover.forwardSpeed > Scene.Settings.startSpeed);
            // The distance label is split at '>' and its last piece parsed, so any markup before
            // the number is skipped; after 40 seconds the number must exceed 90.
            Assert.True(int.Parse(Label("Distance").Split('>').Last()) > 90);
            Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("ERROR: "));
        }

        [Fact]
        public void Run_TheRecordMarkStandsAtTheOldRecord_TheCounterCountsDownNearIt()
        {
            Load();
            // The relaunch callback puts a record of 30 into both the save and the best_score
            // pref.
            Relaunch(d =>
            {
                d.distanceRecord = 30;
                PlayerPrefs.SetInt("best_score", 30);
            });
            PlayerPrefs.SetInt(GameController.TutorialPlayedKey, 1);
            StartFromMenu();
            SetCubes(1000);
            Transform mark = EngineHost.Find("PreviousRecordMark").transform;
            Assert.True(mark.gameObject.activeInHierarchy);
            // The mark's local z is the record divided by LevelMover.DistanceModifier, compared to
            // three decimals, so a distance is turned back into level units.
            Assert.Equal(30 / LevelMover.DistanceModifier, mark.localPosition.z, 3);
            Seconds(2f);
            Assert.True(Shown("UntilNewRecord"));
            // The counter shows the distance still to go, rounded up with no decimals, e.g. 30 -
            // 12.3 = 17.7 shows as 18.
            Assert.Equal(Mathf.Ceil(30 - LevelMover.Instance.GetPassedDistance()).ToString("0"), Label("UntilNewRecordText"));
        }

        [Fact]
        public void Steering_PicksUpWhatLiesInTheLane_ACubeGrowsTheTower_ACoinAndAChestPay()
        {
            StartRun();
            CoinsCounter counter = GuiController.Instance.GetComponent<CoinsCounter>();
            counter.enabled = false;
            counter.enabled = true;
            int coins = Data.coinsCollected;
            // Lane 6 holds a cube, a coin and a chest four to six rows ahead. The cube in lane 4
            // at row 5 lies where the player would be without the drag.
            Place(CellType.Cube, 6, 4);
            Place(CellType.Coin, 6, 5);
            Place(CellType.Chest, 6, 6);
            Place(CellType.Cube, 4, 5);
            // A drag of 108 must move the target two lanes right, to 6. Session.Drag returns null
            // when the gesture could be sent and a message otherwise.
            Assert.Null(Session.Drag("PlayField", 108f));
            Seconds(0.5f);
            Assert.Equal(6, PlayerController.Instance.TargetPositionX);
            Assert.Equal(6, Cubes);
            // The coin pays one and the chest pays chestCoinsValue, and the coin label must show
            // the new total.
            Assert.Equal(coins + 1 + Scene.Settings.chestCoinsValue, Data.coinsCollected);
            Assert.Equal(Data.coinsCollected.ToString(), Label("Coins"));
        }

        [Fact]
        public void ChestNeighbourhood_AChestBesideTheWayOpensOnlyWithNineCubesOrMore()
        {
            StartRun();
            int coins = Data.coinsCollected;
            // With eight cubes, neither the chest one lane away nor the one two lanes away from
            // lane 4 may pay.
            SetCubes(8);
            Place(CellType.Chest, 5, 3);
            Place(CellType.Chest, 2, 3);
            Seconds(0.5f);
            Assert.Equal(coins, Data.coinsCollected);
            SetCubes(9);
            // With nine cubes, exactly two of these three chests, one, two and three lanes from
            // lane 4, must pay.
            Place(CellType.Chest, 3, 4);
            Place(CellType.Chest, 6, 5);
            Place(CellType.Chest, 7, 6);
            Seconds(0.6f);
            Assert.Equal(coins + 2 * Scene.Settings.chestCoinsValue, Data.coinsCollected);
        }

        [Fact]
        public void WallCost_AWallCostsItsHeightOnce_AGhostTowerPassesWallsPitsAndTrapsFree()
        {
            StartRun();
            SetCubes(10);
            // At x 4.5 the tower spans lanes 4 and 5, so it meets both walls of height 3 in the
            // same row. The count 10 - 3 = 7 shows it pays for one wall only.
            MoveTo(4.5f);
            Place(CellType.Wall, 4, 3, 3);
            Place(CellType.Wall, 5, 3, 3);
            Seconds(0.5f);
            Assert.Equal(7, Cubes);
            MoveTo(4f);
            // The ghost event is raised directly, as a collected bubble would raise it. The wall
            // of height 5, the pit and the trap that follow then cost no cubes.
            EventsManager.GhostCollected(PlayerTowerController.Instance.transform);
            Place(CellType.Wall, 4, 3, 5);
            Place(CellType.Pit, 4, 5);
            Place(CellType.TrapObstacle, 4, 7);
            Seconds(0.8f);
            Assert.Equal(7, Cubes);
            // About 3.8 seconds after the ghost, its invincibility must have run out.
            Seconds(3f);
            Assert.False(PlayerTowerController.invincible);
        }

        [Fact]
        public void Obstacles_APitAndATrapTakeTheLastCubes_GameOver_OneReviveForCoins_ThenTheRecordAndTheSave()
        {
            StartRun();
            SetCubes(1000);
            Seconds(9f);
            // Room for a pit one row ahead and a trap two rows ahead, with the rest of the lane
            // emptied so that only these two cost cubes.
            Room(5);
            ClearLane(5);
            // 120 coins are enough for the gold revive; CanRevive needs at least 50 in SceneTests.
            Data.coinsCollected = 120;
            // The pit and the trap together must take all three cubes. The trap, met last, is
            // recorded as the obstacle that ended the run.
            SetCubes(3);
            Place(CellType.Pit, 4, 1);
            Place(CellType.TrapObstacle, 4, 2);
            Seconds(0.5f);
            Assert.False(GameController.move);
            Assert.Equal(0, Cubes);
            Assert.Equal(CellType.TrapObstacle, PlayerTowerController.lastObstacle);
            // The game-over screen appears only after a delay, here two seconds after the
            // placements.
            Seconds(1.5f);
            Assert.Equal(GuiState.Gameover, State);
            int coins = Data.coinsCollected;
            Click("OnReviveForGoldClick");
            Until(() => GameController.move);
            // The revive restarts the tower at five cubes, takes the gold cost and clears the last
            // obstacle.
            Assert.Equal(5, Cubes);
            Assert.Equal(coins - Scene.Settings.reviveForGoldCost, Data.coinsCollected);
            Assert.Equal(CellType.Empty, PlayerTowerController.lastObstacle);
            Room(3);
            ClearLane(3);
            // A pit with one cube ends the run again. It logs Pit as the reason and leads to the
            // record screen, because the distance beat the empty record.
            SetCubes(1);
            Place(CellType.Pit, 4, 1);
            Seconds(3f);
            Assert.True(Logged("fail_reason=Pit"));
            Assert.Equal(GuiState.ShareDistanceRecord, State);
            Assert.True(Data.distanceRecord > 20);
            // The new record must also be in the PlayerPrefs save, which is stored as JSON under
            // the key PlayerData.
            Assert.Equal(Data.distanceRecord, JsonUtility.FromJson<PlayerData>(PlayerPrefs.GetString("PlayerData")).distanceRecord);
        }

        [Fact]
        public void Bonuses_TheShovelBuriesThePitsAhead_SlowMotionRecovers_TheBubbleLiftsTheTowerForAWhile()
        {
            StartRun();
            SetCubes(1000);
            // The shovel two rows ahead must fill all three pits 6 to 10 rows ahead in lanes 3 to
            // 5, so the tower passes the one in its lane without losing a cube.
            Place(CellType.ShovelBonus, 4, 2);
            GameObject[] pits = { Place(CellType.Pit, 4, 6), Place(CellType.Pit, 3, 8), Place(CellType.Pit, 5, 10) };
            Seconds(1.2f);
            Assert.True(Logged("Shovel::Buried 3 pits ahead"));
            Assert.All(pits, p => Assert.True(Get<bool>(p.GetComponent<PitObstacleController>(), "filled")));
            Assert.Equal(1000, Cubes);

            Room(3);
            Place(CellType.SlowMotionBonus, 4, 2);
            Seconds(1f);
            // One second after the clock, time runs at 0.55 to 0.7; six seconds later it must be
            // back above 0.95.
            Assert.InRange(Time.timeScale, 0.55f, 0.7f);
            Seconds(6f);
            Assert.True(Time.timeScale > 0.95f);

            Room(3);
            Place(CellType.GhostBonus, 4, 2);
            Seconds(0.3f);
            Assert.True(PlayerTowerController.invincible);
            // While the bubble's invincibility lasts, the tower model is raised by one unit; it
            // drops back to 0 when the effect ends.
            Assert.Equal(1f, EngineHost.Find("TowerModel").transform.localPosition.y);
            Seconds(3f);
            Assert.False(PlayerTowerController.invincible);
            Assert.Equal(0f, EngineHost.Find("TowerModel").transform.localPosition.y);
        }

        /// <summary>
        /// The opening words of each tutorial message, in the order shown. The tap scheme starts
        /// with one step per side button, where the drag scheme has a single drag step.
        /// </summary>
        private static readonly string[] DragSteps = { "Tap & Drag", "Collect buddies", "Sacrifice buddies", "Collect a clock", "Collect a shovel", "Collect a Bubble" };
        private static readonly string[] TapSteps = { "Tap the left", "Tap the right", "Collect buddies", "Sacrifice buddies", "Collect a clock", "Collect a shovel", "Collect a Bubble" };

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Tutorial_EachStepShowsItsMessageInOrderAndCompletes_TheNextStartGoesStraightIntoARun(bool drag)
        {
            Load();
            // The button scheme is chosen through the settings toggle before the first start.
            if (!drag)
            {
                Go("OnSettingsClick");
                Click("InputToggle");
                Go("SettingsScreen.OnHomeClick");
            }
            string[] steps = drag ? DragSteps : TapSteps;
            StartFromMenu();
            var seen = new List<string>();
            // Runs ten frames at a time, up to 4000 frames, until the tutorial marks itself
            // played. Each message is matched by its opening words and recorded once, so repeats
            // do not count twice.
            for (int i = 0; i < 400 && PlayerPrefs.GetInt(GameController.TutorialPlayedKey) == 0; i++)
            {
                Frames(10);
                string message = Shown("TutorialText") ? Label("TutorialText") : "";
                string step = steps.FirstOrDefault(message.StartsWith);
                if (step != null && !seen.Contains(step))
                {
                    seen.Add(step);
                    // The first step is answered with the gesture it asks for, a drag right then
                    // left or a held left button; the right-button step gets a held right button.
                    if (step == steps[0])
                    {
                        Assert.Null(drag ? Session.Drag("PlayField", 100f) : Session.Hold("LeftInput", 12));
                        Assert.Null(drag ? Session.Drag("PlayField", -100f) : null);
                    }
                    if (step == "Tap the right")
                    {
                        Assert.Null(Session.Hold("RightInput", 12));
                    }
                }
                // When the tutorial has stopped time, a tap on the play field lets it go on.
                if (Time.timeScale == 0f)
                {
                    Click("PlayField");
                }
            }
            Assert.Equal(steps, seen);
            Assert.Single(EngineHost.Log, l => l.Contains(" <- tutorial 2,"));
            Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("ERROR: "));
            Assert.Equal(1, PlayerPrefs.GetInt(GameController.TutorialPlayedKey));
            Assert.True(Shown("DistancePassed"));

            // After going home through pause, a new start must go straight into a run. Since that
            // point the log may show no tutorial reset, Chunk1 must be built from a chunk, and no
            // tutorial text may be shown.
            Go("OnPauseClick", 1f);
            Go("PauseScreen.OnHomeClick", 2f);
            int from = EngineHost.Log.Count;
            StartFromMenu();
            Seconds(1f);
            Assert.DoesNotContain(EngineHost.Log.Skip(from), l => l.Contains("Tutorial Controller:Resetting Tutorial"));
            Assert.Contains(Built(from), l => l.StartsWith("Chunk Generator::Chunk1 <- chunk "));
            Assert.False(Shown("TutorialText"));
        }

        [Fact]
        public void TutorialRestartedAfterAStep_TheFirstStepShowsItsMessageOnce()
        {
            Load();
            StartFromMenu();
            // The first step is answered and the run is left through pause. On the next start the
            // text shows again and one tap dismisses it; it must not come back half a second
            // later, with a chest ahead.
            Until(() => Shown("TutorialText"));
            Assert.Null(Session.Drag("PlayField", 100f));
            Assert.Null(Session.Drag("PlayField", -100f));
            Go("OnPauseClick", 1f);
            Go("PauseScreen.OnHomeClick", 2f);
            StartFromMenu();
            Until(() => Shown("TutorialText"));
            Click("PlayField");
            Room(6);
            Place(CellType.Chest, 4, 5);
            Seconds(0.5f);
            Assert.False(Shown("TutorialText"));
        }

        [Fact]
        public void ChunkMap_ADeeperMapGrowsTheGrid_GroundBesideAPitInTheSecondLastColumnOrSecondRowGetsItsEdge()
        {
            Load();
            ChunkMap chunk = EngineHost.Find("Chunk0").GetComponent<ChunkMap>();
            // A 9-by-120 grid with one pit at lane 3, row 110. Reading row 110 back after
            // SetNewParams shows that the map now holds the deeper grid.
            var cells = new Cell[9, 120];
            for (int x = 0; x < 9; x++)
            {
                for (int z = 0; z < 120; z++)
                {
                    cells[x, z] = new Cell { cellType = x == 3 && z == 110 ? CellType.Pit : CellType.Empty };
                }
            }
            chunk.SetNewParams(cells, 120, 2);
            Assert.Equal(CellType.Pit, chunk.cellMap[3, 110].cellType);
            // Ground beside a pit gets its edge mesh. Lane 2 next to the pit in lane 3 gives
            // Cube2, and so does lane 7, the second-last of nine, next to a pit in lane 8. Row 1
            // in front of a pit at row 0 gives Cube6.
            Assert.Equal(GroundType.Cube2, chunk.DefineGroundMesh(new Vector3(2, 0, 110)));
            chunk.cellMap[8, 5].cellType = CellType.Pit;
            Assert.Equal(GroundType.Cube2, chunk.DefineGroundMesh(new Vector3(7, 0, 5)));
            chunk.cellMap[4, 0].cellType = CellType.Pit;
            Assert.Equal(GroundType.Cube6, chunk.DefineGroundMesh(new Vector3(4, 0, 1)));
        }

        [Fact]
        public void StartChunkEnd_AShovelReachesIntoTheNextChunk_WithNoChunkAheadThePlayerStaysOnTheLastUntilOneIsPlaced()
        {
            StartRun();
            SetCubes(1000);
            ChunkMap start = CurrentChunk;
            ChunkMap[] ahead = ChunkMaps.Where(c => c != start).ToArray();
            // The next chunk is the one ahead of the start chunk with the smallest positive z.
            ChunkMap next = ahead.Where(c => c.transform.localPosition.z > 0).OrderBy(c => c.transform.localPosition.z).First();
            // Three rows before the end of the start chunk, a shovel two rows ahead must reach a
            // pit in row 1 of the next chunk. That pit is placed by hand and must be filled by the
            // time the player reaches the start chunk's last row.
            Until(() => PlayerRow == start.chunkDepth - 4);
            ClearLane(3);
            Place(CellType.ShovelBonus, 4, 2);
            GameObject pit = Prefab(CellType.Pit).Spawn(next.transform, new Vector3(4, 0, 1));
            next.cellMap[4, 1].cellType = CellType.Pit;
            next.cellMap[4, 1].gameObject = pit;
            Until(() => PlayerRow == start.chunkDepth - 1);
            Assert.True(Get<bool>(pit.GetComponent<PitObstacleController>(), "filled"));
            Assert.Equal(1000, Cubes);

            // With every other chunk moved far behind, nothing lies ahead, and the player must run
            // past the start chunk's depth while staying linked to it. Once the positions are
            // restored, it must hand over to the next chunk without an exception.
            Vector3[] placed = ahead.Select(c => c.transform.localPosition).ToArray();
            Array.ForEach(ahead, c => c.transform.localPosition = new Vector3(0, 0, -1000));
            Until(() => PlayerRow >= start.chunkDepth + 6);
            Assert.Same(start, CurrentChunk);
            for (int i = 0; i < ahead.Length; i++)
            {
                ahead[i].transform.localPosition = placed[i];
            }
            Until(() => CurrentChunk == next);
            Assert.DoesNotContain(EngineHost.Log, l => l.Contains("Exception"));
        }

        [Fact]
        public void Achievements_TheTestButtonAddsBonusesToEveryChunk_CollectingTwentyUnlocksThem()
        {
            Load();
            PlayerPrefs.SetInt(GameController.TutorialPlayedKey, 1);
            Go("OnSettingsClick");
            Click("EditingTab");
            Assert.Null(Session.Type("PickupMinimumDistance", "1.5"));
            Click("OnEnableTestAchievementsModeClick");
            Go("SettingsScreen.OnHomeClick");
            StartFromMenu();
            // Sixty simulated seconds must collect enough bonuses and chests to unlock all four
            // achievements, with no error logged.
            Seconds(60f);
            foreach (string id in new[] { "ACHIEVEMENT_ID_SHOVELS", "ACHIEVEMENT_ID_SLOW_MOTION", "ACHIEVEMENT_ID_GHOSTS", "ACHIEVEMENT_ID_CHESTS" })
            {
                Assert.Contains(id, SocialWrapper.Instance.UnlockedAchievements);
            }
            Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("ERROR: "));
        }

        [Fact]
        public void ChunkHandover_ChunksFollowOneAnotherBehindTheirTransitions_PassedOnesAreEmptiedAndReused()
        {
            StartRun();
            SetCubes(1000);
            var rows = new List<int>();
            var placed = new List<(ChunkMap map, float z, int depth, int transition)>();
            // Records each row the player moves to. At each chunk build it also records which
            // chunk object sits at the build's position, with its z, depth and transition depth.
            EventsManager.OnPlayerMovedForward += rows.Add;
            EventsManager.OnChunkGenerated += p =>
            {
                ChunkMap map = ChunkMaps.First(c => c.transform.position == p);
                placed.Add((map, map.transform.localPosition.z, map.chunkDepth, map.chunkTransitionDepth));
            };
            Seconds(15f);
            Assert.True(placed.Count >= 6);
            for (int i = 1; i < placed.Count; i++)
            {
                // Each chunk starts where the previous one ends plus its own transition, e.g. z 40
                // + depth 30 + transition 3 puts the next chunk at 73.
                Assert.Equal(placed[i - 1].z + placed[i - 1].depth + placed[i].transition, placed[i].z);
                Assert.InRange(placed[i].transition, 2, 4);
                // From the fifth build on, each build reuses the chunk of four builds earlier,
                // e.g. i = 6 gives index 2 and i = 9 gives 5. For i below 4 the index is i itself,
                // so those compare trivially.
                Assert.Same(placed[Math.Max(i - 4, i % 4)].map, placed[i].map);
            }
            // Each chunk starts at row 1 once the player has crossed its transition.
            int handovers = Enumerable.Range(1, rows.Count - 1).Count(i => rows[i] < rows[i - 1]);
            // Each drop in the recorded rows is a handover, and there must be at least the number
            // of builds minus two.
            Assert.True(handovers >= placed.Count - 2);
            Assert.All(Enumerable.Range(1, rows.Count - 1).Where(i => rows[i] < rows[i - 1]), i => Assert.Equal(1, rows[i]));
            // Travelled is how far the level has moved back. A chunk whose end lies more than 30
            // units behind that, in its local z, must have been emptied of children.
            float travelled = -LevelMover.Instance.transform.position.z;
            foreach (ChunkMap map in ChunkMaps)
            {
                Assert.True(map.transform.localPosition.z + map.chunkDepth > travelled - 30 || map.transform.childCount == 0);
            }
            // Every transition either holds no children or sits in front of world z -60.
            Assert.All(EngineHost.Find("Transitions").transform.Cast<Transform>(), t => Assert.True(t.childCount == 0 || t.position.z > -60));
        }
    }
}
