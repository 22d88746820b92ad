/*
 * Sprite set and tile size for building platforms; BiomeData refers to one through platformData.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PlatformData", menuName = "LorriTro/PlatformData", order = 0)]
public class PlatformSheet : ScriptableObject
{
    public Sprite[] platformSprites;
    public Sprite[] endCaps;

    public float tileSize = 4f;
}
