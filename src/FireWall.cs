using UnityEngine;
using CFG = LORRITRO.CFG;

/// <summary>
/// The wall of fire that follows the player down from above, as FirewallCFG sets it: after the
/// grace period and grace floors it accelerates toward its max speed, it is never farther than
/// maxDistance above the player, a freeze holds it still, and it burns the player it touches.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class FireWall : MonoBehaviour
{
    AudioSource sfx;
    float currentSpeed;
    float startTime;
    float frozenUntil;

    void Start()
    {
        sfx = GetComponent<AudioSource>();
        sfx.clip = CFG.CFG.Sounds.FirewallAmbience;
        sfx.loop = true;
        sfx.Play();
        Restart();
    }

    /// <summary>
    /// For a retry: back to maxDistance above the husk, where the player respawns, with the grace
    /// period and the speed starting over.
    /// </summary>
    public void Reset()
    {
        var pos = transform.position;
        pos.y = GameManager.inst.husk.transform.position.y + CFG.CFG.FirewallCFG.maxDistance;
        transform.position = pos;
        Restart();
    }

    void Restart()
    {
        startTime = Time.time;
        currentSpeed = CFG.CFG.FirewallCFG.speed;
        frozenUntil = 0;
    }

    public void Freeze(float duration)
    {
        frozenUntil = Time.time + duration;
    }

    void Update()
    {
        var player = GameManager.player;
        if (!LORRITRODebug.DebugManager.FirewallUpdate || player == null || Time.time < frozenUntil)
            return;

        var cfg = CFG.CFG.FirewallCFG;
        var pos = transform.position;
        if (Time.time - startTime >= cfg.startingGracePeriod && GameManager.Score >= cfg.graceFloors)
        {
            currentSpeed = Mathf.MoveTowards(currentSpeed, cfg.maxSpeed, cfg.accelSpeed * Time.deltaTime);
            pos.y -= currentSpeed * Time.deltaTime;
        }
        pos.y = Mathf.Min(pos.y, player.transform.position.y + cfg.maxDistance);
        transform.position = pos;
    }

    void OnTriggerEnter2D(Collider2D c)
    {
        var player = c.GetComponentInParent<Player>();
        if (player == null || player.IsDead)
            return;

        sfx.PlayOneShot(CFG.CFG.Sounds.FirewallBurn);
        player.Kill();
        ScreenEffects.PlayImpact(CFG.CFG.FirewallCFG.ImpactEffectDuration, null);
    }
}
