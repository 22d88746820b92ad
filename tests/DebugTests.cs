/*
 * Drives the debug overlay through the host's command strings after a short start, then checks
 * effects on static game state, on the text in GUI.drawn, on the captured Log and on
 * Analytics.events. Each test runs its commands in order. "frames" and "wait" steps advance the
 * host so that drawing, coroutines and timers have run before the assertions read their results.
 * Analytics.events is cleared right before an action is counted, so the events that come from
 * starting do not mix into the expected list.
 */
using System.Collections.Generic;
using System.Linq;
using LORRITRO.CFG;
using LORRITRODebug;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

public class DebugTests : GameTest
{
    /// <summary>
    /// The overlay's toggle is labelled "V" plus the config version number, so "gui " + Version
    /// opens the overlay, or closes it when it is already open.
    /// </summary>
    string Version => "V" + CFG.VersionNumber;

    /// <summary>
    /// Gives the menu 30 frames, loads scene 2 and gives it 60 frames, so the level's player, tiles
    /// and managers exist before a test acts.
    /// </summary>
    void StartLevel()
    {
        Start();
        Do("frames 30", "scene 2", "frames 60");
    }

    [Fact]
    public void OverlayPanelsAct()
    {
        StartLevel();
        // One gui command can carry several labels joined by "|". After one more drawn frame, the
        // text must hold the cheater mark, the FPS reading and the bundle version.
        Do("gui " + Version, "gui Cheats|Debug toggles:|Controls|Asset Bundles|Console|Info", "frames 1");
        Assert.Contains("CHEATER!!", GUI.drawn);
        Assert.Contains("FPS: 60", GUI.drawn);
        Assert.Contains("Bundle version: " + CFG.BundleVersion, GUI.drawn);

        // Cheats: toggles, tile scripts, tile colliders (the toggle of that label is drawn first).
        var tiles = Object.FindObjectsOfType<PlatformTile>();
        // FirewallUpdate is pressed once, so it ends off. The tile toggles are pressed so that
        // every tile script and its collider end enabled again.
        Do("gui FirewallUpdate", "gui TileScripts", "gui TileColliders|TileColliders", "gui TileColliders");
        Assert.False(DebugManager.FirewallUpdate);
        Assert.All(tiles, t => Assert.True(t.enabled && t.Collider.enabled));

        // Controls: input mode, floors, exp, every ability.
        Do("gui Swipe");
        Assert.Equal(ControlMode.Swipe, CFG.Settings.INPUT_MODE);
        var player = Object.FindObjectOfType<Player>().transform;
        float y = player.position.y;
        Do("gui Down 1 Platform");
        // One "Down 1 Platform" press moves the player down by exactly descentHeight, within 0.1,
        // and one "Up 1 Platform" press restores the start height.
        Assert.Equal(y - GameManager.inst.descentHeight, player.position.y, 0.1f);
        Do("gui Up 1 Platform");
        Assert.Equal(y, player.position.y, 0.1f);
        // The slider beside the "-" label sets Exp directly to 50. "+" then puts Exp one short of
        // NextLevel without levelling up, and "-" returns it to 0.
        Do("guislider -|50");
        Assert.Equal(50, CFG.Rank.Exp);
        Do("gui +");
        Assert.Equal(CFG.Rank.NextLevel - 1, CFG.Rank.Exp);
        Do("gui -");
        Assert.Equal(0, CFG.Rank.Exp);
        Analytics.events.Clear();
        // Each ability index is pressed with 30 frames between presses. The eight expected names
        // therefore hold only while MaxPowerups is 8, and only if the events arrive in index
        // order.
        for (int i = 0; i < AbilityManager.inst.MaxPowerups; i++)
            Do("gui " + i, "frames 30");
        Assert.Equal(new[] { "Drill", "Boots", "Freeze", "BulletTime", "SpeedUp", "Clear", "Pod", "Nades" },
            Analytics.events.Select(e => (string)e.data["ability_name"]));

        // Particles act on those alive when the panel opens.
        Do("gui 0", "frames 20", "gui Cheats", "gui Cheats", "gui Particles");
        // NotEmpty is needed because Assert.All passes on an empty array. Without it, the play and
        // stop checks would prove nothing.
        var particles = Object.FindObjectsOfType<ParticleSystem>();
        Assert.NotEmpty(particles);
        Assert.All(particles, p => Assert.True(p.isPlaying));
        Do("gui Particles");
        Assert.All(particles, p => Assert.False(p.isPlaying));

        // Bundles: URL and reload.
        Do("guitext Bundle URL: |http://cdn.example:81", "gui Reload bundles", "frames 30");
        Assert.Equal("http://cdn.example:81", AssetBundleManager.serverURL);
        // Split gives one more piece than there are matches, so 2 means exactly two load messages:
        // one from the start and one from the reload.
        Assert.Equal(2, Log.Split("Bundles loaded from server version").Length - 1);

        // Console: captured logs, hidden on request.
        Debug.Log("shown line");
        // Only lines logged after "Hide Logs" are kept out of the drawn console. The earlier line
        // must still be shown.
        Do("gui Hide Logs");
        Debug.Log("hidden line");
        Do("frames 1");
        Assert.Contains(GUI.drawn, l => l.Contains("shown line"));
        Assert.DoesNotContain(GUI.drawn, l => l.Contains("hidden line"));

        // CFG edits the live value; Social, GUI popups and Music act.
        Do("gui Cheats|Console|Info|CFG", "guitext " + CFG.PlayerCFG.speed.ToString("0.00") + "|7.5");
        // The CFG text field is found by its current text, which is the speed formatted with two
        // decimals. Typing 7.5 writes straight into PlayerCFG.speed.
        Assert.Equal(7.5f, CFG.PlayerCFG.speed);
        Do("gui CFG|Social", "frames 1");
        Assert.Contains("Logged in: False", GUI.drawn);
        // "Popup Scores" must create a HighscorePage, and "Music3" must put that clip on the
        // music-tagged AudioSource and start playing it.
        Do("gui Social|GUI|Music", "gui Popup Scores|Music3", "frames 30");
        Assert.NotNull(Object.FindObjectOfType<HighscorePage>());
        var music = GameObject.FindGameObjectWithTag("music").GetComponent<AudioSource>();
        Assert.True(music.isPlaying && music.clip.name == "Music3");

        // R reloads the level; the FPS samples average.
        var manager = GameManager.inst;
        Do("key R");
        // Key R builds a new GameManager instance. The stored reference must differ from the
        // current one.
        Assert.NotSame(manager, GameManager.inst);
        // The host runs at a fixed 60 FPS, so every sample and their average is 60.
        Assert.Equal(60, DebugManager.GetAverageFPS());
    }

