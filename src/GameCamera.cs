/*
 * Eases the camera toward a followed target in LateUpdate and rebuilds a fixed orthographic
 * projection in Update. A shake coroutine multiplies an offset and a roll into that projection.
 * Because the shake changes only the projection, the transform keeps following undisturbed.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour
{

    public static Camera main;
    public Transform follow;
    public float speed = 2.0f;
    public Material scrollMaterial;



    private Vector3 shakeOffset = Vector3.zero;
    private Quaternion shakeRot = Quaternion.identity;

    private void Update()
    {

        if (main != null)
        {
            // The view is 4 units wide and 8 tall whatever the screen aspect. main is first set in
            // LateUpdate, so the first Update finds it null.
            main.projectionMatrix = Matrix4x4.Ortho(-2, 2, -4.0f, 4.0f, main.nearClipPlane, main.farClipPlane);
            main.projectionMatrix *= Matrix4x4.TRS(shakeOffset, shakeRot, Vector3.one);
        }

    }

    private void LateUpdate()
    {
        main = GetComponent<Camera>();
        // Each frame the camera closes a deltaTime * speed share of the gap, with x pulled toward
        // 0. With speed 2 at 30 fps that share is a fifteenth.
        Vector3 posDifference = new Vector3(0, follow.position.y, -10) - transform.position;
        posDifference *= Time.deltaTime * speed;
        transform.Translate(posDifference);
    }

    public void Shake(float duration, float magnitude)
    {
       StartCoroutine(_shake(duration, magnitude));
    }

    private System.Collections.IEnumerator _shake(float duration, float magnitude)
    {

        float t = 0;
        while(t < duration)
        {
            // The offset traces a circle of radius magnitude, and the roll swings by up to
            // magnitude degrees. Overlapping shakes write the same fields, and the first to finish
            // resets both.
            shakeRot = Quaternion.AngleAxis(Mathf.Sin(t * 100) * magnitude, Vector3.forward);
            shakeOffset = new Vector3(Mathf.Sin(t * 100) * magnitude, Mathf.Cos(t * 100) * magnitude);

            t += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        shakeRot = Quaternion.identity;
        shakeOffset = Vector3.zero;
    }
}
