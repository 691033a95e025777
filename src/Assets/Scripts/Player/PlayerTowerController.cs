using System.Collections.Generic;
using Assets.Scripts.Core;
using Assets.Scripts.Level;
using Assets.Scripts.Obstacles;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Player
{
    /// <summary>
    /// The tower of cubes the player stands on. Pickups add cubes at the bottom while the world
    /// steps down one unit per cube; walls, pits and obstacles take cubes away, and the run ends
    /// with the last one. A ghost bubble makes the tower invincible for a while.
    /// </summary>
    public class PlayerTowerController : Singleton<PlayerTowerController>
    {
        /// <summary>
        /// Static so LevelGenerator and PlayerMapLinker can read it without the instance.
        /// </summary>
        private static int cubesCount;
        public static bool invincible;
        /// <summary>
        /// What took the last cube; GameController logs it as the fail reason.
        /// </summary>
        public static CellType lastObstacle;

        [SerializeField] private int startCubesCount = 5;
        [SerializeField] private float ghostDuration = 3f;
        /// <summary>
        /// How far the ghost bubble lifts the tower's model.
        /// </summary>
        [SerializeField] private float ghostLift = 1f;
        /// <summary>
        /// Kept in a field rather than looked up, because PlayerController.Awake asks for it before
        /// this component's Awake runs.
        /// </summary>
        [SerializeField] private Rigidbody baseBody;
        [SerializeField] private Transform model;
        [SerializeField] private Transform cubesRoot;
        [SerializeField] private GameObject cubePrefab;
        [SerializeField] private GhostParticlesEffect ghostEffect;

        private readonly List<GameObject> cubes = new List<GameObject>();
        private float ghostTimeLeft;
        /// <summary>
        /// Level z of the last wall paid for: the player between two lanes meets two blocks of the
        /// same wall, and a wall is paid once.
        /// </summary>
        private float lastWallZ;

        public static int GetCubesCount()
        {
            return cubesCount;
        }

        public Rigidbody GetBaseBody()
        {
            return baseBody;
        }

        private void Awake()
        {
            EventsManager.OnRestart += OnRestart;
            EventsManager.OnGhostCollected += OnGhostCollected;
            OnRestart();
        }

        private void OnDestroy()
        {
            EventsManager.OnRestart -= OnRestart;
            EventsManager.OnGhostCollected -= OnGhostCollected;
        }

        private void OnRestart()
        {
            lastObstacle = CellType.Empty;
            lastWallZ = float.MinValue;
            EndGhost(false);
            SetCubes(startCubesCount);
        }

        private void Update()
        {
            if (ghostTimeLeft <= 0)
                return;

            ghostTimeLeft -= Time.deltaTime;
            if (ghostTimeLeft <= 0)
                EndGhost(true);
        }

        public void AddCube()
        {
            if (!GameController.move)
                return;

            SetCubes(cubesCount + 1);
            EventsManager.CollectedCubesAmountChanged(cubesCount);
            LevelMover.Instance.LowerLevelHeight();
        }

        /// <summary>
        /// A wall costs as many cubes as it is high.
        /// </summary>
        public void OnWallHit(PlayerTrigger wall)
        {
            float wallZ = wall.transform.position.z - LevelMover.Instance.transform.position.z;
            if (Mathf.Abs(wallZ - lastWallZ) < 0.5f)
                return;

            lastWallZ = wallZ;
            LoseCubes(wall.height, CellType.Wall);
        }

        /// <summary>
        /// The bottom cube drops into the pit and fills it.
        /// </summary>
        public void OnPitFall(Vector3 pitPosition)
        {
            LoseCubes(1, CellType.Pit);
        }

        public void OnObstacleHit(CellType obstacle, int cost)
        {
            LoseCubes(cost, obstacle);
        }

        /// <summary>
        /// The revive paid for on the game-over screen: the tower gets its start cubes back and the
        /// run goes on.
        /// </summary>
        public void Revive()
        {
            lastObstacle = CellType.Empty;
            SetCubes(startCubesCount);
            GameController.move = true;
        }

        private void LoseCubes(int amount, CellType obstacle)
        {
            if (invincible || !GameController.move)
                return;

            for (int i = 0; i < amount && cubesCount > 0; i++)
            {
                SetCubes(cubesCount - 1);
                EventsManager.CubeLost();

                if (cubesCount == 0)
                {
                    lastObstacle = obstacle;
                    EventsManager.AllCubesLost();
                }
            }
        }

        private void OnGhostCollected(Transform bubble)
        {
            Debug.Log("Player Tower::Ghost bubble: invincible");
            invincible = true;
            ghostTimeLeft = ghostDuration;
            model.localPosition = new Vector3(0, ghostLift, 0);
            ghostEffect.PlayPickUpEffect();
        }

        private void EndGhost(bool playEffect)
        {
            if (playEffect)
            {
                Debug.Log("Player Tower::Ghost bubble gone");
                ghostEffect.PlayLostEffect();
            }

            invincible = false;
            ghostTimeLeft = 0;
            model.localPosition = Vector3.zero;
        }

        /// <summary>
        /// Cubes hang one unit apart under the player's feet; the last in the list is the bottom
        /// one.
        /// </summary>
        private void SetCubes(int count)
        {
            cubesCount = count;

            while (cubes.Count > count)
            {
                Destroy(cubes[cubes.Count - 1]);
                cubes.RemoveAt(cubes.Count - 1);
            }

            while (cubes.Count < count)
            {
                GameObject cube = Instantiate(cubePrefab, cubesRoot);
                cube.transform.localPosition = new Vector3(0, -cubes.Count - 1, 0);
                cubes.Add(cube);
            }
        }
    }
}
