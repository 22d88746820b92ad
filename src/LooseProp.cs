/*
 * When another collider enters, the prop is nudged horizontally away from it by a random distance
 * between minDist and maxDist. A short downward ray from just above the prop then looks for floor
 * within 0.2 units, and the prop is destroyed if none is found.
 */
using UnityEngine;

public class LooseProp : MonoBehaviour
{

    public LayerMask floormask;
    public float minDist = 0.01f;
    public float maxDist = 0.1f;

    private void OnTriggerEnter2D(Collider2D c)
    {

        Vector2 dir = c.transform.position - transform.position;

        dir.y = 0;
        transform.Translate(dir.normalized * -Random.Range(minDist, maxDist));

        var raycastdown = Physics2D.Raycast(transform.position + (Vector3.up * 0.1f), Vector3.down, 0.2f, floormask);
        if (raycastdown.collider == null)
        {
            Destroy(this.gameObject);
        }

    }
}
