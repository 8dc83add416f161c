// Stand-in for Five.Spawner: a scene's pools of prefab copies, registered by name.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Five
{
    public class Spawner : SceneSingleton<Spawner>
    {
        [Serializable]
        public struct Entry
        {
            public string name;
            public GameObject prefab;
        }

        public Entry[] entries;

        private readonly Dictionary<string, List<GameObject>> pools = new Dictionary<string, List<GameObject>>();
        private readonly Dictionary<GameObject, string> names = new Dictionary<GameObject, string>();

        /// <summary>An idle pooled copy of the prefab registered under name, or a new one under this transform; active.</summary>
        public GameObject Spawn(string name)
        {
            List<GameObject> pool;
            if (pools.TryGetValue(name, out pool))
            {
                while (pool.Count > 0)
                {
                    var pooled = pool[pool.Count - 1];
                    pool.RemoveAt(pool.Count - 1);
                    if (pooled == null) continue;
                    pooled.SetActive(true);
                    return pooled;
                }
            }

            var prefab = Array.Find(entries ?? new Entry[0], e => e.name == name).prefab;
            if (prefab == null)
            {
                Debug.LogError("Spawner: nothing registered as " + name);
                return null;
            }

            var obj = Instantiate(prefab, transform);
            names[obj] = name;
            obj.SetActive(true);
            return obj;
        }

        /// <summary>Deactivates obj and takes it back into its pool; an object this spawner did not make is destroyed.</summary>
        public void UnSpawn(GameObject obj)
        {
            string name;
            if (!names.TryGetValue(obj, out name))
            {
                Destroy(obj);
                return;
            }

            obj.SetActive(false);
            obj.transform.SetParent(transform);
            List<GameObject> pool;
            if (!pools.TryGetValue(name, out pool))
            {
                pool = pools[name] = new List<GameObject>();
            }

            if (!pool.Contains(obj)) pool.Add(obj);
        }
    }
}
