// The gameplay part of the scene: the chunk generator on "LevelGenerator" with its cell prefabs and the transition
// pool (the chunk templates are data, src/Assets/Resources/Chunks/Templates.txt), and the player's tower under
// "Player". Scene.Build calls Build last, before any lifecycle has run; blank placeholder art throughout.
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Level;
using Assets.Scripts.Obstacles;
using Assets.Scripts.Player;
using Assets.Scripts.Tools;
using UnityEngine;

public static class GameplayScene
{
    public static void Build()
    {
        ChunkGenerator generator = EngineHost.Find("LevelGenerator").AddComponent<ChunkGenerator>();
        Scene.Set(generator, "chunkMaps", Enumerable.Range(0, 4).Select(i => EngineHost.Find("Chunk" + i).GetComponent<ChunkMap>()).ToArray());
        Scene.Set(generator, "transitionsRoot", EngineHost.Find("Transitions").transform);
        Scene.Set(generator, "transitionChunkPool", TransitionPool());
        Scene.Set(generator, "cellPrefabs", CellPrefabs());

        BuildTower(EngineHost.Find("Player"));
    }

    /// <summary>Cell prefabs indexed by CellType; Empty and TopStuff come from the themes.</summary>
    private static GameObject[] CellPrefabs()
    {
        var prefabs = new GameObject[System.Enum.GetValues(typeof(CellType)).Length];
        prefabs[(int)CellType.Clear] = PickupPrefab("Clear", CellType.Clear, false);
        prefabs[(int)CellType.Cube] = PickupPrefab("Cube", CellType.Cube, true);
        prefabs[(int)CellType.Coin] = PickupPrefab("Coin", CellType.Coin, false);
        prefabs[(int)CellType.Chest] = PickupPrefab("Chest", CellType.Chest, false);
        prefabs[(int)CellType.ShovelBonus] = PickupPrefab("Shovel", CellType.ShovelBonus, false);
        prefabs[(int)CellType.SlowMotionBonus] = PickupPrefab("SlowMotion", CellType.SlowMotionBonus, false);
        prefabs[(int)CellType.GhostBonus] = PickupPrefab("GhostBubble", CellType.GhostBonus, true);
        prefabs[(int)CellType.RollingObstacle] = ObstaclePrefab("RollingObstacle", CellType.RollingObstacle, 1, 4f);
        prefabs[(int)CellType.TrapObstacle] = ObstaclePrefab("TrapObstacle", CellType.TrapObstacle, 2, 0f);

        GameObject pit = Mesh(EngineHost.CreatePrefab("Pit"), null);
        GameObject fillingCube = Mesh(Child(pit, "FillingCube"), "TowerCube");
        fillingCube.SetActive(false);
        Scene.Set(pit.AddComponent<PitObstacleController>(), "fillingCube", fillingCube);
        prefabs[(int)CellType.Pit] = pit;

        GameObject wall = Mesh(EngineHost.CreatePrefab("Wall"), "Wall");
        wall.AddComponent<PlayerTrigger>();
        prefabs[(int)CellType.Wall] = wall;
        return prefabs;
    }

    /// <summary>A pickup with its model; cubes and ghost bubbles carry the trigger on a child.</summary>
    private static GameObject PickupPrefab(string name, CellType cellType, bool triggerOnChild)
    {
        GameObject prefab = EngineHost.CreatePrefab(name);
        GameObject holder = triggerOnChild ? Child(prefab, name + "Trigger") : prefab;
        Pickup pickup = holder.AddComponent<Pickup>();
        Scene.Set(pickup, "cellType", cellType);
        Scene.Set(pickup, "model", Mesh(Child(holder, "Model"), cellType == CellType.Clear ? null : name));
        return prefab;
    }

    private static GameObject ObstaclePrefab(string name, CellType cellType, int cost, float rollSpeed)
    {
        GameObject prefab = Mesh(EngineHost.CreatePrefab(name), name);
        Obstacle obstacle = prefab.AddComponent<Obstacle>();
        Scene.Set(obstacle, "cellType", cellType);
        Scene.Set(obstacle, "cost", cost);
        Scene.Set(obstacle, "rollSpeed", rollSpeed);
        return prefab;
    }

    /// <summary>Three transitions between chunks, 2 to 4 rows deep (RecalcEndPoints measures them).</summary>
    private static TransitionChunkPool TransitionPool()
    {
        var pool = ScriptableObject.CreateInstance<TransitionChunkPool>();
        pool.name = "TransitionChunkPool";
        var transitions = new List<TransitionChunkData>();
        foreach ((string name, int depth) in new[] { ("Steps", 2), ("Bridge", 3), ("Planks", 4) })
        {
            GameObject prefab = EngineHost.CreatePrefab(name);
            for (int z = 0; z < depth; z++)
            {
                Mesh(Child(prefab, name + z), name).transform.localPosition = new Vector3(4f, 0f, z);
            }
            transitions.Add(new TransitionChunkData { transitionChunkPrefab = prefab });
        }
        Scene.Set(pool, "transitionChunks", transitions);
        return pool;
    }

    /// <summary>
    /// The tower under "Player" (standing in the middle lane): its base body, the model with the figure and the cubes
    /// under its feet, and the ghost bubble's particles.
    /// </summary>
    private static void BuildTower(GameObject player)
    {
        player.transform.position = new Vector3(4f, 0f, 0f);
        GameObject towerObject = Child(player, "Tower");
        Rigidbody body = towerObject.AddComponent<Rigidbody>();
        body.isKinematic = true;
        GameObject model = Child(towerObject, "TowerModel");
        Mesh(Child(model, "Figure"), "Figure");
        GameObject cubes = Child(model, "TowerCubes");

        GhostParticlesEffect ghostEffect = towerObject.AddComponent<GhostParticlesEffect>();
        Scene.Set(ghostEffect, "onPickUp", new[] { Child(towerObject, "GhostPickUpParticles").AddComponent<ParticleSystem>() });
        Scene.Set(ghostEffect, "onLost", new[] { Child(towerObject, "GhostLostParticles").AddComponent<ParticleSystem>() });

        PlayerTowerController tower = towerObject.AddComponent<PlayerTowerController>();
        Scene.Set(tower, "baseBody", body);
        Scene.Set(tower, "model", model.transform);
        Scene.Set(tower, "cubesRoot", cubes.transform);
        Scene.Set(tower, "cubePrefab", Mesh(EngineHost.CreatePrefab("TowerCube"), "TowerCube"));
        Scene.Set(tower, "ghostEffect", ghostEffect);
        Scene.Set(player.GetComponent<PlayerController>(), "playerMeshController", tower);
    }

    private static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    /// <summary>Adds a blank mesh (none for null) and a renderer.</summary>
    private static GameObject Mesh(GameObject go, string mesh)
    {
        go.AddComponent<MeshFilter>().mesh = mesh == null ? null : new Mesh { name = mesh };
        go.AddComponent<MeshRenderer>();
        return go;
    }
}
