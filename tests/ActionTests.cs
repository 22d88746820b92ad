/*
 * Drives the level that scene 2 builds through the GameTest host's Do commands (frames, waits,
 * held or tapped input, debug GUI clicks, taps and touches) and checks enemies, props, abilities,
 * the fire wall and the companion. Each test first calls Level, which sets the debug toggles
 * before the scene loads. Place and PlaceEnemy put pooled prefabs on the tile nearest a point
 * given relative to the player. The assertions read back animator state names, AudioSource
 * one-shot lists, CFG stats, AbilityManager counters and recorded Analytics events.
 */
using System.Collections.Generic;
using System.Linq;
using LORRITRO.CFG;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Xunit;

/// <summary>Enemies, barrels, walls and loose props, tags and abilities, the fire wall and the companion
/// in the level the host builds.</summary>
public class ActionTests : GameTest
{
    /// <summary>
    /// Player and At read GameManager.player on every use, so after a reload or a retry they follow
    /// the current player, not one captured earlier.
    /// </summary>
    static Player Player => GameManager.player;
    static Vector3 At => Player.transform.position;
    /// <summary>
    /// An enemy's dropped tag is its prefab's deathSpawnObject; spawning that prefab directly hands
    /// the player tags without a kill.
    /// </summary>
    static GameObject TagPrefab => Prefab("Enemy").GetComponent<Enemy>().deathSpawnObject;
    /// <summary>
    /// The true argument lets GetComponentInChildren find the Text even while the toast's object is
    /// inactive.
    /// </summary>
    static string Toast => AbilityManager.inst.abilityToast.GetComponentInChildren<Text>(true).text;
    /// <summary>
    /// Indexed like ForceUsePowerup and ActiveAbility: 0 is Drill and 7 is Nades, and the
    /// Ability_Used events are expected in this order.
    /// </summary>
    static readonly string[] AbilityNames = { "Drill", "Boots", "Freeze", "BulletTime", "SpeedUp", "Clear", "Pod", "Nades" };

    /// <summary>The level, after the given frames, with no props but those a test places, and the
    /// fire wall still unless asked (the debug overlay's toggles).</summary>
    void Level(bool fireWall = false, int frames = 60)
    {
        Start();
        Do("frames 30");
        // The toggles are set after the first 30 frames and before scene 2 loads, so the level
        // built there is the one that sees them.
        CFG.DebugCFG.SPAWN_PROPS = false;
        CFG.DebugCFG.ENABLE_FIREWALL = fireWall;
        Do("scene 2", "frames " + frames);
    }

    /// <summary>
    /// First throws if the first biome has no prop of that name, failing the test at once.
    /// </summary>
    static GameObject Prefab(string name) => LevelContent.Biomes[0].propData.First(p => p.name == name).prop.gameObject;

    /// <summary>Spawns the biome's prop as PlatformGen does, as a child of the tile nearest (x, y), 0.1
    /// above it; above its platform's collider (which does not tilt here) should the player's landing
    /// have tilted the tiles.</summary>
    static GameObject Place(string name, float x, float y)
    {
        // Nearest by squared distance in x and y, since the Vector2 casts drop z; with no tiles at
        // all, First throws.
        var tile = Object.FindObjectsOfType<PlatformTile>().OrderBy(t => ((Vector2)t.transform.position - new Vector2(x, y)).sqrMagnitude).First().transform;
        // x comes from the tile but y from its PlatformGen, so a tilted tile does not change the
        // height: a platform at y -2 gives a prop at -1.9.
        var at = new Vector3(tile.position.x, tile.GetComponentInParent<PlatformGen>().transform.position.y + 0.1f);
        // As the tile's child, the prop moves with its tile.
        return (GameObject)ObjectPooler.SpawnObject(Prefab(name), at, Quaternion.identity, tile);
    }

