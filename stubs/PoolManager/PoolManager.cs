// Stand-in for PoolManager (PathologicalGames): not the plug-in's code; pools that really reuse their instances, only the members the game calls.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict
    {
        private readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

        public SpawnPool Create(string poolName)
        {
            var go = new GameObject(poolName + "Pool");
            var pool = go.AddComponent<SpawnPool>();
            pool.poolName = poolName;
            Add(pool);
            return pool;
        }

        public bool Destroy(string poolName)
        {
            if (!pools.TryGetValue(poolName, out var pool))
            {
                Debug.LogError("PoolManager: no pool named " + poolName);
                return false;
            }
            pools.Remove(poolName);
            if (pool != null)
                Object.Destroy(pool.gameObject);
            return true;
        }

        /// <summary>
        /// A second pool under a name already held replaces the first here, with no message;
        /// PoolManager logs an error and keeps the first pool.
        /// </summary>
        internal void Add(SpawnPool pool) => pools[pool.poolName] = pool;

        internal void Remove(SpawnPool pool)
        {
            if (pools.TryGetValue(pool.poolName, out var p) && ReferenceEquals(p, pool))
                pools.Remove(pool.poolName);
        }
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        public bool dontReparent;

        private readonly List<Transform> spawned = new List<Transform>();
        private readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
        private readonly Dictionary<Transform, Stack<Transform>> despawned = new Dictionary<Transform, Stack<Transform>>();
        private readonly Dictionary<Transform, int> madeCount = new Dictionary<Transform, int>();

        private void Awake()
        {
            if (string.IsNullOrEmpty(poolName))
                poolName = name.EndsWith("Pool") ? name.Substring(0, name.Length - 4) : name;
            PoolManager.Pools.Add(this);
        }

        private void OnDestroy() => PoolManager.Pools.Remove(this);

        public Transform Spawn(GameObject prefab) => Spawn(prefab.transform, null);

        public Transform Spawn(GameObject prefab, Transform parent) => Spawn(prefab.transform, parent);

        public Transform Spawn(Transform prefab) => Spawn(prefab, null);

        public Transform Spawn(Transform prefab, Transform parent)
        {
            Transform inst = null;
            if (despawned.TryGetValue(prefab, out var free))
            {
                while (free.Count > 0 && inst == null)
                    inst = free.Pop();
            }
            if (inst == null)
            {
                inst = Instantiate(prefab.gameObject).transform;
                madeCount.TryGetValue(prefab, out int n);
                madeCount[prefab] = ++n;
                inst.name = prefab.name + n.ToString("000");
                prefabOf[inst] = prefab;
            }
            inst.position = Vector3.zero;
            inst.rotation = Quaternion.identity;
            if (parent != null)
                inst.SetParent(parent, true);
            else if (!dontReparent && inst.parent != transform)
                inst.SetParent(transform, true);
            spawned.Add(inst);
            inst.gameObject.SetActive(true);
            Broadcast(inst, "OnSpawned", this);
            return inst;
        }

        public void Despawn(Transform instance)
        {
            if (instance == null || !spawned.Remove(instance))
            {
                Debug.LogError("SpawnPool " + poolName + ": " + (instance == null ? "null" : instance.name) + " was not spawned by this pool");
                return;
            }
            Broadcast(instance, "OnDespawned", null);
            if (instance == null)
                return;
            if (!dontReparent)
                instance.SetParent(transform, true);
            instance.gameObject.SetActive(false);
            var prefab = prefabOf[instance];
            if (!despawned.TryGetValue(prefab, out var free))
                despawned[prefab] = free = new Stack<Transform>();
            free.Push(instance);
        }

        public void DespawnAll()
        {
            foreach (var inst in spawned.ToArray())
            {
                if (inst != null)
                    Despawn(inst);
                else
                    spawned.Remove(inst);
            }
        }

        public bool IsSpawned(Transform instance) => instance != null && spawned.Contains(instance);

        private static void Broadcast(Transform inst, string message, object arg)
        {
            foreach (var child in inst.GetComponentsInChildren<Transform>(true))
                EngineLoop.SendMessage(child.gameObject, message, arg);
        }
    }
}
