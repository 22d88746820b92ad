/*
 * Represents a spawnable platform prop. GetPrefab returns a random entry from props, or the prop
 * itself when that array is empty or null. ActiveProps counts the enabled instances.
 */
using UnityEngine;

public class PlatformProp : MonoBehaviour
{
    public bool attachToPlatform = false;
    public bool isObstacle = false;

    public PlatformProp[] props;   //Used when small props share similar functions 

    public static int ActiveProps = 0;

    public PlatformProp()
    {
        
    }

    public PlatformProp GetPrefab()
    {
        if(props != null && props.Length > 0)
        {
            return props[Random.Range(0, props.Length)];
        }

        return this;

    }

    private void OnEnable()
    {
        ActiveProps++;
    }

    private void OnDisable()
    {
        ActiveProps--;
    }
}