    [Fact]
    public void AnalyticsEventsArriveWithTheirValues()
    {
        // Cleared before the start, so Level_Start and the BetaPage visit are recorded.
        Analytics.events.Clear();
        StartLevel();
        // Holding F1 for 1.1 s opens the overlay, which sends Debug_Visited. Ability 0 is then
        // used, which the later check expects as Drill.
        Do("hold F1", "wait 1.1", "release F1", "gui Cheats|Controls", "gui 0", "wait 3");
        for (int i = 0; i < 5; i++)
            Do("gui Up 1 Platform");
        Do("wait 3", "tap AdButton", "wait 3");

        var events = new Dictionary<string, IDictionary<string, object>>();
        foreach (var e in Analytics.events)
            events[e.name + (e.name == "GUI_Visited" ? e.data["gui_name"] : "")] = e.data;
        Assert.Equal(0, events["Level_Start"]["load_time"]);
        Assert.Contains("GUI_VisitedBetaPage(Clone)", events.Keys);
        Assert.True((float)events["GUI_VisitedGameOverPage(Clone)"]["view_time"] > 1);
        Assert.Contains("Debug_Visited", events.Keys);
        Assert.Equal("Drill", events["Ability_Used"]["ability_name"]);
        Assert.Equal("death", events["Level_End"]["reason_ended"]);
        Assert.True((int)events["Level_End"]["abilities_used"] > 0);
        Assert.Equal(60f, events["Level_Debug"]["average_fps"]);
        Assert.Contains("AdButton_Click", events.Keys);
    }

