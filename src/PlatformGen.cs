/*
 * Drives one recyclable platform made of a row of tiles under platformContainer. Awake links each
 * tile to its neighbours and sheet. RandomizePlatform reuses the platform: it shifts the tiles,
 * resets rotation, hides tiles outside |x| < 2.3, repicks edge sprites and optionally spawns
 * props. While intact, the platform collides through its single bounds box. A platform_destroyer
 * hitting it switches to per-tile colliders so tiles can be knocked out one by one. Prop placement
 * reads BiomeData and spawns through ObjectPooler.
 */
using UnityEngine;

public class PlatformGen : MonoBehaviour {

    [Header("Generator")]
    [SerializeField] private BiomeData biome;
    [SerializeField] private PlatformSheet spriteSet;
    [SerializeField] private Transform platformContainer;
    [Header("Other")]
    [SerializeField] private float TiltForce = 4f;
    [SerializeField] private LayerMask platformMask;
    [SerializeField] private BoxCollider2D breaker;

    private BoxCollider2D bounds;
    private PlatformTile[] tiles;
    [SerializeField] private Transform tilePrefab;
    
    private System.Collections.Generic.List<PlatformTile> activeTiles = new System.Collections.Generic.List<PlatformTile>();

    private bool useTileColliders = true;

    private void Awake()
    {
        bounds = GetComponent<BoxCollider2D>();
        tiles = platformContainer.GetComponentsInChildren<PlatformTile>();
        

        for(int i = 0; i < tiles.Length; i++)
        {
            PlatformTile tile = tiles[i];
            tile.SetSheet(spriteSet);
            // The first tile has no left neighbour and the last has no right one, so FixEdges caps
            // both ends.
            tile.SetNeighbors(i == 0 ? null : tiles[i-1], i == tiles.Length - 1 ? null : tiles[i + 1]);
        }

        bounds.enabled = true;

        activeTiles.AddRange(tiles);

    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // The object named "Breaker" carries the destroyer tag but is excluded here and in
        // PlatformTile.
        if (other.CompareTag("platform_destroyer") && other.name != "Breaker")
        {
            BreakPlatform(other.transform.position);
        }
    }
    
    public void SetSheet(PlatformSheet newSheet)
    {
        // Returning on the same sheet skips reassigning every tile.
        if (newSheet == spriteSet)
            return;

        foreach (var tile in tiles)
        {
            tile.SetSheet(newSheet);
        }
        spriteSet = newSheet;
    }

    public void SetBiome(BiomeData newBiome)
    {
        if (newBiome == biome)
            return;

        this.biome = newBiome;
        // The biome's platformData becomes the tile sheet.
        SetSheet(biome.platformData);
    }

    public void ApplyTilt(Vector3 pivot, float force)
    {
        Debug.Log($"Tilt: {TiltForce * force}");
        // The sign decides which way the platform rolls: +1 when the platform lies right of the
        // pivot, and +1 also at exactly zero in Unity's Mathf.Sign. With force 1 and TiltForce 4,
        // that is a 4-degree turn about z.
        float mod = Mathf.Sign(transform.position.x - pivot.x);
        transform.Rotate(new Vector3(0, 0, mod) * force * TiltForce);
    }

    public void BreakPlatform(Vector2 pos)
    {
        // The effect x is snapped to a 0.04 grid by truncating toward zero, so 0.13 becomes 0.12
        // and -0.13 becomes -0.12. The effect sits 0.22 below the platform.
        EffectsPool.Get("Effects").ShowEffectAt("longDropBreak1", new Vector3((int)(pos.x / 0.04f) * 0.04f, transform.position.y - 0.22f), 0);
        EffectsPool.Get("Particles").TemporaryEffect(transform.position, 1);
        // Turning on the tile colliders disables bounds, so later hits land on individual tiles.
        SetTileCollidersEnabled(true);
    }

    /// <summary>
    /// Tile colliders and the bounds box are always set opposite to each other; only active tiles
    /// change.
    /// </summary>
    public void SetTileCollidersEnabled(bool enabled)
    {

        foreach (var t in activeTiles)
        {
            t.enabled = enabled;
            t.Collider.enabled = enabled;
        }

        bounds.enabled = !enabled;
            
    }
    
    public void RandomizePlatform(float offsetX)
    {
        platformContainer.localPosition = new Vector3(offsetX, 0, 0);
        transform.rotation = Quaternion.identity;

        // A recycled platform goes back to its single bounds collider.
        SetTileCollidersEnabled(false);

        // Cropping runs before edge fixing, because the end caps depend on which neighbours are
        // active.
        CropTiles();
        FixTileEdges();

        breaker.enabled = true;
        if (LORRITRO.CFG.CFG.DebugCFG.SPAWN_PROPS)
            RandomizeProps();
    }

