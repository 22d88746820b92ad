/*
 * Wraps a pooled visual effect that plays a named animator state or is pushed as a projectile. It
 * ends on any collision, when its lifetime timer runs out, or through AnimationEnd. Ending
 * deactivates the object and sends "Enqueue" up the hierarchy so the parent pool takes it back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
public class Effect : MonoBehaviour {


    Animator anim;
    Rigidbody2D body;
    public string ImpactAnimation = string.Empty;
    public float Speed
    {
        get { return anim.speed; }
        set { anim.speed = value; }
    }

    private void Awake()
    {
        anim = GetComponentInChildren<Animator>();
        body = GetComponent<Rigidbody2D>();
    }

    UnityAction<Collision2D> _Collision2D;

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if(_Collision2D != null)
        {
            _Collision2D(collision);
        }
        DestroySelf();
    }

    public void SetCollisionCallback(UnityAction<Collision2D> callback)
    {
        _Collision2D = callback;
    }

    public void PlayAnimation(string animPath, int index = 0)
    {
        anim.SetInteger("index", index);
        // Sets the animator's "index" integer before the state plays, so the state can pick a
        // variant.
        StartCoroutine(_playAnim(animPath, () => { DestroySelf(); }));
    }

    public void SetLifetime(float delay)
    {
        StartCoroutine(_expire(delay));
    }

    IEnumerator _playAnim(string animPath, UnityAction endAnim)
    {

        // Resets any Speed change left over from a previous use of the pooled object.
        anim.speed = 1;
        anim.Play(animPath);
        yield return null;
    }

    IEnumerator _expire(float delay)
    {
        yield return new WaitForSeconds(delay);
        DestroySelf();
    }

    void DestroySelf()
    {

        // An inactive object has already been returned. This lets collision, the timer and
        // animation end all call DestroySelf without returning the effect twice.
        if(!gameObject.activeSelf)
        {
            return;
        }
        gameObject.SetActive(false);
        SendMessageUpwards("Enqueue", gameObject);
        StopAllCoroutines();
    }

    public void ProjectileForce(Vector3 velocity)
    {
        body.AddForce(velocity, ForceMode2D.Impulse);
    }

    public void AnimationEnd()
    {
        DestroySelf();
    }

}
