/*
 * Runs a destructible barrel: a bullet collision or a "Respawn" trigger blows it up through Kill,
 * while a "platform_destroyer" trigger removes it quietly. Start must run before Kill, because
 * Start fetches the shared "Effects" pool that Kill uses.
 */
using System;
using UnityEngine;
using CFG = LORRITRO.CFG;

[RequireComponent(typeof(AudioSource))]
public class Barrel : MonoBehaviour {

    EffectsPool effects;
    public GameObject platformBreaker;
    public AudioClip bulletSound, explodeSound;
    AudioSource sfx;
    public UnityEngine.Events.UnityEvent onShot;

    private void Start()
    {
        effects = EffectsPool.Get("Effects");
        sfx = GetComponent<AudioSource>();
        platformBreaker.SetActive(false);
    }

    public void Kill()
    {
        GameManager.OnBarrelExplode();
        GameManager.SFX.PlayOneShot(CFG.CFG.Sounds.BarrelExplode);
        // Integer division picks the explosion variant: Random.Range(0, 100) gives 0 to 99, and
        // dividing by 25 turns that into an index from 0 to 3. For example, 73 gives 2.
        effects.ShowEffectAt("explosions.enter", transform.position, UnityEngine.Random.Range(0, 100) / 25);
        // The breaker is detached first so that destroying the barrel does not take it along. It
        // then stays live for 0.2 seconds.
        platformBreaker.transform.parent = null;
        platformBreaker.SetActive(true);
        Destroy(platformBreaker, 0.2f);
        Destroy(gameObject);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("bullet"))
        {

            GameManager.SFX.PlayOneShot(CFG.CFG.Sounds.BarrelHit);
            GameAnalytics.OnBarrelKilled(collision.gameObject.tag);
            CFG.CFG.Stats.data.BulletsHit++;
            Kill();

            // This still runs after Kill, because Destroy only takes effect at the end of the
            // frame.
            if (onShot != null )
            {
                onShot.Invoke();
            }

        }
    }

    private void OnTriggerEnter2D(Collider2D c)
    {

        if (c.CompareTag("Respawn"))
        {
            GameAnalytics.OnBarrelKilled(c.gameObject.tag);
            Kill();
        }

        if (c.CompareTag("platform_destroyer"))
        {
            GameAnalytics.OnBarrelKilled(c.gameObject.tag);
            sfx.volume = 0;
            
            Destroy(gameObject);
        }
    }

}
