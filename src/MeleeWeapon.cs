/*
 * Melee firing step: effects, recoil, optional animation and sound, with no projectile or shot
 * count.
 */
using UnityEngine;

public class MeleeWeapon : PlayerWeapon {
    protected override void DoFire() {
      EnableEffects(true);
      ApplyRecoil(RECOIL_FORCE);
      if (attackAnimation != string.Empty) {
          animator.Play(attackAnimation);
      }

      sfx.PlayOneShot(fireSound);
    }
}