    [Fact]
    public void F1MustBeHeldOneUnscaledSecondAndTheLockKeepsTheOverlayShut()
    {
        Start();
        Do("frames 30");
        // With timeScale 0 only unscaled time can reach the hold threshold. 0.9 s is too short,
        // and the extra 0.2 s brings the hold to 1.1 s, which opens the overlay.
        Time.timeScale = 0;
        Do("hold F1", "wait 0.9");
        Assert.False(DebugManager.DebugMode);
        Do("wait 0.2", "release F1");
        Assert.True(DebugManager.DebugMode);

        // While the lock is set, neither a new F1 hold nor the version button changes DebugMode.
        // Once unlocked, the version button closes the overlay.
        CFG.DebugCFG.DEBUG_LOCKED = true;
        Do("hold F1", "wait 1.1", "release F1", "gui " + Version);
        Assert.True(DebugManager.DebugMode);
        CFG.DebugCFG.DEBUG_LOCKED = false;
        Do("gui " + Version);
        Assert.False(DebugManager.DebugMode);
    }

    [Fact]
    public void ConsoleMergesLinesOfOneContextAndKeepsTenEntries()
    {
        Start();
        Do("frames 30", "gui " + Version, "gui Console");
        var a = new GameObject("A");
        var b = new GameObject("B");
        // Two lines with the same context object must merge into one entry, with the newer text
        // drawn before the older one.
        Debug.Log("first", a);
        Debug.Log("second", a);
        Do("frames 1");
        Assert.Contains(GUI.drawn, l => l.IndexOf("second") >= 0 && l.IndexOf("second") < l.IndexOf("first"));

        for (int i = 0; i < 12; i++)
            Debug.Log("entry" + i + ".", i % 2 == 0 ? b : a);
        Do("frames 1");

        var entries = GUI.drawn.Where(l => l.Contains("Log:")).ToList();
        Assert.Equal(10, entries.Count);
        Assert.Contains(entries, l => l.Contains("entry11."));
        Assert.DoesNotContain(entries, l => l.Contains("entry1."));
    }

    [Fact]
    public void ConsoleShowsAnExceptionWhoseTextHasBraces()
    {
        Start();
        Do("frames 30", "gui " + Version, "gui Console");
        // The braces in the message must be drawn as written.
        Debug.LogException(new System.Exception("bad {token}"));
        Do("frames 1");
        Assert.Contains(GUI.drawn, l => l.Contains("bad {token}"));
    }

    [Fact]
    public void CfgNumberFieldsEmptiedOrPartialKeepTheirValue()
    {
        StartLevel();
        float speed = CFG.PlayerCFG.speed;
        int grace = CFG.FirewallCFG.graceFloors;
        // The speed field is emptied and the grace field gets only "-". Neither value changes,
        // drawing continues past these fields to MinFallDist, and no FormatException is logged.
        Do("gui " + Version, "gui CFG", "guitext " + speed.ToString("0.00") + "|", "guitext " + grace + "|-");
        Assert.Equal(speed, CFG.PlayerCFG.speed);
        Assert.Equal(grace, CFG.FirewallCFG.graceFloors);
        Assert.Contains(" MinFallDist: ", GUI.drawn);
        Assert.DoesNotContain("FormatException", Log);
        // The grace field is still found by its unchanged text, so a full number typed there now
        // applies.
        Do("guitext " + grace + "|4");
        Assert.Equal(4, CFG.FirewallCFG.graceFloors);
    }

    [Fact]
    public void OpeningCfgMarksACheaterWhoseScoreIsZeroedAtDeath()
    {
        StartLevel();
        // Opening and closing CFG is enough to mark the player as a cheater.
        Do("gui " + Version, "gui CFG", "gui CFG", "frames 1");
        Assert.Contains("CHEATER!!", GUI.drawn);

        GameManager.Score = 3;
        // For a cheater, death zeroes the score and no best floor is recorded.
        GameManager.OnPlayerDeath();
        Assert.Equal(0, GameManager.Score);
        Assert.Equal(0, CFG.Stats.MaxFloor);
    }
}
