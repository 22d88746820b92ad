/*
 * Generates the descending stage. Each frame it steps the left and right spawners down by
 * verticalGap until they are below the camera, spawning a recycled platform pair for each row. The
 * row counter picks the current biome, which sets the horizontal offset shared by both platforms
 * and the gap center.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

public class StageSpawner : MonoBehaviour {


    public Transform leftSpawner;
    public Transform rightSpawner;
    public PlatformGen platformPrefab;
    public int maxPlatforms = 10;


    static Dictionary<int, BiomeData> _biomes = new Dictionary<int, BiomeData>();


    [RuntimeInitializeOnLoadMethod]
    public static void LoadBiomes()
    {
        var biomes = AssetBundleManager.LoadAll<BiomeData>("biomes");
        foreach (var b in biomes)
        {
            if (b.enabled == false) continue;
            // Disabled biomes are skipped, and when two biomes share a start elevation, the first
            // one loaded wins.
            if (_biomes.ContainsKey(b.startElevation)) continue;
            b.UpdateProbabilityGraph();
            _biomes.Add(b.startElevation, b);
        }
    }

    BiomeData _currentBiome;

    /// <summary>
    /// Sticky lookup: with biomes at 0 and 20, elevations 1 to 19 keep returning the biome at 0.
    /// Before any match, it returns null.
    /// </summary>
    private BiomeData GetBiome(int elevation)
    {
        if (_biomes.ContainsKey(elevation))
        {
            _currentBiome = _biomes[elevation];
        }
        return _currentBiome;
    }

    int elevation;

    Queue<PlatformGen> leftPlatforms = new Queue<PlatformGen>();
    Queue<PlatformGen> rightPlatforms = new Queue<PlatformGen>();

    [Range(0, 3)]
    public float gapSize = 1;
    public float verticalGap = 2;
    public float noiseMag = 1;

    float offset;

    void Start()
    {
        CustomEvent.AddListener("OnFloorDescent", OnPlayerDescent );
    }

    void OnPlayerDescent()
    {
        if (_biomes.ContainsKey(GameManager.Score))
        {
            AbilityManager.inst.ShowToast(_biomes[GameManager.Score].Message, 4);
        }
    }

    void Update()
    {
        if(GameCamera.main == null)
        {
            return;
        }
        var camBottom = GameCamera.main.ViewportToWorldPoint(new Vector3(0, 0, 0));
        var camTop = GameCamera.main.ViewportToWorldPoint(new Vector3(0, 1, 0));

        // Example: with verticalGap 2, the spawner at y 0 and the camera bottom at -5, the rows at
        // 0, -2, -4 and -6 are handled, and the loop stops with the spawner at -8.
        while (camBottom.y - verticalGap < leftSpawner.position.y)
        {
            var biome = GetBiome(elevation);
            if (biome != null)
            {
                offset = biome.GetNextOffset(elevation) * noiseMag;
            }
            elevation++;

            // Rows above the camera still advance the elevation and offset but spawn nothing.
            if (camTop.y > leftSpawner.position.y)
            {
                SpawnPlatform(leftSpawner, leftPlatforms, biome);
                SpawnPlatform(rightSpawner, rightPlatforms, biome);
            }
            
            leftSpawner.Translate(0, -verticalGap, 0);
            rightSpawner.Translate(0, -verticalGap, 0);
        }
    }

    void SpawnPlatform(Transform spawner, Queue<PlatformGen> queue, BiomeData biome)
    {
        PlatformGen p = null;
        // New instances are created until a side's queue holds maxPlatforms + 1 platforms; after
        // that, the oldest one is reused.
        if (queue.Count > maxPlatforms)
        {
            p = queue.Dequeue();
        }
        else
        {
            p = Instantiate(platformPrefab.gameObject).GetComponent<PlatformGen>();
            p.gameObject.SetActive(true);
        }
        p.transform.SetParent(spawner.parent);
        p.transform.position = spawner.position + Vector3.right * offset;
		if (biome != null)
        {
            p.SetBiome(biome);
        }

        p.RandomizePlatform(0);
        queue.Enqueue(p);
    }

    public Vector2 GetGapCenter()
    {
        // The spawners have already stepped down, so adding verticalGap points back at the last
        // spawned row.
        return (Vector2)(leftSpawner.position + rightSpawner.position) / 2 + Vector2.right * offset + Vector2.up * verticalGap ;
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireCube(GetGapCenter(), new Vector3(4, 0.25f));
        Gizmos.DrawWireCube(GetGapCenter(), Vector3.one * 0.5f);
    }
}