    private void CropTiles()
    {
        activeTiles.Clear();
        foreach (var tile in tiles)
        {
            // The test uses world x, so the cut depends on where the platform and container
            // currently sit.
            if(Mathf.Abs(tile.transform.position.x) >= 2.3f)
            {
                tile.gameObject.SetActive(false);
            }
            else
            {
                tile.gameObject.SetActive(true);
                tile.Collider.enabled = false;
                activeTiles.Add(tile);
                if (useTileColliders != LORRITRODebug.DebugManager.TileColliders)
                {
                    useTileColliders = LORRITRODebug.DebugManager.TileColliders;
                    tile.Collider.enabled = LORRITRODebug.DebugManager.TileColliders;
                }


                // Props left on a reused tile are returned to the pool before new ones spawn.
                tile.CleanupProps();
            }
        }
    }

    private void FixTileEdges()
    {
        foreach (var tile in activeTiles)
        {
            tile.FixEdges();
        }
    }

    private bool CanSpawnObstacles()
    {
        // Obstacles appear only from score 25 onward.
        return GameManager.Score >= 25;
    }

    private void RandomizeProps()
    {
        if(biome == null)
        {
            Debug.LogError("Platform is missing biome definition!", this);
            return;
        }

        // maxPropsPerPlatform is the number of attempts; skipped picks and failed space checks
        // mean fewer props.
        for(int i = 0; i < biome.maxPropsPerPlatform; i++)
        {
            BiomeData.PropData propdata = biome.GetRandom();
            if (propdata == null)
                continue;

            PlatformProp prefab = propdata.prop.GetPrefab();

            if (prefab.isObstacle && !CanSpawnObstacles())
                continue;


            PlatformTile tileToSpawnOn = activeTiles[Random.Range(0, activeTiles.Count)];
            InstantiateProp(propdata, tileToSpawnOn);
        }
    }

    private void InstantiateProp(BiomeData.PropData propdata, PlatformTile tileToSpawnOn)
    {
        var prefab = propdata.prop.GetPrefab();

        // A prop that attaches is parented to its tile, so it moves with that tile and is returned
        // to the pool by the tile's CleanupProps.
        var parent = prefab.attachToPlatform ? tileToSpawnOn.transform : transform;
        Vector3 position = tileToSpawnOn.transform.position + new Vector3(0, 0.1f, 0);
        if (TestForPlatform(prefab, position))
        {
            ObjectPooler.SpawnObject(prefab.gameObject, position, Quaternion.identity, parent);
        }

    }
    //Test for enough space on top of the platform for the object to fit
    public bool TestForPlatform(PlatformProp propPrefab, Vector3 position)
    {
        var propSprite = propPrefab.GetComponentInChildren<SpriteRenderer>();
        float footDist = 0.03f;

        Debug.DrawLine(new Vector2(position.x + propSprite.bounds.extents.x, position.y),
                        new Vector2(position.x - propSprite.bounds.extents.x, position.y));

        // Probes are circles of radius 0.03 at the sprite's left and right extents. With extents.x
        // 0.1 at x 1, they test x 0.9 and 1.1. Both must touch platformMask.
        var right = Physics2D.OverlapCircle(new Vector2(position.x + propSprite.bounds.extents.x ,position.y), footDist, platformMask);
        var left = Physics2D.OverlapCircle(new Vector2(position.x - propSprite.bounds.extents.x,position.y), footDist, platformMask);

        if (right == null || left == null)
            return false;


        return true;
    }


    [ContextMenu("Clear")]
    public void Clear()
    {
        Debug.Log("Clearing Tile Container");
        tiles = platformContainer.GetComponentsInChildren<PlatformTile>();
        foreach (var tile in tiles)
            DestroyImmediate(tile.gameObject, true);
        activeTiles.Clear();
    }

    [ContextMenu("Create")]
    private void CreatePlatform()
    {
        bounds = GetComponent<BoxCollider2D>();


        Clear();

        int tileI = 0;

        // The step is tileSize pixels in world units. With tileSize 16 at 100 pixels per unit,
        // that is 0.16. A 4-wide bounds then gets about 26 tiles, centred from -2 to 2.
        float pixelSize = 1f / spriteSet.platformSprites[0].pixelsPerUnit;
        for (float x = 0; x <= bounds.size.x; x += spriteSet.tileSize * pixelSize)
        {
            var tile = Instantiate(this.tilePrefab);
            tile.SetParent(platformContainer);
            tile.localPosition = new Vector3(x - bounds.size.x / 2, 0, 0);

            tile.GetComponent<SpriteRenderer>().sprite = spriteSet.platformSprites[Random.Range(0, spriteSet.platformSprites.Length)];
            tile.gameObject.SetActive(true);
            tile.name = tilePrefab.name + "_" + tileI;

            tileI++;
        }

        platformContainer.name = string.Format("Tiles[{0}]", tileI);
        // tiles is refreshed after creation so the RandomizePlatform call below sees the new set.
        tiles = platformContainer.GetComponentsInChildren<PlatformTile>();

        RandomizePlatform(0);

        Debug.Log("Platform Created!");
    }
}
