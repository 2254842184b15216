using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameKit.UnityExtensions
{
    /// <summary>
    /// Keeps instances per prefab; an instance is free again once it is inactive, and Spawn hands
    /// it out still inactive for the caller to place and activate.
    /// </summary>
    public static class ObjectPool
    {
        private static readonly Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

        public static void PreSpawn(GameObject prefab, int count)
        {
            for (var i = 0; i < count; i++)
            {
                Create(prefab);
            }
        }

        public static GameObject Spawn(GameObject prefab)
        {
            return Spawn(prefab, prefab.transform.position, prefab.transform.rotation);
        }

        public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            // Instances destroyed with their parent compare equal to null and are dropped.
            var pool = GetPool(prefab);
            pool.RemoveAll(go => go == null);
            var instance = pool.FirstOrDefault(go => !go.activeSelf) ?? Create(prefab);
            instance.transform.position = position;
            instance.transform.rotation = rotation;
            return instance;
        }

        public static void Clear()
        {
            foreach (var instance in pools.Values.SelectMany(pool => pool).Where(go => go != null))
            {
                Object.Destroy(instance);
            }

            pools.Clear();
        }

        private static GameObject Create(GameObject prefab)
        {
            var instance = Object.Instantiate(prefab);
            instance.SetActive(false);
            GetPool(prefab).Add(instance);
            return instance;
        }

        private static List<GameObject> GetPool(GameObject prefab)
        {
            if (!pools.ContainsKey(prefab))
            {
                pools[prefab] = new List<GameObject>();
            }

            return pools[prefab];
        }
    }
}
