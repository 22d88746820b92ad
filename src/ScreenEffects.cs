/*
 * Plays full-screen overlay and flash animations on one Animator and bends Time.timeScale along
 * curves for slow motion and impacts. The static methods reach the single instance through inst,
 * which Start assigns, so they must not run before it. TimeCurve runs as a coroutine on that
 * instance, and StopAllEffects ends every running one.
 */
using System.Collections;
using LORRITRO.CFG;
using UnityEngine;
using UnityEngine.UI;

public class ScreenEffects : MonoBehaviour
{
    private static ScreenEffects inst;
    public GameObject speedLines;
    public GameObject abilityAlert;
    public GameObject ResumeOverlay;
    public Image tintPanel;
    public Image overlayPanel;
    private Animator anim;
    public AnimationCurve slowMoCurve;

    private void Start()
    {
        inst = this;
        anim = GetComponent<Animator>();
    }

    public void SetSpeedLines(bool enabled)
    {
        speedLines.SetActive(enabled);
    }

    public void SetMotionBlur(bool enabled)
    {
    }

    /// <summary>
    /// Hiding only deactivates the alert; showing also restarts the "SE_Ability" state.
    /// </summary>
    public static void SetAbilityAlert(bool show)
    {
        inst.abilityAlert.SetActive(show);
        if (show)
        {
            inst.anim.Play("SE_Ability");
        }
    }

    public static void SetIceOverlay(bool show, float speed)
    {
        // The speed set before Play applies to the chosen In or Out state.
        inst.anim.speed = speed;
        inst.anim.Play(show ? "SE_FreezeIn" : "SE_FreezeOut");
    }

    public static void SetSpeedOverlay(bool show, float speed)
    {
        inst.anim.speed = speed;
        inst.anim.Play(show ? "SE_SpeedIn" : "SE_SpeedOut");
    }

    public static void SetBootsOverlay(bool show, float speed)
    {
        inst.anim.speed = speed;
        inst.anim.Play(show ? "SE_BootsIn" : "SE_BootsOut");
    }


    public void PlayScreenEffect(string effectName)
    {
        inst.anim.Play(effectName);
    }

    public void ScreenFlash(float duration)
    {
        // Animator speed is the inverse of duration: 0.5 seconds plays at speed 2.
        anim.speed = 1 / duration;
        anim.Play("SE_Flash");
    }

    public void FadeScreen(Color tintColor, float duration)
    {
        tintPanel.color = tintColor;
        anim.speed = 1 / duration;
        anim.Play("SE_FadeIn");
    }

    public void ShowResumeOverlay(bool show)
    {
        ResumeOverlay.SetActive(show);
    }

    public static void ScreenShake(float duration, float magnitude)
    {
        GameCamera.main.GetComponent<GameCamera>().Shake(duration, magnitude);
    }

    public static void PlayImpact(float duration, AnimationCurve effectCurve)
    {
        // A null curve falls back to the platform-break curve from config.
        if (effectCurve == null) effectCurve = CFG.EffectsCFG.PlatformBreakEffectCurve;
        inst.StartCoroutine(TimeCurve(duration, 0, 1, effectCurve));
    }

    public static void BulletTimeEffect(float duration)
    {
        // Slow motion ranges between half speed and full speed.
        inst.StartCoroutine(TimeCurve(duration, 0.5f, 1, inst.slowMoCurve));
    }

    public static void StopAllEffects()
    {
        // Stopping coroutines mid-curve skips the curve's final reset, so it is done here; while
        // paused, resuming restores the time scale.
        inst.StopAllCoroutines();
        if (!GameManager.IsPaused)
            Time.timeScale = 1;
    }

    public static IEnumerator TimeCurve(float duration, float minSpeed = 0, float maxSpeed = 1, AnimationCurve slowCurve = null)
    {
        // A null curve falls back to slowMoCurve.
        if (slowCurve == null) slowCurve = inst.slowMoCurve;
        Debug.Log("Time curve started: " + minSpeed + "-" + maxSpeed + "/" + duration);
        float t = 0;
        while (t <= duration)
        {
            if (!GameManager.IsPaused)
            {
                // The curve value picks a point between the two speeds: from 0.5 to 1, a value of
                // 0.4 gives 0.7.
                Time.timeScale = Mathf.Lerp(minSpeed, maxSpeed, slowCurve.Evaluate(t / duration));
                // Progress uses unscaled time, so duration is in real seconds even while time is
                // slowed. While paused, progress stops and the scale is held at 0.
                t += Time.unscaledDeltaTime;
            }
            else
                Time.timeScale = 0;

            yield return new WaitForEndOfFrame();
        }

        // Normal speed is restored when the curve completes.
        Time.timeScale = 1;
    }
}
