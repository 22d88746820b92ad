using System.Collections.Generic;
using System.Linq;
using LORRITRO.CFG;
using LORRITRO.MobileInput;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A round of the level through the host's level scene, and the rules it rests on.
/// Rows are 2 apart from -1.5 down (the player stands 0.32 above a row); rows 0-5 have their gap at
/// x 0, row 6 at 0.48. Props and the fire wall are off unless a test is about them.
/// </summary>
public class RoundTests : GameTest
{
    static Player Player => GameManager.player;
    static TouchInputs Touch => Object.FindObjectOfType<TouchInputs>();

    void StartRound(bool props = false)
    {
        Analytics.events.Clear();
        Start(2);
        CFG.DebugCFG.SPAWN_PROPS = props;
        CFG.DebugCFG.ENABLE_FIREWALL = false;
        Do("frames 40");
    }

    static void Put(float x, float y) => Player.transform.position = new Vector3(x, y);

    static int Played(AudioSource source, string clip) => source.oneShots.Count(c => c.name == clip);

    /// <summary>From the gap of row 0 (x 0) the player falls six floors onto row 6's edge, which
    /// breaks: the frame the hole is counted.</summary>
    void FallFromRow0OntoRow6()
    {
        Put(0, -1.18f);
        for (int i = 0; i < 200 && CFG.Stats.data.HolesMade == 0; i++)
            Do("frames 1");
        Assert.Equal(1, CFG.Stats.data.HolesMade);
        Assert.Equal(6, GameManager.Score);
        Assert.Equal(-13.18f, Player.transform.position.y, 1);
    }

