// The round-side configs of the CFG asset: plain numbers that let a round be played. World units:
// the camera shows 4 x 8, platform rows are 2 apart, one floor is one row.
using UnityEngine;
using LORRITRO.CFG;

public static class LevelConfig
{
    /// <summary>Fills the player, enemy, fire wall, game, ability and effects configs; builds the
    /// level prefabs first, since the ability config holds the drill and the pod.</summary>
    public static void Fill(CFG cfg)
    {
        // Build reassigns every LevelContent prefab, so DrillPrefab and PodPrefab below take the
        // freshly built objects; without this call they would read whatever Drill and Pod last
        // held, which is null on a first run.
        LevelContent.Build();

        // Player weapon values: a 0.25 fire delay, knockback 8 and recoil 0.02; the movement
        // fields after it are set for the player only.
        Physics(cfg.playerPhysics, 0.25f, 8, 0.02f);
        cfg.playerPhysics.speed = 2.5f;
        cfg.playerPhysics.accelSpeed = 25;
        cfg.playerPhysics.maxSpeed = 3;
        cfg.playerPhysics.MovePhysForce = 12;
        cfg.playerPhysics.JumpForce = 1;
        cfg.playerPhysics.PlatformBreakHeight = 4;
        // The enemy gets only the values Physics sets (fire delay 1.2, knockback 6, recoil 0.01),
        // so its speed and jump fields keep whatever the asset already held.
        Physics(cfg.enemyPhysics, 1.2f, 6, 0.01f);

        var fw = cfg.firewallCFG;
        fw.speed = 0.5f;
        fw.accelSpeed = 0.2f;
        fw.maxSpeed = 2.5f;
        fw.maxDistance = 6;
        fw.startingGracePeriod = 5;
        fw.graceFloors = 2;
        fw.ImpactEffectDuration = 1;

        cfg.gameCFG.MaxRetrys = 3;
        cfg.gameCFG.MinShake_FallDist = 1;
        cfg.gameCFG.EnemyScreenBounds = 2;
        cfg.gameCFG.PlatformHeight = 2;

        // Icon i is built from name i, so the icon order follows this list: icons[6] is the sprite
        // named "PodIcon".
        string[] abilities = { "Drill", "Boots", "Freeze", "BulletTime", "SpeedUp", "Clear", "Pod", "Nades" };
        var icons = new Sprite[abilities.Length];
        for (int i = 0; i < icons.Length; i++)
            icons[i] = Content.BlankSprite(abilities[i] + "Icon");
        // A new AbilityCFG replaces the asset's, so any field not listed here falls back to the
        // type's default, not the asset's earlier value.
        cfg.abilityCFG = new AbilityCFG {
            DrillDuration = 3, PodDuration = 4, BootsDuration = 8, BootsBreakMod = 3, FreezeDuration = 5,
            BullettimeDuration = 4, SpeedUpDuration = 5, SpeedUpMod = 0.5f, ClearDuration = 1, ClearImpactDuration = 0.5f,
            AbilityToastDuration = 2, AbilitySoundDelay = 0.25f, SpinnerDuration = 1, PodEscapeDelay = 0.5f, NadeDuration = 6,
            AbilityIcons = icons, DrillPrefab = LevelContent.Drill, PodPrefab = LevelContent.Pod,
            AbilityUsed = Content.Clip("AbilityUsed"),
            DrillToast = "DRILL!", ArmorToast = "LEAD BOOTS!", FreezeToast = "FREEZE!", BulletTimeToast = "BULLET TIME!",
            SpeedBootsToast = "SPEED UP!", ClearToast = "CLEAR SCREEN!", PodToast = "SAFE POD!", NadesToast = "SKULL NADES!",
            DrillActivate = Content.Clip("DrillActivate"), ArmorActivate = Content.Clip("ArmorActivate"),
            FreezeActivate = Content.Clip("FreezeActivate"), SpeedBootsActivate = Content.Clip("SpeedBootsActivate"),
            ClearActivate = Content.Clip("ClearActivate"), PodActivate = Content.Clip("PodActivate"),
            NadesActivate = Content.Clip("NadesActivate"),
        };

        // AnimationCurve.Linear(0, 0, 1, 1) maps each value in 0..1 to itself, so the break effect
        // runs evenly over its 0.3 seconds.
        cfg.effectsCFG = new CFG.EffectsConfig {
            PlatformBreakEffectCurve = AnimationCurve.Linear(0, 0, 1, 1), PlatformBreakEffectDuration = 0.3f,
            LongShakeMagnitude = 0.08f, LongShakeDuration = 0.3f, ShortShakeMagnitude = 0.03f, ShortShakeDuration = 0.15f,
        };
    }

    /// <summary>
    /// Player and enemy both share this config type; every call sets gravity to 18.
    /// </summary>
    static void Physics(PlayerCFG p, float fireDelay, float knockback, float recoil)
    {
        p.Gravity = 18;
        p.FireDelay = fireDelay;
        p.KnockbackForce = knockback;
        p.recoilForce = recoil;
    }
}