    /// <summary>An enemy on the tile dx from the player, rows down, facing the player or away.</summary>
    static Enemy PlaceEnemy(float dx, int rows, bool facingPlayer)
    {
        // Rows are 2 apart and the player's own row is 0.32 below its position: with the player at
        // y 0, rows 1 gives -2.32.
        var enemy = Place("Enemy", At.x + dx, At.y - 0.32f - 2 * rows).GetComponent<Enemy>();
        // Scale x 1 faces right and -1 faces left: at dx 1.8 facing the player gives -1, at dx
        // -1.8 facing it gives 1, and facing away flips each.
        enemy.transform.localScale = new Vector3(facingPlayer == dx > 0 ? -1 : 1, 1, 1);
        return enemy;
    }

    /// <summary>
    /// The clips played as one-shots on the component's AudioSource; any entry on a gun or knife
    /// means it fired or stabbed.
    /// </summary>
    static List<AudioClip> Sounds(Component c) => c.GetComponent<AudioSource>().oneShots;

    [Fact]
    public void EnemyShootsThePlayerAndDiesOfTwoBullets()
    {
        Level();
        // On the player's row 1.8 to the right, facing it: within sight and beyond the one-unit
        // knife reach.
        var enemy = PlaceEnemy(1.8f, 0, true);
        Do("frames 20");
        Assert.NotEmpty(Sounds(enemy.myGun));

        Do("press Fire", "wait 1", "lift Fire", "frames 5");
        Assert.Equal("death.by_shot", enemy.GetComponent<Animator>().state);
        Assert.Equal(1, CFG.Stats.data.EnemiesKilled);
        Assert.NotNull(GameObject.Find("Angel(Clone)") ?? GameObject.Find("Devil(Clone)"));
        // Its tag comes to the player; the body goes back to the pool.
        Do("wait 3");
        Assert.Equal(1, AbilityManager.Tags);
        Assert.False(enemy.gameObject.activeSelf);
    }

    [Fact]
    public void AKilledEnemysSpiritGoesBackToThePoolAfterTenSeconds()
    {
        Level();
        PlaceEnemy(1.8f, 0, false).Kill();
        var spirit = GameObject.Find("Angel(Clone)") ?? GameObject.Find("Devil(Clone)");
        // Still active at 9.5 seconds and gone at 10.5, which brackets the ten-second lifetime.
        Do("wait 9.5");
        Assert.True(spirit.activeSelf);
        Do("wait 1");
        Assert.False(spirit.activeSelf);
        Assert.DoesNotContain("Exception", Log);
    }

    [Fact]
    public void EnemySeesAtItsHeightWhenFacingAndStabsWithinOneUnit()
    {
        Level();
        // One faces away on the player's row and one faces it a row below; neither may shoot
        // within 20 frames.
        var away = PlaceEnemy(1.8f, 0, false);
        var below = PlaceEnemy(1.8f, 1, true);
        Do("frames 20");
        Assert.Empty(Sounds(away.myGun));
        Assert.Empty(Sounds(below.myGun));

        // Flipped to scale -1, the first now faces the player and shoots; the one at 0.6 is within
        // a unit, so it stabs and never shoots; the one below stays silent.
        away.transform.localScale = new Vector3(-1, 1, 1);
        var near = PlaceEnemy(0.6f, 0, true);
        Do("frames 20");
        Assert.NotEmpty(Sounds(away.myGun));
        Assert.Empty(Sounds(away.myKnife));
        Assert.NotEmpty(Sounds(near.myKnife));
        Assert.Empty(Sounds(near.myGun));
        Assert.Empty(Sounds(below.myGun));
    }

