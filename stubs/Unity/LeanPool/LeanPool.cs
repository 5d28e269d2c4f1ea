// Stand-in for Lean.Pool (Lean Pool): reuses despawned clones of a prefab instead of making new ones.
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Pool
{
    public static class LeanPool
    {
        private static readonly Dictionary<GameObject, Stack<GameObject>> Despawned = new();
        private static readonly Dictionary<GameObject, GameObject> PrefabOf = new();

        public static T Spawn<T>(T prefab, Transform parent = null) where T : Component =>
            Spawn(prefab, null, parent);

        public static T Spawn<T>(T prefab, Vector3 position, Quaternion rotation, Transform parent = null) where T : Component =>
            Spawn(prefab, (position, rotation), parent);

        public static void Despawn(Component clone)
        {
            if (clone != null)
            {
                Despawn(clone.gameObject);
            }
        }

        public static void Despawn(GameObject clone)
        {
            if (clone == null)
            {
                return;
            }
            if (!PrefabOf.TryGetValue(clone, out var prefab))
            {
                Debug.LogWarning($"{clone.name} was not spawned from a pool, so it is destroyed.");
                Object.Destroy(clone);
                return;
            }
            var pool = Despawned[prefab];
            if (!pool.Contains(clone))
            {
                clone.SetActive(false);
                pool.Push(clone);
            }
        }

        private static T Spawn<T>(T prefab, (Vector3 position, Quaternion rotation)? placement, Transform parent) where T : Component
        {
            var prefabObject = prefab.gameObject;
            if (!Despawned.TryGetValue(prefabObject, out var pool))
            {
                Despawned[prefabObject] = pool = new Stack<GameObject>();
            }
            while (pool.Count > 0)
            {
                var clone = pool.Pop();
                if (clone == null)
                {
                    PrefabOf.Remove(clone);
                    continue;
                }
                clone.transform.SetParent(parent, false);
                if (placement.HasValue)
                {
                    clone.transform.position = placement.Value.position;
                    clone.transform.rotation = placement.Value.rotation;
                }
                clone.SetActive(true);
                return (T)clone.GetComponent(prefab.GetType());
            }
            var copy = placement.HasValue
                ? Object.Instantiate(prefab, placement.Value.position, placement.Value.rotation, parent)
                : Object.Instantiate(prefab, parent);
            PrefabOf[copy.gameObject] = prefabObject;
            copy.gameObject.SetActive(true);
            return copy;
        }
    }
}
