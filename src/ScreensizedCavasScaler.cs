/*
 * Sets the CanvasScaler's reference resolution once at start to the screen size, with the shorter
 * side as width.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasScaler))]
public class ScreensizedCavasScaler : MonoBehaviour
{
    // Use this for initialization
    private void Start()
    {
        var scaler = GetComponent<CanvasScaler>();
        // A 1920 by 1080 screen gives (1080, 1920).
        scaler.referenceResolution = new Vector2(Mathf.Min(Screen.width, Screen.height), Mathf.Max(Screen.width, Screen.height));
    }
}