    [Fact]
    public void OnlyBulletKillsCountAndABarrelUnderADestroyerGoesSilently()
    {
        Level();
        PlaceEnemy(1.8f, 0, false);
        Do("press Fire", "wait 1", "lift Fire");
        Assert.Equal(1, CFG.Stats.data.EnemiesKilled);

        // The drill's bit breaks through the row below, onto an enemy and a barrel.
        var drilled = PlaceEnemy(0, 1, true);
        // 4.32 below is two rows down, under the enemy drilled one row down; index 0 is the drill.
        var barrel = Place("Barrel", At.x, At.y - 4.32f);
        AbilityManager.ForceUsePowerup(0);
        Do("wait 1.5");
        // The drilled enemy ends in the same death state as a shot one, yet EnemiesKilled stays 1,
        // BarrelsExploded 0, and no explosion sound plays.
        Assert.Equal("death.by_shot", drilled.GetComponent<Animator>().state);
        Assert.Equal(1, CFG.Stats.data.EnemiesKilled);
        // A destroyed object compares equal to null, so this checks that the barrel was destroyed.
        Assert.True(barrel == null);
        Assert.Equal(0, CFG.Stats.data.BarrelsExploded);
        Assert.DoesNotContain(CFG.Sounds.BarrelExplode, Sounds(GameManager.SFX));
    }

    [Fact]
    public void ReenabledEnemyComesBackArmedWithFullHealthOnItsTile()
    {
        Level();
        var enemy = PlaceEnemy(1.8f, 0, false);
        var (tile, at) = (enemy.transform.parent, enemy.transform.position);
        // Counted before the kill, so the re-enabled enemy must bring ActiveEnemies back to the
        // same number.
        int active = Enemy.ActiveEnemies;
        enemy.Kill();
        Do("wait 3.5");
        Assert.False(enemy.gameObject.activeSelf);

        // Respawned where it was, as the pool does, still falling from its death.
        enemy.transform.SetParent(tile);
        enemy.transform.position = at;
        enemy.gameObject.SetActive(true);
        Do("frames 30");
        Assert.Equal(2, enemy.health);
        Assert.True(enemy.myGun.gameObject.activeInHierarchy && enemy.myKnife.gameObject.activeInHierarchy);
        // Still one gun and one knife.
        Assert.Equal(2, enemy.GetComponentsInChildren<PlayerWeapon>(true).Length);
        Assert.Equal(active, Enemy.ActiveEnemies);
        // To 2 decimals, the enemy ends at its tile's height rather than falling through.
        Assert.Equal(at.y, enemy.transform.position.y, 2);
        Assert.DoesNotContain("Exception", Log);
    }

    [Fact]
    public void ShotBarrelExplodesWallBreaksAndLoosePropFallsOffItsPlatform()
    {
        Level();
        // Fire is pressed here and lifted only after the wall checks, so the held fire hits the
        // barrel and then the wall placed on the same spot.
        var barrel = Place("Barrel", At.x + 1.8f, At.y - 0.32f);
        var at = barrel.transform.position;
        Do("press Fire", "frames 30");
        Assert.True(barrel == null);
        Assert.Equal(1, CFG.Stats.data.BarrelsExploded);
        Assert.Contains(CFG.Sounds.BarrelExplode, Sounds(GameManager.SFX));
        // The explosion effect must sit at the barrel's old position, within Vector3 ==, whose
        // squared-distance bound allows about 1e-5, and be in explosions.enter.
        Assert.Contains(Object.FindObjectsOfType<Effect>(), e => e.transform.position == at && e.GetComponent<Animator>().state == "explosions.enter");

        var wall = Place("Wall", At.x + 1.8f, At.y - 0.32f);
        Do("wait 1");
        // After a second of shots the wall's animation is at 0.99 and its collider is off, so it
        // no longer blocks.
        Assert.Equal(0.99f, wall.GetComponent<Animator>().stateTime);
        Assert.False(wall.GetComponent<Collider2D>().enabled);
        Do("lift Fire");

        // A crate on the last tile of the player's platform, pushed along by the player walking slowly.
        var edge = Object.FindObjectsOfType<PlatformTile>().Where(t => Mathf.Abs(t.transform.position.y - At.y) < 0.8f && t.transform.position.x < 0)
            .Max(t => t.transform.position.x);
        var crate = Place("Crate", edge, At.y - 0.32f);
        float x = crate.transform.position.x;
        // Axis 0.1 walks slowly; the loop steps one frame at a time until the crate's x changes,
        // at most 300 frames, rather than waiting a fixed count.
        Do("axis 0.1");
        for (int i = 0; i < 300 && crate.transform.position.x == x; i++)
            Do("frames 1");
        // Still there when first pushed, gone three seconds later.
        Assert.False(crate == null);
        Do("wait 3");
        Assert.True(crate == null);
    }

