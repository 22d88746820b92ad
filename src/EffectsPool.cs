/*
 * Keeps a static registry of effect pools by poolName, filled in OnEnable and cleared in
 * OnDisable; other code reaches a pool through Get. Each spawn method takes an instance of
 * effectPrefab from ObjectPooler, parented under this pool. The instance goes back through
 * Enqueue, either on a timer here or when Effect.DestroySelf sends "Enqueue" up to this parent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EffectsPool : MonoBehaviour
{


    public string poolName;
    static Dictionary<string, EffectsPool> pools = new Dictionary<string, EffectsPool>();

    public GameObject effectPrefab;

    public int maxEffects = 20;
    Queue<GameObject> objectPool = new Queue<GameObject>();

    public static EffectsPool Get(string name)
    {
        // The dictionary indexer throws KeyNotFoundException when no enabled pool uses that name.
        return pools[name];
    }

    public void OnEnable()
    {
        Debug.Log("Initializing EffectPool: " + name);
        // Registered by poolName while enabled.
        pools[poolName] = this;
        if (_TestFire)
        {
            StartCoroutine(testFire(0.1f));
        }
    }

    private void OnDisable()
    {
        pools.Remove(poolName);
    }

    public bool _TestFire;


    public Effect ShowEffectAt(string animPath, Vector3 position, int index = 0)
    {
        var go = Dequeue();
        go.transform.position = position;
        var effect = go.GetComponent<Effect>();
        effect.PlayAnimation(animPath, index);
        return effect;
    }

    public GameObject TemporaryEffect(Vector3 position, float lifetime)
    {
        var go = Dequeue();
        go.transform.position = position;
        StartCoroutine(expire(lifetime, go));
        return go;
    }

    public Effect FireEffect(Vector3 position, Vector3 velocity)
    {
        var go = Dequeue();
        go.transform.position = position;
        var effect = go.GetComponent<Effect>();
        effect.ProjectileForce(velocity);
        // Fired effects are recycled after 3 seconds unless a collision ends them first.
        effect.SetLifetime(3);
        return effect;
    }

    


    public void Enqueue(GameObject go)
    {
        ObjectPooler.DespawnObject(go);
    }

    public GameObject Dequeue()
    {

        return (GameObject)ObjectPooler.SpawnObject(effectPrefab, Vector3.zero, Quaternion.identity, transform);
    }



    IEnumerator testFire(float delay)
    {
        while(true)
        {
            GameObject go = Dequeue();
            StartCoroutine(expire(2, go));
            yield return new WaitForSeconds(delay);
        }
    }

    IEnumerator expire(float delay, GameObject go)
    {

        yield return new WaitForSeconds(delay);
        Enqueue(go);
    }
}
