/*
 * Keeps disabled copies of prefabs in queues keyed by name so objects are reused instead of
 * instantiated each time. Awake registers the inspector pools and splits each prop-group pool into
 * one pool per variant. SpawnObject takes an object from the pool for a key and creates a pool of
 * five on first use. DespawnObject disables an object and returns it to the pool that matches its
 * name. Idle objects sit under a per-pool container whose name shows the queue count and size.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPooler : MonoBehaviour
{
    public static ObjectPooler instance;

    public List<ObjectPool> pools;

    private List<ObjectPool> newPools = new List<ObjectPool>();
    private Dictionary<string, ObjectPool> poolKeyHash = new Dictionary<string, ObjectPool>();


    private void Awake()
    {
        instance = this;
       
        // A pool with a propGroup is not registered itself; only its per-variant pools are.
        foreach (var pool in pools)
        {
            if (pool.propGroup != null)
            {
                InitializePoolGroup(pool);
            }
            else
            {
                InitializePool(pool);
            }
        }

        // Group pools are collected in newPools and added after the loop, because changing a List
        // during foreach throws.
        pools.AddRange(newPools);
    }


    public static Object SpawnObject(string tag, Object prefab, Vector3 position, Quaternion rotation, Transform parent)
    {
        // The first spawn for an unknown key builds a pool of five under the pooler. SpawnObject
        // therefore needs the pooler's Awake to have run.
        if (!instance.poolKeyHash.ContainsKey(tag))
        {
            Debug.Log($"<color=#f0f>Creating a new pool with key: </color><color=#009>{tag}</color>", instance);
            var newPool = new ObjectPool((GameObject)prefab, 5, instance.transform);
            newPool.Initialize(instance.transform);
            instance.poolKeyHash.Add(tag, newPool);
        }

        ObjectPool pool = instance.poolKeyHash[tag];


        GameObject newObj = pool.Dequeue();

        //In case the pool was empty before
        if (newObj == null)
        {
            pool.Grow(5);
            newObj = pool.Dequeue();
        }

        newObj.transform.SetParent(parent);
        newObj.transform.SetPositionAndRotation(position, rotation);
        newObj.SetActive(true);


        return newObj;
    }

    public static Object SpawnObject(Object prefab, Vector3 position, Quaternion rotation, Transform parent = null)
    {
        return SpawnObject(prefab.name, prefab, position, rotation, parent);
    }

    public static void DespawnObject(GameObject obj)
    {
        // Instantiate appends "(Clone)", so "Rock(Clone)" maps back to the "Rock" pool. An object
        // spawned under a tag that differs from its prefab name matches no pool and is destroyed
        // instead.
        string tag = obj.name.Replace("(Clone)", string.Empty);
        if(instance.poolKeyHash.ContainsKey(tag))
        {
            obj.SetActive(false);
            instance.poolKeyHash[tag].Enqueue(obj);
        }
        else
        {
            Debug.LogWarning($"Could not find pool with name {tag} destroying object!");
            Destroy(obj);
        }
        
    }

    private void InitializePool(ObjectPool pool)
    {
        // The key is the prefab name, so two pools for prefabs with the same name cannot both be
        // registered. The second logs an error and never gets a container or objects.
        if (!poolKeyHash.ContainsKey(pool.prefab.name))
        {
            pool.Initialize(this.transform);
            poolKeyHash.Add(pool.prefab.name, pool);
        }
        else
        {
            Debug.LogError($"Pool with key: {pool.prefab.name} already exists!");
        }
    }

    private void InitializePoolGroup(ObjectPool pool)
    {
        for (int i = 0; i < pool.propGroup.props.Length; i++)
        {
            var prop = pool.propGroup.props[i];
            // Each variant's pool takes the group's size.
            var newPool = new ObjectPool(prop.gameObject, pool.size, this.transform);
            newPools.Add(newPool);
            InitializePool(newPool);
        }
    }

}


[System.Serializable]
public class ObjectPool
{
    public GameObject prefab;
    public PlatformProp propGroup;
    [SerializeField][HideInInspector]private Transform container;
    public int ActiveInstances;
    public int size = 5;

    public Queue<GameObject> queue = new Queue<GameObject>();

    public ObjectPool(GameObject prefab, int size, Transform parent)
    {
        this.prefab = prefab;
        this.size = size;
    }

    public void Initialize(Transform parent)
    {
        if(parent == null)
        {
            Debug.LogWarning("Initializing pool with null parent");
        }
        //Create a container for the pool inside of the pool container
        this.container = new GameObject(prefab.name).transform;
        this.container.SetParent(parent);
        this.container.localPosition = Vector3.zero;
        Grow(size);
    }

    public void Grow(int size)
    {
        if (prefab == null)
            return;

        for(int i = 0; i < size; i++)
        {
            // Copies are created under the container, then disabled and queued through Enqueue,
            // which keeps the size and container name current.
            var go = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity, container);
            if (go == null)
                continue;
            go.SetActive(false);
            Enqueue(go);
        }
    }

    public void Enqueue(GameObject obj)
    {
        if (obj == null || queue == null)
            return;

        queue.Enqueue(obj);
        // Enqueue reparents to the container, which detaches the object from whatever tile or
        // parent it was spawned under.
        obj.transform.SetParent(container.transform);

        // size records the largest count ever held. For example, Grow(5) on a size-5 pool leaves
        // queue 10 and size 10.
        size = Mathf.Max(queue.Count, size);
        container.name = ToString();
    }

    public GameObject Dequeue()
    {
        if(queue.Count == 0)
        {
            // An empty queue adds five more copies before taking one, so a spawn does not wait for
            // despawns.
            Grow(5);
        }
        var obj = queue.Dequeue();
        //Refactor the container name to indicate its inner values;
        container.name = ToString();

        return obj;
    }

    /// <summary>
    /// With size 5 and three objects taken, this gives "Rock [ 2 / 5 ]".
    /// </summary>
    public override string ToString()
    {
        // The container name shows the count left in the queue.
        return $"{prefab.name} [ {queue.Count} / {size} ]";
    }

}
