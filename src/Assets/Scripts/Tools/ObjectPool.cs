using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Tools
{
    /// <summary>
    /// Keeps inactive copies of prefabs under one scene object, "ObjectPool", and hands them out
    /// again, so chunks reuse their ground, items and transitions instead of instantiating them.
    /// </summary>
    public static class ObjectPool
    {
        private static readonly Dictionary<GameObject, List<GameObject>> pooledObjects = new Dictionary<GameObject, List<GameObject>>();
        private static readonly Dictionary<GameObject, GameObject> spawnedObjects = new Dictionary<GameObject, GameObject>();
        private static Transform root;

        /// <summary>
        /// Fills the prefab's pool up to initialSize inactive copies.
        /// </summary>
        public static void CreatePool(GameObject prefab, int initialSize)
        {
            List<GameObject> pool = GetPool(prefab);
            while (pool.Count < initialSize)
            {
                GameObject obj = Object.Instantiate(prefab, root);
                obj.SetActive(false);
                pool.Add(obj);
            }
        }

        public static GameObject Spawn(this GameObject prefab)
        {
            return Spawn(prefab, null, Vector3.zero);
        }

        /// <summary>
        /// Takes a pooled copy, or instantiates one when the pool is empty, puts it under parent
        /// (none for null) at localPosition and activates it. A prefab with no pool gets one.
        /// </summary>
        public static GameObject Spawn(this GameObject prefab, Transform parent, Vector3 localPosition)
        {
            List<GameObject> pool = GetPool(prefab);
            GameObject obj = null;
            // Copies destroyed while pooled compare equal to null and are dropped.
            while (obj == null && pool.Count > 0)
            {
                obj = pool[pool.Count - 1];
                pool.RemoveAt(pool.Count - 1);
            }

            if (obj == null)
            {
                obj = Object.Instantiate(prefab, parent);
            }
            else
            {
                obj.transform.SetParent(parent, false);
            }

            obj.transform.localPosition = localPosition;
            obj.transform.localRotation = prefab.transform.localRotation;
            obj.SetActive(true);
            spawnedObjects[obj] = prefab;
            return obj;
        }

        /// <summary>
        /// Deactivates a spawned object and returns it to its pool. An object that did not come from
        /// a pool is destroyed; one that is already pooled is left as it is.
        /// </summary>
        public static void Recycle(this GameObject obj)
        {
            if (obj == null)
            {
                return;
            }

            GameObject prefab;
            if (spawnedObjects.TryGetValue(obj, out prefab))
            {
                spawnedObjects.Remove(obj);
                obj.SetActive(false);
                List<GameObject> pool = GetPool(prefab);
                obj.transform.SetParent(root, false);
                pool.Add(obj);
            }
            else if (root == null || obj.transform.parent != root)
            {
                Object.Destroy(obj);
            }
        }

        public static void Recycle(this Component component)
        {
            if (component == null)
            {
                return;
            }

            component.gameObject.Recycle();
        }

        public static void RecycleAll()
        {
            foreach (GameObject obj in new List<GameObject>(spawnedObjects.Keys))
            {
                if (obj == null)
                {
                    spawnedObjects.Remove(obj);
                }
                else
                {
                    obj.Recycle();
                }
            }
        }

        /// <summary>
        /// Returns the prefab's pool, creating it and the pool root as needed. A scene reload
        /// destroys the root with every copy, so all pools are forgotten then.
        /// </summary>
        private static List<GameObject> GetPool(GameObject prefab)
        {
            if (root == null)
            {
                pooledObjects.Clear();
                spawnedObjects.Clear();
                root = new GameObject("ObjectPool").transform;
            }

            List<GameObject> pool;
            if (!pooledObjects.TryGetValue(prefab, out pool))
            {
                // Pools of prefabs destroyed since are dropped when a new pool is made.
                foreach (GameObject destroyed in new List<GameObject>(pooledObjects.Keys))
                {
                    if (destroyed == null)
                    {
                        pooledObjects.Remove(destroyed);
                    }
                }

                pool = new List<GameObject>();
                pooledObjects.Add(prefab, pool);
            }

            return pool;
        }
    }
}