    [Fact]
    public void ALoosePropWhoseFloorLiesJustBelowItsPivotStaysWhenPushed()
    {
        Level();
        var crate = Place("Crate", At.x + 0.64f, At.y - 0.32f);
        // The tile's top 0.04 below the crate's pivot.
        crate.transform.position += Vector3.up * 0.1f;
        float x = crate.transform.position.x;
        Do("axis 0.1");
        // crate != null also ends the loop if the crate is destroyed, which the next assertions
        // report.
        for (int i = 0; i < 300 && crate != null && crate.transform.position.x == x; i++)
            Do("frames 1");
        Do("frames 5");
        Assert.False(crate == null);
        // It survived the push and moved, so the floor just below its pivot held it.
        Assert.NotEqual(x, crate.transform.position.x);
    }

    [Fact]
    public void ThreeTagsGiveAnAbilityThatDUsesUntilItEnds()
    {
        Level();
        for (int i = 0; i < 3; i++)
            ObjectPooler.SpawnObject(TagPrefab, At + new Vector3(0.3f * i, 1), Quaternion.identity);
        Do("wait 2");
        Assert.True(AbilityManager.HasAbility);
        Assert.Equal(0, AbilityManager.Tags);

        Do("wait 1");
        int ability = AbilityManager.inst.ActiveAbility;
        // Events are cleared so that Single sees only the use by D; it throws on none or on more
        // than one.
        Analytics.events.Clear();
        Do("key D");
        Assert.False(AbilityManager.HasAbility);
        Assert.Equal(AbilityNames[ability], Analytics.events.Single(e => e.name == "Ability_Used").data["ability_name"]);
        Do("wait 12");
        AssertAbilitiesEnded();
    }

