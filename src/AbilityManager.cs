/*
 * Grants and runs the player's special abilities. Collecting tags through the "OnTagCollected"
 * event counts up Tags, and reaching maxTags sets the shared HasAbility flag and raises the
 * new-ability notifications. UsePowerup, called from the D key or from other code, spends that
 * flag and passes ActiveAbility to GameManager.OnPowerupUsed. OnPowerupUsed, subscribed to
 * GameManager.onPowerupUsed, picks one timed effect coroutine by index. Each effect shows a toast
 * and applies its change to the cached player or the scene, then waits abilitySoundDelay before
 * its activation sound and its configured duration before undoing the change.
 */
using System.Collections;
using LORRITRO.CFG;
using UnityEngine;
using UnityEngine.UI;

public class AbilityManager : MonoBehaviour
{
    public GameObject drillPrefab;
    public GameObject podPrefab;
    /// <summary>
    /// Set in Awake; the static methods and AbilitySprite use it to reach this component.
    /// </summary>
    public static AbilityManager inst;
    /// <summary>
    /// Awake adopts the configured icon array only when it has at least this many entries;
    /// otherwise the inspector-assigned AbilityIcons stay.
    /// </summary>
    public int MaxPowerups = 7;
    /// <summary>
    /// True from the moment an ability is earned at maxTags tags until UsePowerup spends it; the
    /// touch controls also read it to decide whether to show the ability button.
    /// </summary>
    public static bool HasAbility;
    /// <summary>
    /// Tags collected toward the next ability; reset to 0 on a new game and each time it reaches
    /// maxTags.
    /// </summary>
    public static int Tags { get; set; }
    public RectTransform abilityOverlay;
    public RectTransform abilityToast;
    public float abilityToastDuration = 2;
    private AudioSource sfx;
    private LORRITRO.CFG.AbilityCFG ACFG { get { return CFG.AbilityCFG; } }
    public Sprite[] AbilityIcons;
    public float AbilityUseDelay = 1.0f;
    public float abilitySoundDelay = 0.25f;
    /// <summary>
    /// Index into AbilityIcons and into the OnPowerupUsed switch; UsePowerup sends this value, and
    /// _AbilitySpin rewrites it.
    /// </summary>
    public int ActiveAbility;
    public static UnityEngine.Events.UnityAction onNewAbility;
    /// <summary>
    /// Handle of the pending _AbilityUsed coroutine, kept so OnItemCollect can stop it.
    /// </summary>
    private Coroutine abilityUsed;

    private Player player;
    void Awake()
    {
        inst = this;
        // Config values replace the inspector defaults for toast duration and sound delay.
        abilityToastDuration = ACFG.AbilityToastDuration;
        abilitySoundDelay = CFG.AbilityCFG.AbilitySoundDelay;
        if (ACFG.AbilityIcons != null && ACFG.AbilityIcons.Length >= MaxPowerups)
            AbilityIcons = ACFG.AbilityIcons;
        // This subscription and the tag listener below are undone in OnDisable.
        GameManager.onPowerupUsed += OnPowerupUsed;
        CustomEvent.AddListener("OnTagCollected", OnItemCollect);
        GameManager.onNewGame += () =>
        {
            Tags = 0;
        };
        HasAbility = false;
        Tags = 0;
    }

    private void OnDisable()
    {
        GameManager.onPowerupUsed -= OnPowerupUsed;
        CustomEvent.RemoveListener("OnTagCollected", OnItemCollect);
    }

    // Update is called once per frame
    void Update()
    {
        // Refreshed each frame so the effect coroutines act on the current GameManager.player.
        player = GameManager.player;
        if (Input.GetKeyDown(KeyCode.D))
        {
            UsePowerup();
        }
    }

    public void ShowToast(string msg, float duration)
    {
        StartCoroutine(_showToast(msg, duration));
    }

    IEnumerator _showToast(string msg, float duration)
    {
        Text txt = abilityToast.GetComponentInChildren<Text>(true);
        Animator anim = abilityToast.GetComponentInChildren<Animator>(true);
        txt.text = msg;
        abilityToast.gameObject.SetActive(true);
        // Scales the slide animation to the requested duration: 2 seconds gives speed 1, 4 seconds
        // gives 0.5.
        anim.speed = 2 / duration;
        anim.Play("UI_AbilityTextSlideInOut");
        // The toast object is hidden after duration seconds of scaled time.
        yield return new WaitForSeconds(duration);
        abilityToast.gameObject.SetActive(false);
    }

    public static Sprite AbilitySprite
    {
        // Reads the icon of the current ActiveAbility; inst must already be set by Awake.
        get { return inst.AbilityIcons[inst.ActiveAbility]; }
    }

