/*
 * Pulls a pickup toward the player on every physics step. Once the player touches it, or a bullet
 * whose name contains "Player" hits it, the pickup flies toward the top-right of the screen while
 * it shrinks. It then reports itself to GameManager and destroys itself. The touched flag, set
 * when the fly-off starts, stops both the pull and any further pickups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CFG = LORRITRO.CFG;

public class Collectable : MonoBehaviour {

    Rigidbody2D body;

    public float attractorForce;
    public AudioClip collectSound;
    public float collectDelay;
    public bool touched = false;
    public Vector2 collectionScreenTarget = new Vector2(0.98f, 1);
    public AnimationCurve sizeCurve = AnimationCurve.Linear(0, 1.5f, 1, 0.1f);
    public void Start () {
        body = GetComponent<Rigidbody2D>();
	}

    public void OnCollisionEnter2D(Collision2D collision)
    {
        if(touched)
        {
            return;
        }
        if(collision.gameObject.CompareTag("Player"))
        {
            GameObject target = GameObject.Find("PowerUp");
            // Stopping coroutines first keeps a single fly-off running, because touched is only
            // set once the coroutine starts.
            StopAllCoroutines();
            StartCoroutine(CollectAnim(collectDelay, target));
        }
        else if(collision.gameObject.CompareTag("bullet") && collision.gameObject.name.Contains("Player"))
        {
            GameObject target = GameObject.Find("PowerUp");
            StopAllCoroutines();
            StartCoroutine(CollectAnim(collectDelay, target));
        }
    }
    public void FixedUpdate()
    {
        if(GameManager.player == null)
        {
            return;
        }
        if  (touched  )
        {
            return;
        }
        var pulldir = (GameManager.player.transform.position - body.transform.position);
        // The force grows with distance and is scaled by mass, so the pull gives the same
        // acceleration for any mass.
        body.AddForce(pulldir*attractorForce * body.mass);
    }

    IEnumerator CollectAnim(float duration, GameObject targetObj)
    {
        if(targetObj == null)
        {
            yield return null;
        }
        touched = true;
        GameManager.SFX.PlayOneShot(CFG.CFG.Sounds.TagCollect);
        Collider2D collider = GetComponentInChildren<Collider2D>();
        collider.enabled = false;
        var startPos = transform.position;
        float t = 0;
        while(t < duration)
        {
            // This is recomputed each frame so the target follows a moving camera.
            var tpos = Camera.main.ViewportToWorldPoint(collectionScreenTarget);
            t += Time.deltaTime;
            float progress = t / duration;
            // Squared progress eases the motion in. For example, with duration 1 and t = 0.5, the
            // pickup is a quarter of the way there and the default size curve gives a scale of
            // 0.8.
            transform.position = Vector3.Lerp(startPos, tpos, progress * progress);
            transform.localScale = Vector3.one * sizeCurve.Evaluate(progress);
            yield return new WaitForEndOfFrame();
        }
        if(!GameManager.GameOver)
        {
            GameManager.ItemCollected(this);
        }

        Destroy(gameObject);
    }


    void _OnMouseDown()
    {
        Debug.Log("Tag Touched!");
        GameObject target = GameObject.Find("PowerUp");
        Companion.Fetch(transform, () => {
            // Unity's null check on this is true if the pickup was destroyed before the callback
            // runs.
            if (target == null || this == null) return;
            StartCoroutine(CollectAnim(0.5f, target));
        });
    }
    
}
