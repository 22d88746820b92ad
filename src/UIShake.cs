using UnityEngine;
using UnityEngine.Animations;

/// <summary>
/// This class will allow you to shake individual rect transforms (such as UI elements)
/// via code so they are superior to a typical procedural animation due to being able 
/// to use them on unique prefabs rather than one central one and elements do not have
/// to be animated one at a time.
/// </summary>
public class UIShake : MonoBehaviour
{
    public Transform shakeTransform;
    public Vector3 shakeMag;
    public Vector3 shakeFrequency = Vector3.one;
    public float frequency = 1.0F;
    Vector3 anchorPos;
    // Use this for initialization
    void Start()
    {
        if (shakeTransform == null)
        {
            shakeTransform = transform; //Shorthand way to set the shake transform
        }

        // The shake is built around this starting position, so moving the element elsewhere
        // afterwards gets overwritten.
        anchorPos = shakeTransform.localPosition;
    }

    void Update()
    {
        if (shakeTransform == null)
        {
            Debug.LogError("No transform given", this);
            enabled = false;
            return;
        }

        // Uses unscaled time so the shake keeps going during pause and slow motion.
        var t = Time.unscaledTime * frequency; //use scaled time if you WANT it to be affected by the game's actual Time.timeScale

        // X and Z use cosine and Y uses sine, so with equal frequencies the element traces an
        // ellipse rather than a line.
        var sinusoid = new Vector3(Mathf.Cos(t * shakeFrequency.x), Mathf.Sin(t * shakeFrequency.y), Mathf.Cos(t * shakeFrequency.z));
        shakeTransform.localPosition = anchorPos + Vector3.Scale(sinusoid, shakeMag);
    }
}