    /// <summary>
    /// One check per ability's mark: no parent (drill, pod), BreakMod 0 (boots), SpeedMod 1 and tag
    /// Player (speed-up), grenades off (nades), timeScale 1 (bullet time).
    /// </summary>
    static void AssertAbilitiesEnded()
    {
        Assert.Null(Player.transform.parent);
        Assert.Equal(0, Player.BreakMod);
        Assert.Equal(1, Player.SpeedMod);
        Assert.True(Player.CompareTag("Player"));
        Assert.False(Player.enableGrenades);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void EachAbilityToastsActsAndEnds()
    {
        Level();
        var a = CFG.AbilityCFG;
        var effects = Object.FindObjectOfType<ScreenEffects>().GetComponent<Animator>();
        Enemy enemy = null;
        GameObject barrel = null;
        // toasts, durations and acting are indexed by ability in AbilityNames order; the pod's
        // time adds its escape delay.
        var toasts = new[] { a.DrillToast, a.ArmorToast, a.FreezeToast, a.BulletTimeToast, a.SpeedBootsToast, a.ClearToast, a.PodToast, a.NadesToast };
        var durations = new[] { a.DrillDuration, a.BootsDuration, a.FreezeDuration, a.BullettimeDuration, a.SpeedUpDuration, a.ClearDuration, a.PodDuration + a.PodEscapeDelay, a.NadeDuration };
        var acting = new System.Func<bool>[] {
            () => Player.transform.parent.name == "Drill(Clone)",
            () => Player.BreakMod == a.BootsBreakMod && effects.state == "SE_BootsIn",
            () => effects.state == "SE_FreezeIn",
            () => Time.timeScale < 1,
            () => Player.SpeedMod == 1 + a.SpeedUpMod && Player.CompareTag("bullet"),
            () => barrel == null && enemy.GetComponent<Animator>().state == "death.by_shot",
            () => Player.transform.parent.name == "Pod(Clone)",
            () => Player.enableGrenades,
        };
        Analytics.events.Clear();
        for (int i = 0; i < 8; i++)
        {
            // For Clear (5), an enemy a row below on the left and a barrel a row below on the
            // right are placed a frame before the use, so its check has targets.
            if (i == 5)
            {
                enemy = PlaceEnemy(-1.8f, 1, false);
                barrel = Place("Barrel", At.x + 1.5f, At.y - 2.32f);
                Do("frames 1");
            }
            AbilityManager.ForceUsePowerup(i);
            // Half a second in, the toast and the effect are checked; one second past the
            // duration, every effect must be gone.
            Do("wait 0.5");
            Assert.Equal(toasts[i], Toast);
            Assert.True(acting[i](), "ability " + i);
            Do("wait " + (durations[i] + 1));
            AssertAbilitiesEnded();
        }
        // Exactly one Ability_Used event per ability, in index order.
        Assert.Equal(AbilityNames, Analytics.events.Where(e => e.name == "Ability_Used").Select(e => (string)e.data["ability_name"]));
        Assert.DoesNotContain("Exception", Log);
    }

    [Fact]
    public void EveryThirdTagGivesAnAbilityAlsoAfterAReload()
    {
        Level();
        Analytics.events.Clear();
        // With no ability held, UsePowerup records no event.
        AbilityManager.UsePowerup();
        Assert.Empty(Analytics.events);
        for (int round = 0; round < 2; round++)
        {
            // Each ItemCollected(null) adds a tag: two leave Tags at 2 with no ability, and the
            // third grants one and resets the count to 0.
            GameManager.ItemCollected(null);
            GameManager.ItemCollected(null);
            Assert.False(AbilityManager.HasAbility);
            Assert.Equal(2, AbilityManager.Tags);
            GameManager.ItemCollected(null);
            Assert.True(AbilityManager.HasAbility);
            Assert.Equal(0, AbilityManager.Tags);
            AbilityManager.UsePowerup();
            Assert.False(AbilityManager.HasAbility);
            // R reloads the level: the old manager's listener goes with it.
            Do("key R", "frames 5");
        }
    }

    [Fact]
    public void AnAbilityEarnedRightAfterUsingOneIsKept()
    {
        Level();
        for (int i = 0; i < 3; i++)
            GameManager.ItemCollected(null);
        // Boots (1) is set active and used, then three more tags come at once; 1.5 seconds later
        // the new ability must still be held.
        AbilityManager.inst.ActiveAbility = 1;
        AbilityManager.UsePowerup();
        for (int i = 0; i < 3; i++)
            GameManager.ItemCollected(null);
        Do("wait 1.5");
        Assert.True(AbilityManager.HasAbility);
    }

    [Fact]
    public void SpinPicksEveryAbilityIndexAndNoOther()
    {
        Level();
        var seen = new HashSet<int>();
        // ActiveAbility is sampled each frame for 600 frames; the set must equal 0..7 exactly, so
        // a missing index or any other value fails.
        AbilityManager.RandomAbilitySpin(10);
        for (int i = 0; i < 600; i++)
        {
            Do("frames 1");
            seen.Add(AbilityManager.inst.ActiveAbility);
        }
        Assert.Equal(Enumerable.Range(0, 8), seen.OrderBy(i => i));
    }

    [Fact]
    public void FireWallChasesAfterItsGraceAndBurnsThePlayer()
    {
        Level(true);
        var wall = Object.FindObjectOfType<FireWall>().transform;
        var fw = CFG.FirewallCFG;
        // After the grace plus a second, the wall sits maxDistance above the player, to 2
        // decimals: player at -0.5 and maxDistance 6 give 5.5.
        Do("wait " + (fw.startingGracePeriod + 1));
        Assert.Equal(At.y + fw.maxDistance, wall.position.y, 2);

        // Two floors down (the debug overlay's buttons), it comes down on the player.
        Do("gui V" + CFG.VersionNumber, "gui Cheats|Controls", "gui Down 1 Platform", "wait 1", "gui Down 1 Platform", "wait 1");
        // Each platform descended scores one, so two give 2.
        Assert.Equal(2, GameManager.Score);
        float y = wall.position.y;
        Do("wait 1");
        Assert.True(wall.position.y < y);
        // Seven seconds after it starts down the player is dead, and the burn sound played on the
        // wall's own AudioSource.
        Do("wait 6");
        Assert.True(Player.IsDead);
        Assert.Contains(CFG.Sounds.FirewallBurn, Sounds(wall));
    }

    [Fact]
    public void FireWallKeepsWithinMaxDistanceAndHoldsWhileFrozen()
    {
        Level(true);
        var wall = Object.FindObjectOfType<FireWall>();
        var fw = CFG.FirewallCFG;
        // With graceFloors at 0, the wall starts moving once the timed grace ends.
        fw.graceFloors = 0;
        Do("wait " + fw.startingGracePeriod);

        // Frozen, it holds; the freeze over, it accelerates.
        float y = wall.transform.position.y;
        wall.Freeze(2);
        Do("wait 1.9");
        // Unchanged at 1.9 seconds into a 2-second freeze.
        Assert.Equal(y, wall.transform.position.y);
        Do("wait 0.1", "wait 1");
        float first = y - wall.transform.position.y;
        Do("wait 1");
        // The next second's drop exceeds the first second's, which must be above zero: drops of
        // 0.5 then 0.8 pass, 0.5 then 0.5 fail.
        Assert.True(y - wall.transform.position.y - first > first && first > 0);

        // Never farther than maxDistance above the player.
        Player.transform.position += Vector3.down * 4;
        Do("frames 2");
        Assert.Equal(At.y + fw.maxDistance, wall.transform.position.y, 1);
    }

    [Fact]
    public void CompanionComesHoversBobsAndFetchesATouchedTag()
    {
        // At 50 frames the companion has no child; 20 frames later it has exactly one, the sprite,
        // or Single throws.
        Level(false, 50);
        var companion = Object.FindObjectOfType<Companion>().transform;
        Assert.Equal(0, companion.childCount);
        Do("frames 20");
        var sprite = companion.Cast<Transform>().Single();
        Do("wait 3");
        var offset = companion.position - At;
        // Within 0.3 to 1.1 of the player on either side, and up to 1.1 above it.
        Assert.InRange(Mathf.Abs(offset.x), 0.3f, 1.1f);
        Assert.InRange(offset.y, 0, 1.1f);
        float bob = sprite.localPosition.y;
        Do("frames 3");
        // The sprite's local y changes within three frames: the bob.
        Assert.NotEqual(bob, sprite.localPosition.y);

        Fetch(companion);
    }

    /// <summary>Touches a tag held under the platform below the player; the companion carries it back
    /// to the player, where it is collected.</summary>
    void Fetch(Transform companion)
    {
        var tag = ((GameObject)ObjectPooler.SpawnObject(TagPrefab, At + Vector3.down * 2.7f, Quaternion.identity)).transform;
        Do("frames 10", "touch Tag(Clone)");
        bool carried = false;
        // Steps until the tag is gone, at most 300 frames, noting whether it was ever parented to
        // the companion on the way.
        for (int i = 0; i < 300 && tag != null; i++)
        {
            Do("frames 1");
            carried |= tag != null && tag.parent == companion;
        }
        Assert.True(carried);
        Assert.Equal(1, AbilityManager.Tags);
        // After delivery the companion is within 1.5 of the player.
        Assert.True(Vector3.Distance(companion.position, At) < 1.5f);
    }

    [Fact]
    public void FetchAfterARetryComesBackToTheNewPlayer()
    {
        Level();
        Do("wait 2");
        // After the kill, the ad and resume buttons bring the player back; Fetch reads
        // GameManager.player again, so it checks against the player after the retry.
        Player.Kill();
        Do("wait 3", "tap AdButton", "wait 2", "tap ResumeButton", "wait 4");
        Assert.False(Player.IsDead);
        Fetch(Object.FindObjectOfType<Companion>().transform);
    }
}