    /// <summary>
    /// Rerolls ActiveAbility every frame until duration seconds of scaled time have passed, so the
    /// last roll is the ability that sticks.
    /// </summary>
    IEnumerator _AbilitySpin(float duration)
    {
        var t = duration;
        while (t > 0)
        {
            t -= Time.deltaTime;
            var maxCount = inst.AbilityIcons.Length - 1;
            // Next(101) yields 0 to 100 and is divided by a bucket width. With 8 icons, maxCount
            // is 7 and the width is 100 / 7 = 14 in integer math; 100 / 14 gives 7, so results
            // span 0 to 7.
            ActiveAbility = new System.Random().Next(101) / (100 / maxCount);
            // Keeps the roll a valid icon index.
            ActiveAbility = Mathf.Clamp(ActiveAbility, 0, maxCount);
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Clears HasAbility again after AbilityUseDelay seconds of scaled time.
    /// </summary>
    IEnumerator _AbilityUsed()
    {
        yield return new WaitForSeconds(AbilityUseDelay);
        HasAbility = false;
    }

    public static void RandomAbilitySpin(float duration)
    {
        inst.StartCoroutine(inst._AbilitySpin(duration));
    }

    public static void UsePowerup()
    {
        // Without an earned ability this does nothing, so repeated presses spend at most one
        // ability.
        if (HasAbility)
        {
            // Cleared before dispatch so the same ability cannot be triggered twice.
            HasAbility = false;
            inst.abilityUsed = inst.StartCoroutine(inst._AbilityUsed());
            GameManager.OnPowerupUsed(inst.ActiveAbility);
            GameManager.SFX.PlayOneShot(inst.ACFG.AbilityUsed);
        }
    }

    /// <summary>
    /// Dispatches an effect by index without checking or clearing HasAbility.
    /// </summary>
    public static void ForceUsePowerup(int powerupIndex)
    {
        GameManager.OnPowerupUsed(powerupIndex);
    }

    void OnPowerupUsed(int powerupIndex)
    {
        // Indices 0 to 7 each start one effect coroutine; any other index starts none but still
        // plays the use sound and hides the ability alert.
        switch (powerupIndex)
        {
            case 0: //Drill
                StartCoroutine(DrillPowerup(powerupIndex));
                break;
            case 1: //Boots
                StartCoroutine(LeadBoots(powerupIndex));
                break;
            case 2: //Freeze
                StartCoroutine(FreezeWall());
                break;
            case 3:
                StartCoroutine(BulletTime());
                break;
            case 4:
                StartCoroutine(SpeedMod());
                break;
            case 5:
                StartCoroutine(ClearScreen());
                break;
            case 6:
                StartCoroutine(SafePod());
                break;
            case 7:
                StartCoroutine(SkullNade());
                break;
        }
        GameManager.SFX.PlayOneShot(ACFG.AbilityUsed);
        ScreenEffects.SetAbilityAlert(false);
    }

    /// <summary>
    /// Number of collected tags that earns one ability.
    /// </summary>
    public static int maxTags = 3;

    private void OnItemCollect()
    {
        Tags++;
        // Tags returns to 0 right after matching, so with the default of 3 every third tag grants
        // an ability.
        if (Tags == maxTags)
        {
            // A use just before must not clear this new ability when its delay ends.
            if (abilityUsed != null)
                StopCoroutine(abilityUsed);
            HasAbility = true;
            // Listeners on the static delegate and on the "OnNewAbility" event are notified, and
            // then the screen alert is shown.
            if (onNewAbility != null && HasAbility)
                onNewAbility();
            CustomEvent.InvokeEvent("OnNewAbility");
            ScreenEffects.SetAbilityAlert(HasAbility);
            Tags = 0;
        }
    }

    /// <summary>
    /// The drill lasts abilitySoundDelay plus DrillDuration, because the two waits run one after
    /// the other.
    /// </summary>
    IEnumerator DrillPowerup(int powerupIndex)
    {
        GameAnalytics.OnAbilityUsed("Drill");
        Debug.Log("DRILL!");
        ShowToast(ACFG.DrillToast, abilityToastDuration);
        // Spawned one unit below the player, and the player is put into it as a vehicle.
        var drill = Instantiate(ACFG.DrillPrefab, player.transform.position + Vector3.down * 1f, Quaternion.identity);
        var vehicle = drill.GetComponentInChildren<Vehicle>();
        player.SetVehicle(drill.transform, true);
        yield return new WaitForSeconds(abilitySoundDelay);
        GameManager.SFX.PlayOneShot(ACFG.DrillActivate);
        yield return new WaitForSeconds(ACFG.DrillDuration);
        if (vehicle != null)
            vehicle.LeaveDrill();
        // Destroyed ten seconds after the player leaves it, not at once.
        Destroy(drill, 10.0f);
        yield return null;
    }

    IEnumerator LeadBoots(int powerupIndex)
    {
        GameAnalytics.OnAbilityUsed("Boots");
        Debug.Log("BOOTS!");
        ShowToast(ACFG.ArmorToast, abilityToastDuration);
        player.SpriteSwap(true);
        // Adds to BreakMod rather than setting it, and subtracts the same amount at the end, so
        // other changes made to BreakMod meanwhile are kept.
        player.BreakMod += ACFG.BootsBreakMod;
        ScreenEffects.SetBootsOverlay(true, 1);
        yield return new WaitForSeconds(abilitySoundDelay);
        GameManager.SFX.PlayOneShot(ACFG.ArmorActivate);
        yield return new WaitForSeconds(ACFG.BootsDuration);
        ScreenEffects.SetBootsOverlay(false, 1);
        player.BreakMod -= ACFG.BootsBreakMod;
        player.SpriteSwap(false);
        yield return null;
    }

    IEnumerator FreezeWall()
    {
        GameAnalytics.OnAbilityUsed("Freeze");
        Debug.Log("FREEZE!");
        ShowToast(ACFG.FreezeToast, abilityToastDuration);
        // Finds the first active FireWall and freezes it for FreezeDuration; the overlay is
        // removed after abilitySoundDelay plus FreezeDuration.
        var firewall = FindObjectOfType<FireWall>();
        firewall.Freeze(ACFG.FreezeDuration);
        ScreenEffects.SetIceOverlay(true, 1);
        yield return new WaitForSeconds(abilitySoundDelay);
        GameManager.SFX.PlayOneShot(ACFG.FreezeActivate);
        yield return new WaitForSeconds(ACFG.FreezeDuration);
        ScreenEffects.SetIceOverlay(false, 1);
        yield return null;
    }

    IEnumerator BulletTime()
    {
        GameAnalytics.OnAbilityUsed("BulletTime");
        Debug.Log("BULLET TIME!");
        // ScreenEffects handles the length of the slowdown. This coroutine only delays the toast
        // by abilitySoundDelay and plays no activation sound.
        ScreenEffects.BulletTimeEffect(ACFG.BullettimeDuration);
        yield return new WaitForSeconds(abilitySoundDelay);
        ShowToast(ACFG.BulletTimeToast, abilityToastDuration);
        yield return null;
    }

    IEnumerator SpeedMod()
    {
        GameAnalytics.OnAbilityUsed("SpeedUp");
        Debug.Log("SPEED UP!");
        ShowToast(ACFG.SpeedBootsToast, abilityToastDuration);
        player.SpeedMod += ACFG.SpeedUpMod;
        ScreenEffects.SetSpeedOverlay(true, 1);
        // The player is tagged "bullet" for the length of the boost and set back to "Player" when
        // it ends.
        player.SetPlayerTag("bullet");
        yield return new WaitForSeconds(abilitySoundDelay);
        GameManager.SFX.PlayOneShot(ACFG.SpeedBootsActivate);
        yield return new WaitForSeconds(ACFG.SpeedUpDuration);
        player.SetPlayerTag("Player");
        ScreenEffects.SetSpeedOverlay(false, 1);
        player.SpeedMod -= ACFG.SpeedUpMod;
    }

    IEnumerator ClearScreen()
    {
        GameAnalytics.OnAbilityUsed("Clear");
        Debug.Log("CLEAR!");
        ShowToast(ACFG.ClearToast, abilityToastDuration);
        // Plays a time-scale curve from a stop back to normal speed, using the platform-break
        // curve from config.
        ScreenEffects.PlayImpact(ACFG.ClearImpactDuration, CFG.EffectsCFG.PlatformBreakEffectCurve);
        // Only objects present at this moment are killed; barrels and enemies spawned later are
        // unaffected.
        var barrels = FindObjectsOfType<Barrel>();
        var enemies = FindObjectsOfType<Enemy>();
        foreach (var o in barrels)
        {
            o.Kill();
        }
        foreach (var o in enemies)
        {
            o.Kill();
        }
        yield return new WaitForSeconds(abilitySoundDelay);
        GameManager.SFX.PlayOneShot(ACFG.ClearActivate);
        yield return null;
    }

    IEnumerator SafePod()
    {
        GameAnalytics.OnAbilityUsed("Pod");
        Debug.Log("POD!");
        ShowToast(ACFG.PodToast, abilityToastDuration);
        var pod = Instantiate(ACFG.PodPrefab, player.transform.position, Quaternion.identity);
        var vehicle = pod.GetComponentInChildren<Vehicle>();
        if (vehicle != null)
            vehicle.leaveDelay = CFG.AbilityCFG.PodEscapeDelay;
        player.SetVehicle(pod.transform, true);
        yield return new WaitForSeconds(abilitySoundDelay);
        GameManager.SFX.PlayOneShot(ACFG.PodActivate);
        yield return new WaitForSeconds(ACFG.PodDuration);
        // Destruction is scheduled five seconds ahead, before the player is taken out with
        // LeavePod.
        Destroy(pod, 5.0f);
        if (vehicle != null)
            vehicle.LeavePod();
        yield return null;
    }

    IEnumerator SkullNade()
    {
        GameAnalytics.OnAbilityUsed("Nades");
        Debug.Log("SKULL!");
        ShowToast(ACFG.NadesToast, abilityToastDuration);
        // Grenades stay enabled for abilitySoundDelay plus NadeDuration.
        player.enableGrenades = true;
        yield return new WaitForSeconds(abilitySoundDelay);
        GameManager.SFX.PlayOneShot(ACFG.NadesActivate);
        yield return new WaitForSeconds(ACFG.NadeDuration);
        player.enableGrenades = false;
        yield return null;
    }
}
