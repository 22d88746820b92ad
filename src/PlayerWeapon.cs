/*
 * Fires a weapon from a repeating coroutine while the fire input is held. Fire acts only when the
 * input changes: a press starts FireRoutine if FIRE_DELAY has passed since the last start, and a
 * release clears isFiring, so the loop stops after its current wait. Each cycle calls DoFire,
 * waits briefly, calls PostFire to hide effects, then waits FIRE_DELAY. The default DoFire
 * launches a pooled bullet that pushes whatever it hits, pushes the shooter back and counts the
 * shot for the player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

[RequireComponent(typeof(AudioSource))]
public class PlayerWeapon : MonoBehaviour
{
    public float RECOIL_FORCE = 1f;
    public float ATTACK_FORCE = 15f;
    public float FIRE_DELAY;

    public AudioClip fireSound;

    public Object effectObject;
    public Rigidbody2D body;
    public CharacterBody charBody;
    protected AudioSource sfx;
    public Animator animator;
    public string attackAnimation;

    bool isFiring;
    float LastFireTime;

    public EffectsPool bulletEffects;

    void Awake()
    {
      bulletEffects = EffectsPool.Get("Bullets");
      charBody = GetComponentInParent<CharacterBody>();
      animator = GetComponentInParent<Animator>();
      sfx = GetComponent<AudioSource>();
      EnableEffects(false);
      // Back-dating the last fire lets the first press fire immediately.
      LastFireTime = Time.time - FIRE_DELAY;
      // The inspector value of fireSound is replaced by the configured sound.
      fireSound = LORRITRO.CFG.CFG.Sounds.PlayerShoot;
    }

    void OnDisable()
    {
      // Stopping coroutines here keeps FireRoutine from resuming on re-enable; isFiring is
      // cleared with it, so the next Fire(true) starts a new routine.
      StopAllCoroutines();
      isFiring = false;
    }

    IEnumerator FireRoutine()
    {
      while(isFiring)
      {
        DoFire();
        yield return new WaitForSeconds(0.01f);
        PostFire();
        yield return new WaitForSeconds(FIRE_DELAY);
      }
    }
    public void Fire(bool fireInput = false)
    {
      if(fireInput != isFiring)
      {
        isFiring = fireInput;
        // A press during cooldown sets isFiring without starting a routine; with FIRE_DELAY 0.5
        // and a start at t=10, a press at 10.3 does nothing, and since holding causes no change,
        // firing needs a release and a re-press after 10.5.
        if(isFiring && Time.time - LastFireTime >= FIRE_DELAY)
        {
          LastFireTime = Time.time;
          // Clearing old coroutines first keeps two fire loops from running at once.
          StopAllCoroutines();
          StartCoroutine(FireRoutine());
        }
        else
        {
        }
      }
    }
        

    protected void ApplyRecoil(float forceMag)
    {
        if(charBody != null) {
            // lossyScale.x carries the facing sign and the force is negated, so recoil opposes the
            // shot: at x-scale -1, right * -1 * -1 pushes right.
            charBody.ImpulseForce(transform.right * this.transform.lossyScale.x * -forceMag);
        }        
    }

    protected virtual void DoFire()
    {
        EnableEffects(true);
        sfx.PlayOneShot(fireSound);
        var effect = bulletEffects.FireEffect(this.transform.position, new Vector3(ATTACK_FORCE * this.transform.lossyScale.x, 0, 0));
        
        effect.SetCollisionCallback(other => {
            CharacterBody otherCharacter = other.gameObject.GetComponentInParent<CharacterBody>();
            if(otherCharacter != null) {
                // Character hits pass ATTACK_FORCE divided by mass: 15 at mass 2 gives 7.5 along
                // the facing.
                float invMass = 1f / other.rigidbody.mass;
                otherCharacter.ImpulseForce(ATTACK_FORCE * Vector3.right * this.transform.lossyScale.x * invMass);
            } else if(other.rigidbody != null) {
                // Other rigidbodies get the full impulse, which the physics engine divides by mass
                // itself.
                other.rigidbody.AddForce(ATTACK_FORCE * Vector3.right * this.transform.lossyScale.x, ForceMode2D.Impulse);
            }
        });
        // Copying the weapon's scale makes the bullet face the same way.
        effect.transform.localScale = this.transform.lossyScale;

        ApplyRecoil(RECOIL_FORCE);
        
        if(attackAnimation != string.Empty)
        {
          animator.Play(attackAnimation);
        }

        // A shot is counted only when the owning body's name contains "Player".
        if (charBody != null && charBody.name.Contains("Player")) {
          LORRITRO.CFG.CFG.Stats.data.BulletsShot += 1;
        }
    }

    protected virtual void PostFire()
    {
        EnableEffects(false);
    }

    protected void EnableEffects(bool enabled)
    {
      // effectObject may be a Behaviour or a Renderer; any other type is left untouched.
      if(effectObject is Behaviour)
        (effectObject as Behaviour).enabled = enabled;
      else if(effectObject is Renderer)
        (effectObject as Renderer).enabled = enabled;
    }
}
