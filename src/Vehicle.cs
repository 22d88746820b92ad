/*
 * Ejects the child Player after a delay and plays an exit animation. LeavePod and LeaveDrill start
 * the delayed coroutine and only then set exitAnim; this order works because the coroutine reads
 * exitAnim after it resumes from its wait. On resume, if a Player child exists it is told to
 * leave, then the animation plays, the breaker object is disabled and the particles stop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Vehicle : MonoBehaviour {
    public float leaveDelay;
    Animator anim;
    Player myPlayer;
    string exitAnim;

    public Collider2D breaker;
    Rigidbody2D body;
    ParticleSystem particles;

    public string podExitAnim,
                    drillExitAnim;

    void Start() {
        anim = GetComponentInChildren<Animator>();
        body = GetComponentInChildren<Rigidbody2D>();
        particles = GetComponentInChildren<ParticleSystem>();
    }

    public void LeaveVehicle() {
        StartCoroutine(_LeaveVehicle(leaveDelay));
    }

    public void LeavePod() {
        LeaveVehicle();
        exitAnim = podExitAnim;
    }

    public void LeaveDrill() {
        LeaveVehicle();
        // Uses a fixed animator state name rather than a field.
        exitAnim = "Other.pc_PowerDrill_break";
    }

    // hacky!
    public IEnumerator _LeaveVehicle(float delay) {
        yield return new WaitForSeconds(delay);

        // The Player is looked up only after the delay, so nothing happens if none is a child by
        // then.
        myPlayer = transform.GetComponentInChildren<Player>();
        if(myPlayer != null) {
            myPlayer.LeaveVehicle();
            myPlayer = null;

            if (exitAnim != string.Empty) {
              anim.Play(exitAnim);
            }

            if (breaker != null) {
                breaker.gameObject.SetActive(false);
            }

            if (particles != null) {
                particles.Stop();
            }
        }
    }
}
