/*
 * Base player state: reads horizontal and jump input, tilts platforms on contact and counts
 * descents to decide how a landing resolves. EnterState subscribes to GameManager.onDescent and to
 * the player's landing event; ExitState must run to remove those handlers, otherwise they keep
 * firing. Each descent raises descentCount, and a landing compares it with the break height minus
 * BreakMod to raise a long or short fall, then resets the count and the remembered platform.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class PlayerStateAction
{
    protected Player myPlayer;

    protected Rigidbody2D body;
    protected Animator anim;
    protected AudioSource sfx;

    private PlatformGen lastPlat;

    /// <summary>
    /// Descents since the last landing; it starts at 3 rather than zero.
    /// </summary>
    private int descentCount = 3;

    public PlayerStateAction(Player myPlayer, Rigidbody2D body, Animator anim)
    {
        this.myPlayer = myPlayer;
        this.sfx = this.myPlayer.GetComponent<AudioSource>();
        this.body = body;
        this.anim = anim;
    }
    public virtual void EnterState()
    {
        anim.Play("Moving");
        GameManager.onDescent += OnPlayerDescent;
        this.myPlayer.OnPlayerLanding += OnPlayerLand;
    }
    public virtual void ExitState()
    {
        GameManager.onDescent -= OnPlayerDescent;
        this.myPlayer.OnPlayerLanding -= OnPlayerLand;
    }

    public virtual void UpdateInputs()
    {
        float movedir = Input.GetAxisRaw("Horizontal");
        // GetAxisRaw gives -1, 0 or 1 for keys, so MoveInput is called only while a direction is
        // held.
        if(movedir != 0)
            myPlayer.MoveInput(movedir);

        // GetKeyDown is true only on the frame the key goes down.
        myPlayer.JumpInput(Input.GetKeyDown(myPlayer.JumpKey));
    }
    public virtual void FixedUpdate()
    {

    }   

    public virtual void OnCollision(Collision2D c)
    {
        if(c.gameObject.CompareTag("bullet")) {
            myPlayer.Stun();
        }


        // Tilting needs MinShake_FallDist < descentCount <= PlatformBreakHeight; with values of 1
        // and 4, counts 2 to 4 tilt.
        if(descentCount <= LORRITRO.CFG.CFG.GameCFG.MinShake_FallDist)
            return;

        if(descentCount > LORRITRO.CFG.CFG.PlayerCFG.PlatformBreakHeight)
            return;
        PlatformGen plat = c.gameObject.GetComponentInParent<PlatformGen>();
        // Remembering the last platform stops repeated contacts with one platform from tilting it
        // again within the same landing; the landing forgets it.
        if(plat != null && lastPlat != plat)
        {
            lastPlat = plat;
            lastPlat.ApplyTilt(myPlayer.transform.position, descentCount);
        }
    }

    private void OnPlayerLand()
    {
        // With PlatformBreakHeight 5 and BreakMod 1, a count of 5 or more is a long fall and 4 or
        // less is a short one.
        if(descentCount > LORRITRO.CFG.CFG.PlayerCFG.PlatformBreakHeight - myPlayer.BreakMod)
        {
            // The platformBreaker child is active for only 0.05 seconds.
            myPlayer.StartCoroutine(_PlayerBreaker(0.05f));
            GameManager.OnLongFall(descentCount);
            sfx.PlayOneShot(LORRITRO.CFG.CFG.Sounds.PlayerHighLand);
        }
        else
        {
            GameManager.OnShortFall(descentCount);
            sfx.PlayOneShot(LORRITRO.CFG.CFG.Sounds.PlayerShortLand);
        }
        descentCount = 0;
        lastPlat = null;
    }

    private void OnPlayerDescent()
    {
        ++descentCount;
        if(descentCount == LORRITRO.CFG.CFG.PlayerCFG.PlatformBreakHeight)
        {
        }
    }

    protected IEnumerator _PlayerBreaker(float duration)
    {
        // Find searches direct children by name.
        var breaker = myPlayer.transform.Find("platformBreaker");
        breaker.gameObject.SetActive(true);
        yield return new WaitForSeconds(duration);
        breaker.gameObject.SetActive(false);
    }
    
    protected IEnumerator _Timer(float duration, UnityAction endAction)
    {
        // A null endAction ends at once, without waiting.
        if(endAction == null)
            yield break;
        
        yield return new WaitForSeconds(duration);
        endAction.Invoke();
    }
}
