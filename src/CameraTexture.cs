/*
 * Renders a camera into a RenderTexture shown by this object's RawImage, and turns clicks on that
 * image into 2D physics hits in the camera's world. Start caches the RawImage and RectTransform,
 * then builds a texture matching the rect's size. On pointer down, the click is mapped to 0..1
 * viewport coordinates of the image, cast through the camera, and any collider on layerMask at the
 * ray origin gets a "_OnMouseDown" message.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(RawImage))]
public class CameraTexture : MonoBehaviour {

    [SerializeField]
    Camera camera;
    [SerializeField]
    RenderTexture texture;
    [SerializeField]
    RenderTextureFormat rtFormat;
    public LayerMask layerMask;

    RawImage image;
    Vector2 oldScreenSize;

    RectTransform rect;

    // Use this for initialization
    void Start () {
        image = GetComponent<RawImage>();
        rect = GetComponent<RectTransform>();
        ResizeScreen();
    }

    void ResizeScreen() {
        // The size is truncated to whole pixels, with no depth buffer. The camera and the RawImage
        // share this one texture, so the image shows what the camera draws.
        texture = new RenderTexture((int)rect.rect.width, (int)rect.rect.height, 0, rtFormat);
        camera.targetTexture = texture;
        image.texture = texture;
    }

    // Update is called once per frame
    void Update () {
       
    }

    /// <summary>
    /// The local point is measured from the rect's pivot. Adding size times pivot moves the origin
    /// to the bottom-left corner, and dividing by size gives viewport units. Example: width 200,
    /// height 100, pivot (0.5, 0.5), local (-50, 25) becomes (50, 75), then (0.25, 0.75).
    /// </summary>
    Vector3 ScaledLocalViewPoint(PointerEventData p) {
        Vector2 pos = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, p.position, p.pressEventCamera, out pos);
        pos += Vector2.Scale(new Vector2(rect.rect.width, rect.rect.height), rect.pivot);

        return new Vector3(pos.x / rect.rect.width, pos.y / rect.rect.height, 0);
    }

    public void OnPointerDown(BaseEventData e) {
        // This cast throws unless the event is a pointer event.
        PointerEventData p = (PointerEventData)e;
        Vector3 viewport = ScaledLocalViewPoint(p);

        Ray ray = camera.ViewportPointToRay(viewport);
        // A tiny circle at the ray origin picks whichever collider lies under the clicked point in
        // the 2D world.
        Collider2D hit = Physics2D.OverlapCircle(ray.origin, 0.01f, layerMask);
        if(hit != null) {
            Debug.Log(hit.name);
            // The message reaches the hit object and its parents, and nothing fails if none of
            // them handles it.
            hit.gameObject.SendMessageUpwards("_OnMouseDown", SendMessageOptions.DontRequireReceiver);
        }
        Debug.DrawRay(ray.origin, ray.direction * 10);
    }
}
