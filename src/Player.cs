using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using CFG = LORRITRO.CFG;

/// <summary>
/// The player character. Input comes from the state (keyboard) and from TouchInputs, is kept until
/// the next physics step, and drives the CharacterBody with the PlayerCFG tuning; the gun is the
/// PlayerWeapon among its children.
/// </summary>
[RequireComponent(typeof(CharacterBody), typeof(AudioSource))]
public class Player : MonoBehaviour
{
    public KeyCode JumpKey = KeyCode.Space;
    // Left where the player dies: the corpse the retry respawns at, and its spirit
    public GameObject huskPrefab;
    public GameObject angelPrefab;
    // How long a bullet hit takes away move and jump control
    public float stunDuration = 0.8f;

    // Subtracted from PlatformBreakHeight, so a positive value breaks platforms with shorter falls
    public float BreakMod;
    // Multiplies speed and max speed
    public float SpeedMod = 1;
    // While set, shots come from the "Grenades" effect pool instead of "Bullets"
    public bool enableGrenades;

    public event UnityAction OnPlayerLanding;

    public bool IsDead { get; private set; }
    public Vector2 Velocity { get { return charBody.velocity; } }

    CharacterBody charBody;
    Collider2D ccollider;
    Animator anim;
    AudioSource sfx;
    PlayerWeapon gun;
    PlayerStateAction state;

    float moveInput;
    float appliedMove;
    bool jumpInput;
    float moveSpeed;
    float stunTimer;
    // Ground contacts of the last physics step, and of the one running now
    bool grounded;
    bool touchingGround;

    void Awake()
    {
        charBody = GetComponent<CharacterBody>();
        ccollider = GetComponent<Collider2D>();
        anim = GetComponentInChildren<Animator>();
        sfx = GetComponent<AudioSource>();
        gun = GetComponentInChildren<PlayerWeapon>();
        state = new PlayerStateAction(this, GetComponent<Rigidbody2D>(), anim);
        state.EnterState();
    }

    void OnDestroy()
    {
        state.ExitState();
    }

    void Update()
    {
        state.UpdateInputs();
    }

    void LateUpdate()
    {
        // Every input of this frame has arrived; the next physics steps use it.
        appliedMove = moveInput;
        moveInput = 0;
    }

    void FixedUpdate()
    {
        var cfg = CFG.CFG.PlayerCFG;
        charBody.Gravity = cfg.Gravity;
        charBody.maxVelocity.x = cfg.maxSpeed * SpeedMod;
        charBody.minVelocity.x = -cfg.maxSpeed * SpeedMod;
        gun.FIRE_DELAY = cfg.FireDelay;
        gun.ATTACK_FORCE = cfg.KnockbackForce;
        gun.RECOIL_FORCE = cfg.recoilForce;
        gun.bulletEffects = EffectsPool.Get(enableGrenades ? "Grenades" : "Bullets");

        grounded = touchingGround;
        touchingGround = false;
        stunTimer -= Time.deltaTime;
        bool control = stunTimer <= 0;

        // The wanted speed eases toward the input at accelSpeed; MovePhysForce pushes the body
        // toward it in proportion to the difference.
        moveSpeed = Mathf.MoveTowards(moveSpeed, control ? appliedMove * cfg.speed * SpeedMod : 0, cfg.accelSpeed * Time.deltaTime);
        charBody.AddForce(Vector2.right * (moveSpeed - charBody.velocity.x) * cfg.MovePhysForce * Time.deltaTime);

        if (jumpInput && grounded && control)
        {
            charBody.Jump(cfg.JumpForce);
            sfx.PlayOneShot(CFG.CFG.Sounds.PlayerJump);
            grounded = false;
        }
        jumpInput = false;

        state.FixedUpdate();
    }

    public void MoveInput(float direction)
    {
        moveInput = direction;
        // The gun shoots along the x scale, so the player faces the way he moves.
        transform.localScale = new Vector3(Mathf.Sign(direction), 1, 1);
    }

    /// <summary>
    /// A press is kept until the next physics step; false never cancels it, since the keyboard
    /// path sends false every frame.
    /// </summary>
    public void JumpInput(bool jump)
    {
        jumpInput |= jump;
    }

    public void FireInput(bool fire)
    {
        gun.Fire(fire);
    }

    public void Stun()
    {
        stunTimer = stunDuration;
        anim.SetTrigger("stunned");
    }

    void OnCollisionEnter2D(Collision2D c)
    {
        // The state reads the fall count before the landing resets it.
        state.OnCollision(c);
        if (IsGround(c))
        {
            if (!grounded && !touchingGround && OnPlayerLanding != null)
                OnPlayerLanding();
            touchingGround = true;
        }
    }

    void OnCollisionStay2D(Collision2D c)
    {
        touchingGround |= IsGround(c);
    }

    static bool IsGround(Collision2D c)
    {
        foreach (var contact in c.contacts)
        {
            if (contact.normal.y > 0.5f)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Rides the vehicle as its child at its origin; a kinematic rider has no physics or collider
    /// of its own until LeaveVehicle.
    /// </summary>
    public void SetVehicle(Transform vehicle, bool kinematic)
    {
        transform.SetParent(vehicle);
        transform.localPosition = Vector3.zero;
        charBody.IsKinematic = kinematic;
        ccollider.enabled = !kinematic;
    }

    public void LeaveVehicle()
    {
        transform.SetParent(null);
        charBody.velocity = Vector2.zero;
        charBody.IsKinematic = false;
        ccollider.enabled = true;
    }

    /// <summary>
    /// Switches the animator to the armoured sprites and back.
    /// </summary>
    public void SpriteSwap(bool swapped)
    {
        anim.SetBool("spriteSwap", swapped);
    }

    /// <summary>
    /// Enemies, barrels and tags react to the tag of what touches them; "bullet" makes the player
    /// hit like a shot.
    /// </summary>
    public void SetPlayerTag(string newTag)
    {
        gameObject.tag = newTag;
    }

    /// <summary>
    /// Death by the fire wall: a husk and an angel stay where the player stood, the camera and the
    /// companion follow the husk, and the game over follows after GUICFG.GameOverDelay.
    /// </summary>
    public void Kill()
    {
        IsDead = GameManager.IsDead = true;
        GameManager.SFX.PlayOneShot(CFG.CFG.Sounds.PlayerAngelState);

        var gm = GameManager.inst;
        gm.husk = Instantiate(huskPrefab, transform.position, Quaternion.identity);
        gm.angel = Instantiate(angelPrefab, transform.position, Quaternion.identity);
        FindObjectOfType<GameCamera>().follow = gm.husk.transform;
        FindObjectOfType<Companion>().target = gm.husk.transform;

        // Run by the manager, since this object is gone by then.
        gm.StartCoroutine(_GameOver(CFG.CFG.GUICFG.GameOverDelay));
        Destroy(gameObject);
    }

    static IEnumerator _GameOver(float delay)
    {
        yield return new WaitForSeconds(delay);
        GameManager.OnPlayerDeath();
    }
}
