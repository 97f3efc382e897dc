/*
 * Hands out pooled objects made from its prefab templates, one pool per template. A template is
 * found by the exact PoolableObject type asked for (so a RoadTurn request never gets a
 * FullTurnRoad) and, when a key is given, by the template's name. A deactivated object is reused;
 * otherwise the pool grows by a copy of the template made under this transform, which is also
 * where Deactivate returns objects. What is handed out is already activated.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GarnoNo
{
    public class ObjectPooler : MonoSingleton<ObjectPooler>
    {
        [SerializeField] private List<PoolableObject> pooledObjectTemplates = new List<PoolableObject>();

        private readonly Dictionary<PoolableObject, List<PoolableObject>> pools = new Dictionary<PoolableObject, List<PoolableObject>>();

        public T GetPooledObject<T>(string key = "") where T : PoolableObject
        {
            PoolableObject template = pooledObjectTemplates.Find(t =>
                t.GetType() == typeof(T) && (string.IsNullOrEmpty(key) || t.name == key));
            if (template == null)
            {
                Debug.LogError("ObjectPooler has no template for " + typeof(T).Name + " " + key);
                return null;
            }

            if (!pools.TryGetValue(template, out List<PoolableObject> pool))
            {
                pool = new List<PoolableObject>();
                pools.Add(template, pool);
            }

            // Objects destroyed with a scene parent drop out of the pool.
            pool.RemoveAll(obj => obj == null);

            PoolableObject pooled = pool.Find(obj => !obj.gameObject.activeSelf);
            if (pooled == null)
            {
                pooled = Instantiate(template, transform);
                pool.Add(pooled);
            }

            pooled.Key = key;
            pooled.Activate();
            return (T)pooled;
        }

        /// <summary>
        /// Calls every pooled object back: destroyed ones leave their pools and, when deactivate is
        /// true, the ones still handed out are deactivated and return under the pooler.
        /// </summary>
        public static void CallAllPooledObjects(bool deactivate)
        {
            if (Instance == null)
            {
                return;
            }

            foreach (List<PoolableObject> pool in new List<List<PoolableObject>>(Instance.pools.Values))
            {
                pool.RemoveAll(obj => obj == null);
                if (!deactivate)
                {
                    continue;
                }

                // A copy, since deactivation callbacks may take new objects from the pools.
                foreach (PoolableObject obj in pool.ToArray())
                {
                    if (obj.gameObject.activeSelf)
                    {
                        obj.Deactivate();
                    }
                }
            }
        }
    }
}