    static Vector3 ViewCentre => GameCamera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f));

    [Fact]
    public void EnteringTheLevelStartsARoundAndEachMarkFallenScoresAFloor()
    {
        StartRound();
        Assert.Equal(0, GameManager.Score);
        Assert.False(GameManager.IsPaused || GameManager.IsDead || GameManager.GameOver);
        Assert.Single(Analytics.events, e => e.name == "Level_Start");

        // Walking right off the first row: each row fallen is one floor.
        Do("axis 1", "frames 60", "axis 0", "frames 60");
        int floors = GameManager.Score;
        Assert.True(floors >= 1);
        Assert.Equal(floors, (int)((-1 - Player.transform.position.y) / GameManager.inst.descentHeight));
        Assert.Equal(floors, CFG.Stats.data.Floors);
        Assert.Equal(floors, Played(GameManager.SFX, "Descent"));

        // The pause page's retry enters the level again: a round from nothing.
        Do("tap PauseButton", "tap RetryButton", "frames 40");
        Assert.Equal(0, GameManager.Score);
        Assert.Equal(0, CFG.Stats.data.Floors);
        Assert.False(GameManager.IsPaused);
        Assert.Equal(2, Analytics.events.Count(e => e.name == "Level_Start"));
    }

    [Fact]
    public void AFloorCountsBelowEachMarkAndAtMostOnePerFrame()
    {
        StartRound();
        Assert.Equal(0, GameManager.Score);
        // On row 4 (-9.18) four marks lie above (-3, -5, -7, -9), not the fifth (-11).
        Put(-1.2f, -9.18f);
        for (int i = 1; i <= 4; i++)
        {
            Do("frames 1");
            Assert.Equal(i, GameManager.Score);
        }
        Do("frames 1");
        Assert.Equal(4, GameManager.Score);
    }

    [Fact]
    public void ASecondManagerLeavesTheRoundToTheFirst()
    {
        StartRound();
        var first = GameManager.inst;
        Object.Instantiate(first);
        Do("frames 2");
        Assert.Same(first, GameManager.inst);
        Assert.Single(Object.FindObjectsOfType<GameManager>());
        // Floors, descents and the long fall's break still count.
        FallFromRow0OntoRow6();
    }

    [Fact]
    public void PlatformsAppearBelowTheCameraAreReusedAndTakeTheBiomeOfTheirElevation()
    {
        StartRound(props: true);
        // Rows 0-2 in view, left and right, at the biome's authored offset (0).
        var rows = Object.FindObjectsOfType<PlatformGen>().Select(p => p.transform.position).ToArray();
        Assert.Equal(new[] { -5.5f, -5.5f, -3.5f, -3.5f, -1.5f, -1.5f }, rows.Select(r => r.y).OrderBy(y => y));
        Assert.All(rows, r => Assert.Equal(2.32f, Mathf.Abs(r.x), 2));

        var seen = new HashSet<PlatformGen>();
        bool wallBefore25 = false, wallAfter = false;
        while (GameManager.Score < 45)
        {
            Put(-1.2f, Player.transform.position.y - 2);
            Do("frames 20");
            var platforms = Object.FindObjectsOfType<PlatformGen>();
            seen.UnionWith(platforms);
            bool walls = Object.FindObjectsOfType<PropWall>().Any();
            wallBefore25 |= walls && GameManager.Score < 25;
            wallAfter |= walls;
            foreach (var p in platforms)
            {
                var tiles = p.GetComponentsInChildren<PlatformTile>();
                // A reused platform hands its old props back: only this row's props are on it.
                Assert.True(tiles.Sum(t => t.GetComponentsInChildren<PlatformProp>().Length) <= 2);
                // The biome starting at elevation 10 (y -21.5) dresses that row and those below.
                string sheet = p.transform.position.y <= -21.5f ? "Caves" : "Sewers";
                Assert.All(tiles, t => Assert.StartsWith(sheet, t.Sprite.sprite.name));
            }
        }
        // The oldest of maxPlatforms + 1 a side is moved down rather than a new one made.
        Assert.Equal(12, seen.Count);
        Assert.Equal("THE CAVES", AbilityManager.inst.abilityToast.GetComponentInChildren<Text>(true).text);
        Assert.Contains(ObjectPooler.instance.GetComponentsInChildren<PlatformProp>(true), p => !p.gameObject.activeSelf);
        // Obstacles (walls) only from floor 25.
        Assert.False(wallBefore25);
        Assert.True(wallAfter);
    }

    [Fact]
    public void PropsAreDrawnInProportionToTheirWeight()
    {
        StartRound();
        var biome = LevelContent.Biomes[0];
        var counts = biome.propData.ToDictionary(p => p, p => 0);
        const int draws = 12000;
        for (int i = 0; i < draws; i++)
            counts[biome.GetRandom()]++;
        foreach (var p in biome.propData)
            Assert.Equal(p.probability / biome.maxProbability, counts[p] / (double)draws, 0.02);
    }

    [Fact]
    public void TilesPastTheWellAreHiddenAndTheEndsCapped()
    {
        StartRound();
        foreach (var p in Object.FindObjectsOfType<PlatformGen>())
        {
            var tiles = p.GetComponentsInChildren<PlatformTile>(true);
            Assert.All(tiles, t => Assert.Equal(Mathf.Abs(t.transform.position.x) < 2.3f, t.gameObject.activeSelf));
            var shown = tiles.Where(t => t.gameObject.activeSelf).ToArray();
            Assert.Equal(6, shown.Length);
            Assert.Equal("SewersCapLeft", shown.First().Sprite.sprite.name);
            Assert.Equal("SewersCapRight", shown.Last().Sprite.sprite.name);
            Assert.All(shown.Skip(1).Take(4), t => Assert.StartsWith("SewersTile", t.Sprite.sprite.name));
        }
    }

    [Fact]
    public void APlatformWithItsOwnSheetTakesItBackAfterAnotherBiome()
    {
        StartRound();
        var p = Object.FindObjectsOfType<PlatformGen>().First();
        var (sewers, caves) = (LevelContent.Biomes[0].platformData, LevelContent.Biomes[1].platformData);
        // As a platform prefab that comes with its sheet.
        LevelContent.Field(p, "spriteSet", sewers);
        p.SetSheet(caves);
        p.SetSheet(sewers);
        p.RandomizePlatform(0);
        Assert.All(p.GetComponentsInChildren<PlatformTile>(), t => Assert.StartsWith("Sewers", t.Sprite.sprite.name));
    }

    [Fact]
    public void StoppingTheEffectsMidCurveRestoresTimeAndAFadeTakesItsTint()
    {
        StartRound();
        AbilityManager.ForceUsePowerup(3);
        Do("wait 1");
        Assert.True(Time.timeScale < 1);
        ScreenEffects.StopAllEffects();
        Do("frames 1");
        Assert.Equal(1, Time.timeScale);

        var fx = Object.FindObjectOfType<ScreenEffects>();
        fx.FadeScreen(Color.red, 1);
        Assert.Equal(Color.red, fx.tintPanel.color);
    }

    [Fact]
    public void ThePlayerMovesJumpsFiresIsStunnedByABulletAndBreaksThroughOnALongFall()
    {
        StartRound();
        var sfx = Player.GetComponent<AudioSource>();
        Do("axis -1", "frames 20");
        Assert.True(Player.Velocity.x < -2);
        Do("axis 0", "frames 20", "key Space");
        Assert.True(Player.Velocity.y > 0);
        Assert.Equal(1, Played(sfx, "PlayerJump"));
        Do("frames 40");

        // Facing left, a shot flies left from the "Bullets" pool and the recoil pushes right.
        Do("press Fire", "lift Fire");
        var bullet = EffectsPool.Get("Bullets").GetComponentsInChildren<Effect>().Single(e => e.gameObject.activeSelf);
        Assert.True(bullet.GetComponent<Rigidbody2D>().velocity.x < 0);
        Assert.True(Player.Velocity.x > 0);
        Assert.Equal(1, CFG.Stats.data.BulletsShot);

        // A bullet stuns: no control for stunDuration.
        Do("frames 30");
        EffectsPool.Get("Bullets").FireEffect(Player.transform.position + Vector3.right * 0.5f, Vector3.left * 8);
        Do("frames 3", "axis 1", "frames 20");
        Assert.Equal(0, Player.Velocity.x, 0.1);
        Do("frames 40");
        Assert.True(Player.Velocity.x > 2);
        Do("axis 0", "frames 30");

        // Six floors onto row 6 break it under him: its tiles there hide.
        FallFromRow0OntoRow6();
        Assert.Equal(1, Played(sfx, "PlayerHighLand"));
        Do("frames 30");
        var row6 = Object.FindObjectsOfType<PlatformGen>().Single(p => p.transform.position.y == -13.5f && p.transform.position.x < 0);
        Assert.DoesNotContain(row6.GetComponentsInChildren<PlatformTile>(), t => Mathf.Abs(t.transform.position.x) < 0.16f);
    }

    [Fact]
    public void AFallBreaksThePlatformOnlyBeyondTheBreakHeightLessBreakMod()
    {
        StartRound();
        var row2 = Object.FindObjectsOfType<PlatformGen>().Single(p => p.transform.position.y == -5.5f && p.transform.position.x < 0);
        // A fall of two floors onto row 2: under PlatformBreakHeight (4), it tilts the platform and
        // shakes the view.
        Put(-1.2f, -4.9f);
        Do("frames 12");
        Assert.NotEqual(0, ViewCentre.x, 3);
        Do("frames 30");
        Assert.Equal(0, CFG.Stats.data.HolesMade);
        Assert.NotEqual(Quaternion.identity, row2.transform.rotation);
        Assert.Equal(-5.18f, Player.transform.position.y, 1);

        // The same fall with BreakMod 3 (break beyond 1) breaks row 4 and counts a hole.
        Player.BreakMod = 3;
        Put(-1.2f, -8.9f);
        Do("frames 40");
        Assert.Equal(1, CFG.Stats.data.HolesMade);
        Assert.True(Player.transform.position.y < -9.5f);
    }

    [Fact]
    public void AFallTiltsAPlatformTiltedOnAnEarlierLanding()
    {
        // The start's landing tilts row 0; its platform comes back as row 6.
        StartRound();
        var row0 = Object.FindObjectsOfType<PlatformGen>().Single(p => p.transform.position.y == -1.5f && p.transform.position.x < 0);
        Assert.NotEqual(Quaternion.identity, row0.transform.rotation);
        for (int i = 0; i < 4; i++)
        {
            Put(-1.2f, Player.transform.position.y - 1.8f);
            Do("frames 20");
        }
        // Two floors onto row 6 tilt it.
        Put(-1.2f, -12.9f);
        Do("frames 40");
        Assert.Equal(-13.5f, row0.transform.position.y);
        Assert.NotEqual(Quaternion.identity, row0.transform.rotation);
    }

    [Fact]
    public void TouchControlsMoveJumpFireAndTiltAndTheAbilityButtonShowsWhileOneIsHeld()
    {
        StartRound();
        // Dpad: a drag within the dead zone is nothing; 0.45 of the radius is 0.45 of the speed,
        // and at half sensitivity takes twice the drag.
        float speed = CFG.PlayerCFG.speed;
        Do("dpad -5 0", "frames 20");
        Assert.Equal(0, Player.Velocity.x, 0.1);
        Do("dpad -45 0", "frames 20");
        Assert.Equal(-0.45f * speed, Player.Velocity.x, 1);
        GameManager.INPUT_SENSITIVITY = 0.5f;
        Do("lift Dpad", "dpad -90 0", "frames 20");
        Assert.Equal(-0.45f * speed, Player.Velocity.x, 1);
        Do("lift Dpad", "frames 20", "press Jump", "lift Jump", "frames 2");
        Assert.True(Player.Velocity.y > 0);
        Do("frames 40", "press Fire", "lift Fire");
        Assert.Equal(1, CFG.Stats.data.BulletsShot);

        // Tilt: 0.4 g is 0.4 of the stick, doubled.
        CFG.Settings.INPUT_MODE = ControlMode.Tilt;
        Do("tilt 0.4", "frames 20");
        Assert.Equal(0.8f * speed, Player.Velocity.x, 1);
        Do("tilt 0.05", "frames 20");
        Assert.Equal(0, Player.Velocity.x, 0.1);

        // The third tag grants an ability and shows its button; using it counts one special.
        var ability = Touch.abilityButton.gameObject;
        Assert.False(ability.activeSelf);
        for (int i = 0; i < 3; i++)
            GameManager.ItemCollected(null);
        Assert.True(ability.activeSelf);
        AbilityManager.inst.ActiveAbility = 2;
        Do("press Ability", "lift Ability", "wait 1.1");
        Assert.Equal(1, CFG.Stats.data.SpecialsUsed);
        Assert.False(ability.activeSelf);
    }

    [Fact]
    public void SwipesJumpMoveUseTheAbilityAndATapFires()
    {
        StartRound();
        CFG.Settings.INPUT_MODE = ControlMode.Swipe;
        Do("swipe 0 100", "frames 2");
        Assert.True(Player.Velocity.y > 0);
        // Left and right keep moving; a diagonal matches no direction and changes nothing.
        Do("frames 40", "swipe -100 0", "frames 15");
        Assert.True(Player.Velocity.x < -2);
        Do("swipe 100 100", "frames 5");
        Assert.True(Player.Velocity.x < -2);
        Do("swipe 100 0", "frames 20");
        Assert.True(Player.Velocity.x > 2);
        Do("swipe 2 0");
        Assert.Equal(1, CFG.Stats.data.BulletsShot);
        AbilityManager.HasAbility = true;
        AbilityManager.inst.ActiveAbility = 2;
        Do("swipe 0 -100");
        Assert.False(AbilityManager.HasAbility);
        Assert.Equal(1, CFG.Stats.data.SpecialsUsed);
    }

    [Fact]
    public void PauseStopsTimeAndResumeRunsItAfterTheCountdown()
    {
        StartRound();
        var jump = Touch.jumpButton.gameObject;
        var overlay = Object.FindObjectOfType<ScreenEffects>().ResumeOverlay;
        var pause = Object.FindObjectOfType<PauseGUI>();
        Do("tap PauseButton", "frames 5");
        Assert.True(GameManager.IsPaused);
        Assert.Equal(0, Time.timeScale);
        Assert.False(jump.activeSelf);

        Do("tap ResumeButton", "wait 2.9");
        Assert.True(GameManager.IsPaused);
        Assert.True(overlay.activeSelf);
        Do("wait 0.2");
        Assert.False(GameManager.IsPaused);
        Assert.Equal(1, Time.timeScale);
        Assert.False(overlay.activeSelf);
        Assert.True(jump.activeSelf);

        // Score and ability icon follow the round.
        GameManager.Score = 7;
        AbilityManager.HasAbility = true;
        Do("frames 1");
        Assert.Equal("7", pause.scoreText.text);
        Assert.Same(AbilityManager.AbilitySprite, pause.abilityImg.sprite);

        Do("tap PauseButton", "tap HomeButton", "frames 5");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void ADeadPlayerCannotPauseAndARetryResumesAfterTheCountdown()
    {
        StartRound();
        var jump = Touch.jumpButton.gameObject;
        Player.Kill();
        Do("frames 1", "tap PauseButton", "frames 1");
        Assert.False(GameManager.IsPaused);
        Assert.Equal(1, Time.timeScale);
        Assert.False(jump.activeSelf);

        Do("wait 1.5");
        GameManager.Retry();
        Do("wait 1.2");
        Assert.True(GameManager.IsPaused);
        Assert.False(Player.IsDead);
        Do("wait 3");
        Assert.False(GameManager.IsPaused);
        Assert.Equal(1, Time.timeScale);
        Assert.True(jump.activeSelf);
    }

    [Fact]
    public void AfterARetryOnlyTheNewControlsAndHudAnswerTagsAndAbilities()
    {
        StartRound();
        Do("tap PauseButton", "tap RetryButton", "frames 40");
        int from = Log.Length;
        for (int i = 0; i < 3; i++)
            GameManager.ItemCollected(null);
        AbilityManager.inst.ActiveAbility = 2;
        Do("press Ability", "lift Ability", "wait 1.1");
        var log = Log.Substring(from);
        Assert.Single(log.Split('\n'), l => l.Contains("used ability"));
        Assert.DoesNotContain("Error", log);
        Assert.False(Touch.abilityButton.gameObject.activeSelf);
    }

    [Fact]
    public void TheCameraFollowsShakesOnImpactTimeCurvesRestoreTimeAndATouchReachesATag()
    {
        StartRound();
        var cam = GameCamera.main.transform;
        Do("frames 120");
        Assert.Equal(Player.transform.position.y, cam.position.y, 1);
        Assert.Equal(0, cam.position.x);

        // The long fall's landing shakes the view (its projection) and its impact curve runs time
        // from 0 back to 1.
        FallFromRow0OntoRow6();
        Assert.True(Time.timeScale < 0.2f);
        Assert.True(((Vector2)(ViewCentre - cam.position)).magnitude > 0.01f);
        Do("wait 0.5");
        Assert.Equal(1, Time.timeScale);
        Put(-1.2f, -1.18f);

        // Bullet time holds the time scale between 0.5 and 1 for its duration, then restores it.
        AbilityManager.ForceUsePowerup(3);
        Do("wait 1");
        Assert.InRange(Time.timeScale, 0.5f, 0.99f);
        Do("wait 4");
        Assert.Equal(1, Time.timeScale);

        // A touch on the camera texture reaches the tag under it.
        var enemy = LevelContent.Biomes[0].propData.First(p => p.name == "Enemy").prop.GetComponent<Enemy>();
        Object.Instantiate(enemy.deathSpawnObject, cam.position + new Vector3(1, 1, 10), Quaternion.identity).name = "TouchedTag";
        Do("touch TouchedTag");
        Assert.Contains("Tag Touched!", Log);
    }
}
