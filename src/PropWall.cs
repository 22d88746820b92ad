/*
 * Makes a wall that bullets wear down. Each bullet contact advances a damage animation, with the
 * side chosen by the sign of the bullet's x scale. Once the hit count reaches maxFrames, the
 * collider turns off.
 */
using UnityEngine;

public class PropWall : MonoBehaviour
{
    Animator anim;
    float frame;

    public AudioClip bulletSound;
    public float maxFrames = 2;

    BoxCollider2D myCollider;

    private void OnEnable()
    {
        anim = GetComponent<Animator>();
        myCollider = GetComponent<BoxCollider2D>();
        myCollider.enabled = true;
        frame = 0;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("bullet"))
        {
            GameManager.SFX.PlayOneShot(bulletSound);
            var dir = Mathf.Sign(collision.transform.localScale.x);
            frame++;
            Debug.Log(dir);
            // Normalized time is frame / maxFrames, capped below 1 so the last pose holds. With
            // maxFrames 2, the first hit shows 0.5 and the second shows 0.99.
            anim.Play(dir > 0 ? "Left" : "Right", 0, Mathf.Min(0.99f, frame / maxFrames));
            if (frame >= maxFrames)
            {

                myCollider.enabled = false;
            }
        }
    }

    private void OnCollisionStay2D(Collision2D collision)
    {
        OnCollisionEnter2D(collision);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("platform_destroyer"))
        {
            gameObject.SetActive(false);
        }
    }
}
