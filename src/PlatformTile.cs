/*
 * One tile of a platform. PlatformGen gives each tile a sheet and its left and right neighbours.
 * FixEdges picks a body sprite and overrides it with an end cap wherever a neighbour is missing or
 * inactive. Enabling or disabling a tile refreshes its active neighbours, so a knocked-out tile
 * leaves capped edges. A destroyer overlapping the tile deactivates it.
 */
using UnityEngine;

public class PlatformTile : MonoBehaviour
{

    public static int ActiveTiles = 0;

    public SpriteRenderer Sprite { get; private set; }
    public BoxCollider2D Collider { get; private set; }
    public Rigidbody2D Body { get; private set; }

    private PlatformSheet sheet;
    private PlatformTile left;
    private PlatformTile right;

    public void Awake()
    {
        Sprite = GetComponent<SpriteRenderer>();
        Collider = GetComponent<BoxCollider2D>();
        Body = GetComponent<Rigidbody2D>();

        if(Body == null)
        {
            Body = gameObject.AddComponent<Rigidbody2D>();
        }

        // A kinematic body lets the tile take part in contacts without physics moving it. The
        // collider starts off until PlatformGen enables it.
        Body.isKinematic = true;
        Collider.enabled = false;
    }

    public void CleanupProps()
    {
        // Despawning reparents each child to a pool container and shrinks childCount, so the loop
        // walks backward to keep the indices valid.
        for(int i = transform.childCount - 1; i >= 0; i--)
        {
            ObjectPooler.DespawnObject(transform.GetChild(i).gameObject);
        }
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        // The activeSelf check stops the removal and particles from repeating.
        if (gameObject.activeSelf && collision.CompareTag("platform_destroyer") && collision.name != "Breaker")
        {
            gameObject.SetActive(false);
            EffectsPool.Get("Particles").TemporaryEffect(transform.position, 1);
        }
    }

    public void SetSheet(PlatformSheet sheet)
    {
        this.sheet = sheet;
    }

    public void SetNeighbors(PlatformTile left, PlatformTile right)
    {
        this.left = left;
        this.right = right;
    }
    
    public void FixEdges()
    {
        if (sheet == null)
            return;

        // The end caps below replace this body sprite. Integer Random.Range(0, 1) returns 0, so
        // the left cap is endCaps[0] and the right is endCaps[1]. A tile missing both neighbours
        // ends up with the right cap.
        Sprite.sprite = sheet.platformSprites[Random.Range(0, sheet.platformSprites.Length)];

        if (left == null || !left.gameObject.activeSelf)
        {
            Sprite.sprite = sheet.endCaps[Random.Range(0,1) * 2];
        }
        if (right == null || !right.gameObject.activeSelf)
        {
            Sprite.sprite = sheet.endCaps[1 + Random.Range(0, 1) * 2];
        }
    }

    void OnEnable()
    {
        ActiveTiles++;
        // Neighbours are refreshed because their caps depend on whether this tile is active.
        if (left != null && left.gameObject.activeSelf)
        {
            left.FixEdges();
        }
        if (right != null && right.gameObject.activeSelf)
        {
            right.FixEdges();
        }
    }

    void OnDisable()
    {
        ActiveTiles--;
        if (left != null && left.gameObject.activeSelf)
        {
            left.FixEdges();
        }
        if (right != null && right.gameObject.activeSelf)
        {
            right.FixEdges();
        }
    }
}
