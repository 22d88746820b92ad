/*
 * Controls a pooled enemy that stabs or shoots the player when it can see them, and otherwise
 * turns around at random intervals. OnEnable fully resets the object for reuse: new weapon copies,
 * tuning from EnemyCFG, random timers, health 2, and an increment of the static ActiveEnemies
 * count that OnDisable undoes. Update runs only while the enemy is alive and a player exists.
 * TakeDamage leads to Kill, which freezes the body and spawns a spirit and a tag through
 * ObjectPooler, each later despawned on a timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CFG = LORRITRO.CFG;

[RequireComponent(typeof(AudioSource))]
public class Enemy : MonoBehaviour {

    public static int ActiveEnemies = 0;
    public GameObject angelPrefab;
    public GameObject devilPrefab;
    public Collider2D hurtBox;
    Player player;
    Animator anim;
    AudioSource sfx;
    public int health = 2;
    Rigidbody2D body;
    CharacterBody characterBody;
    public Collider2D ccollider;
    public PlayerWeapon myGun;
    public PlayerWeapon myKnife;
    public GameObject deathSpawnObject;
    public Vector3 tagSpawnOffset;
    bool dead = false;
    public AudioClip shotSound;
    public AudioClip deathSound;

    void OnEnable()
    {
        anim = GetComponentInChildren<Animator>();
        sfx = GetComponent<AudioSource>();
        body = GetComponent<Rigidbody2D>();
        characterBody = GetComponent<CharacterBody>();
        // Weapons are instantiated on each enable, replacing those of the last one, so a pooled
        // enemy keeps one gun and one knife however often it respawns.
        if (myGun.transform.IsChildOf(transform))
            Destroy(myGun.gameObject);
        myGun = Instantiate(myGun, anim.transform).GetComponentInChildren<PlayerWeapon>(true);

        if (myKnife.transform.IsChildOf(transform))
            Destroy(myKnife.gameObject);
        myKnife = Instantiate(myKnife, anim.transform).GetComponentInChildren<MeleeWeapon>(true);

        player = GameObject.FindObjectOfType<Player>();

        characterBody.Gravity = CFG.CFG.EnemyCFG.Gravity;
        myGun.ATTACK_FORCE = CFG.CFG.EnemyCFG.KnockbackForce;
        myGun.RECOIL_FORCE = CFG.CFG.EnemyCFG.recoilForce;
        myGun.FIRE_DELAY = CFG.CFG.EnemyCFG.FireDelay;

        // Random.Range with ints excludes the maximum, so turns come every 1 to 9 seconds and
        // idles every 10 to 19.
        turnTimer = Random.Range(1, 10);
        idleTimer = Random.Range(10, 20);
        anim.SetBool("dead", false);
        myGun.gameObject.SetActive(true);
        myKnife.gameObject.SetActive(true);
        body.isKinematic = dead = false;
        ccollider.isTrigger = false;
        health = 2;
        ActiveEnemies++;

    }

    private void OnDisable()
    {
        ActiveEnemies--;
    }

    float turnTimer;
    float stunTimer;
    float idleTimer;

    // Update is called once per frame
    protected void Update()
    {
        if(dead || player == null)
        {
            return;
        }
        var dir = (player.transform.position - transform.position);
        var isArmed = myGun.gameObject.activeSelf;
        stunTimer -= Time.deltaTime;
        if(CanSee(player.transform))
        {

            // Within one unit horizontally it stabs. Farther away, it shoots only once the stun
            // from its last hit has run out.
            if(Mathf.Abs(dir.x) <= 1.0f )
            {
                AttackStab();
            }
            else
            if ( stunTimer <= 0)
            {
                AttackShoot();
            }
        }
        else
        {
            // The turn timer only counts down while the player is out of sight, so the enemy never
            // turns away from a player it can see.
            turnTimer -= Time.deltaTime;
            myGun.Fire();
            myKnife.Fire();
            if (turnTimer <= 0)
            {
                turnTimer = Random.Range(1, 10);
                TurnAround();
            }
        }

        if(idleTimer <= 0)
        {
            idleTimer = Random.Range(10, 20);
            RandomIdle();
        } else
        {
            idleTimer -= Time.deltaTime;
        }

        // Keeps x between -bounds and bounds. For example, with bounds 4, an enemy at x = 5 is
        // moved back to 4.
        var bounds = CFG.CFG.GameCFG.EnemyScreenBounds;
        if ( transform.position.x < -bounds)
        {
            transform.position = new Vector2(-bounds, transform.position.y);
        }
        if (transform.position.x > bounds)
        {
            transform.position = new Vector2(bounds,transform.position.y);
        }
    }

    float TargetHeading(Transform target)
    {
        // Gives +1 when the target lies on the side the enemy faces. For example, a target to the
        // right with localScale.x of -1 gives -1.
        return Mathf.Sign(target.position.x - transform.position.x) * transform.localScale.x;
    }

    /// <summary>
    /// The target is seen only when it is within 0.5 units vertically and on the facing side. The
    /// facing test needs localScale.x to be exactly 1 or -1, which TurnAround and TakeDamage keep.
    /// </summary>
    bool CanSee(Transform target)
    {
        bool BlockTest()
        {
            return Mathf.Abs(target.position.y - transform.position.y) < 0.5f;
        }

        bool FacingTest()
        {
            return Mathf.Sign(target.position.x - transform.position.x) == transform.localScale.x;
        }
        return BlockTest() && FacingTest();
    }

    void AttackStab()
    {
        myKnife.Fire(true);
    }

    void AttackShoot()
    {
        myGun.Fire(true);
    }

    void RandomIdle()
    {
        // The int overload gives 0 or 1, which selects one of two idle animations.
        anim.SetFloat("animation", Random.Range(0, 2));
        anim.SetTrigger("randomAnim");
    }

    void TurnAround()
    {
        transform.localScale = Vector3.Scale(transform.localScale, new Vector3(-1, 1, 1));
    }

    public void Kill()
    {
        if(dead)
        {
            return;
        }
        dead = true;
        myGun.gameObject.SetActive(false);
        myKnife.gameObject.SetActive(false);
        anim.SetBool("dead", true);
        anim.Play("death.by_shot");
        body.isKinematic = true;
        // With a kinematic body, zero velocity and a trigger collider, the corpse stays in place
        // and no longer blocks anything.
        body.velocity *= 0;
        ccollider.isTrigger = true;
        sfx.PlayOneShot(deathSound);
        // The range 0 to 99 reaches 99 only once in 100, so a devil spawns 1% of the time and an
        // angel otherwise.
        var spawnObj = Random.Range(0, 100) >= 99 ? devilPrefab : angelPrefab;
        GameObject go = (GameObject)ObjectPooler.SpawnObject(spawnObj, transform.position, transform.rotation );
        GameObject tag = (GameObject)ObjectPooler.SpawnObject(deathSpawnObject, transform.position + tagSpawnOffset, Quaternion.identity);
        // The body stays 3 seconds for the death animation; the spirit and tag last 10, timed by
        // the pooler since the despawned body's own coroutines stop.
        StartCoroutine(_Destroy(gameObject, 3));
        ObjectPooler.instance.StartCoroutine(_Destroy(go, 10));
        ObjectPooler.instance.StartCoroutine(_Destroy(tag, 10));
    }

    IEnumerator _Destroy(GameObject go, float delay)
    {
        yield return new WaitForSeconds(delay);
        // A tag collected in the meantime is already destroyed.
        if (go != null)
            ObjectPooler.DespawnObject(go);
    }

    void TakeDamage(Transform bullet, int damage)
    {
        health -= damage;
        var targetHeading = TargetHeading(bullet);
        anim.SetFloat("shotHeading", targetHeading);
        anim.SetTrigger("shot");
        sfx.PlayOneShot(shotSound);
        // Blocks shooting for 0.8 seconds, while stabbing at close range still works.
        stunTimer = 0.8f;
        myGun.Fire();
        // Faces the enemy opposite to the sign of the bullet's x scale.
        transform.localScale = new Vector3(-Mathf.Sign(bullet.transform.localScale.x), 1, 1);
        // With health 2, damage 1 kills on the second hit. Damage 5 from the triggers leaves -3
        // and kills at once. The dead check stops later hits from counting the kill again.
        if (health <= 0 && !dead)
        {
            GameAnalytics.OnEnemyKilled(bullet.name);
            // Only bullet kills reach GameManager; kills by a trigger are reported to analytics
            // only.
            if(bullet.gameObject.CompareTag("bullet"))
            {
                GameManager.OnEnemyKilled();
            }
            Kill();
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("bullet"))
        {
            TakeDamage(collision.transform, 1);
            CFG.CFG.Stats.data.BulletsHit++;
        }
    }
    private void OnCollisionStay2D(Collision2D collision)
    {
        // A contact that persists counts as a new hit on each physics step, costing 1 health each
        // time.
        OnCollisionEnter2D(collision);
    }

    private void OnTriggerEnter2D(Collider2D c)
    {
        if (c.CompareTag("platform_destroyer") && c.name != "Breaker")
        {
            TakeDamage(c.transform, 5);
        }

        if (c.CompareTag("Respawn"))
        {
            TakeDamage(c.transform, 5);
        }
    }

}
