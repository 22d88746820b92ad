/*
 * Plays level scenes to check death, game over, the exp tally, retries, companions, ranks, medals
 * and the save file. Descend places the player below a number of floors, and Burn moves the
 * FireWall onto the player to cause a death. Exp goes to CFG.Rank as the game-over tally runs, and
 * the tests compare it with CFG.Stats.ExpSum. Persistence is checked by saving or dying, then
 * calling Start again over the same data folder.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using LORRITRO.CFG;
using LORRITRO.Unlockables;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Death, game over and retry, companion select, ranks and save, medals through the
/// host's content; the level's fire wall does the killing.
/// </summary>
public class ProgressTests : GameTest
{
    public ProgressTests()
    {
        // Every ad shown in these tests reports Finished, so AdButton retries go through.
        Advertisement.result = ShowResult.Finished;
    }

    /// <summary>
    /// Reads the shown text of the object found by name or path.
    /// </summary>
    static string Text(string name) => Commands.Find(name).GetComponent<Text>().text;

    /// <summary>
    /// Loads the medal asset, whose unlocked flag and counts the tests read and set.
    /// </summary>
    static MedalData Medal(string name) => Resources.Load<MedalData>("Achievements/" + name);

    /// <summary>Drops the player below `floors` descent marks, then lets them count.</summary>
    void Descend(int floors)
    {
        // For example, 10 floors puts the player at y = -21.5. The wait is one frame per floor
        // plus two.
        GameManager.player.transform.position = new Vector3(0, -1.5f - 2 * floors);
        Do("frames " + (floors + 2));
    }

    /// <summary>Moves the fire wall onto the player and waits out the game-over delay and tally.</summary>
    void Burn()
    {
        Object.FindObjectOfType<FireWall>().transform.position = GameManager.player.transform.position;
        // Four seconds covers the delay before game over and the full tally.
        Do("wait 4");
    }

    [Fact]
    public void DeathOpensGameOverThatGivesExpOnceAndAdRetries()
    {
        Start(2);
        Do("frames 60");
        // The game manager must use the same rank object as the config.
        Assert.Same(CFG.Rank, GameManager.inst.Ranks);
        Descend(10);
        Burn();

        int score = GameManager.Score, exp = CFG.Stats.ExpSum, given = CFG.Rank.Exp;
        // Ten floors give a score of 10.
        Assert.Equal(10, score);
        Assert.Equal(score.ToString(), Text("GameOverPage(Clone)/Score"));
        Assert.Equal("+" + exp + " EXP", Text("Exp"));
        // The shown exp, the stats sum and the amount given to the rank all agree after the full
        // tally.
        Assert.Equal(exp, given);
        Assert.True(Commands.Find("NewBest").activeSelf);
        Assert.Equal(score, CFG.Stats.MaxFloor);
        Assert.NotNull(Object.FindObjectOfType<ShareScorePage>());
        Assert.Contains("Saved to: ", Log);
        // The fade is fully white at game over. After the revive it must be clear again.
        Assert.Equal(1, FadeToWhite.Instance.GetComponent<Image>().color.a);

        Do("tap MoreStatsButton", "wait 1");
        Assert.StartsWith("Score 10\nKills 0", Text("Stats"));
        Assert.EndsWith("Deaths 1", Text("Stats"));

        Do("tap BackButton", "wait 1");
        var husk = GameManager.inst.husk.transform.position;
        Do("tap AdButton", "wait 1.5");
        var player = GameManager.player;
        // The revived player appears where the husk was. Camera and companion must follow the new
        // transform.
        Assert.Equal(husk, player.transform.position);
        Assert.Same(player.transform, Object.FindObjectOfType<GameCamera>().follow);
        Assert.Same(player.transform, Object.FindObjectOfType<Companion>().target);
        Do("wait 5");
        Assert.False(GameManager.GameOver);
        Assert.Equal(0, FadeToWhite.Instance.GetComponent<Image>().color.a);

        // The next game over gives only what was earned since, all of it when a tap skips the tally.
        Descend(15);
        Object.FindObjectOfType<FireWall>().transform.position = GameManager.player.transform.position;
        // 2.6 s into this game over the tally is running. Rank exp is above what was given before,
        // but below the full sum.
        Do("wait 2.6");
        Assert.InRange(CFG.Rank.Exp, given + 1, CFG.Stats.ExpSum - 1);
        Do("click");
        Assert.Equal(CFG.Stats.ExpSum, CFG.Rank.Exp);
    }

    [Fact]
    public void ShowingTheFinalValuesMidTallyGivesTheRankAllTheExpShown()
    {
        Start(2);
        Do("frames 60");
        Descend(10);
        Object.FindObjectOfType<FireWall>().transform.position = GameManager.player.transform.position;
        Do("wait 2.6");
        Assert.InRange(CFG.Rank.Exp, 1, CFG.Stats.ExpSum - 1);
        // Showing the final values mid-tally must still pay out all the exp shown.
        Object.FindObjectOfType<GOMainPage>().UpdateGUI();
        Do("wait 2");
        Assert.Equal("+" + CFG.Stats.ExpSum + " EXP", Text("Exp"));
        Assert.Equal(CFG.Stats.ExpSum, CFG.Rank.Exp);
    }

    [Fact]
    public void CompanionsListUnlockedFirstAndEquipAndUnequip()
    {
        Start();
        // OKButton closes the beta page. Five barrel explosions come before the companion list is
        // read.
        Do("frames 30", "tap OKButton", "wait 2");
        for (int i = 0; i < 5; i++)
            GameManager.OnBarrelExplode();
        int changed = 0;
        CustomEvent.AddListener("CompanionChanged", () => changed++);
        // After the "Boom" medal's popup has gone.
        Do("wait 4", "tap REWARDS", "wait 1");

        var icons = Commands.Find("Companions").GetComponentsInChildren<CompanionIcon>();
        // Unlocked companions come first (comp1, comp4), then the locked ones. Locked names show
        // as "???" and their equip buttons are disabled.
        Assert.Equal(new[] { "comp1", "comp4", "comp2", "comp3" }, icons.Select(c => c.name));
        Assert.Equal(new[] { "comp1", "comp4", "???", "???" }, icons.Select(c => c.nameTxt.text));
        Assert.False(icons[2].equipBtn.interactable);
        Assert.Equal("LOCKED", icons[2].equipTxt.text);

        Do("tap comp4/EquipButton");
        Assert.Equal("comp4", GameManager.Settings.selectedCompanion);
        Assert.Equal(new[] { "EQUIP", "UNEQUIP" }, icons.Take(2).Select(c => c.equipTxt.text));
        // A second press on the equipped companion unequips it, leaving an empty selection. Each
        // press fires CompanionChanged once, so the count is 2.
        Do("tap comp4/EquipButton");
        Assert.Equal("", GameManager.Settings.selectedCompanion);
        Assert.Equal("EQUIP", icons[1].equipTxt.text);
        Assert.Equal(2, changed);
    }

    [Fact]
    public void RankUpAtGameOverIsSavedAndShownAtTheNextStart()
    {
        Start(2);
        Do("frames 60");
        // Starting at 990 exp, the ten floors' exp is enough to reach level 1.
        CFG.Rank.Exp = 990;
        Descend(10);
        Burn();
        Assert.True(Commands.Find("NewRank").activeSelf);
        Assert.Equal("LEVEL 1\nPrivate", Text("RankText"));
        Do("tap EquipBtn");
        Assert.Equal("comp2", GameManager.Settings.selectedCompanion);
        int exp = CFG.Rank.Exp;

        // The menu shows it before any level starts.
        Start();
        Do("frames 2");
        // The menu start reads the saved level 1, rank 1, exp, a NextLevel of 2250 and a best
        // floor of 10.
        Assert.Equal((1, 1, exp, 2250, 10), (CFG.Rank.Level, CFG.Rank.RankID, CFG.Rank.Exp, CFG.Rank.NextLevel, CFG.Stats.MaxFloor));
        Assert.Equal("Private", Text("RankTitle"));
    }

    [Fact]
    public void ExpRaisesOneLevelPerCallAndRanksAtTheirLevel()
    {
        Start();
        var ranks = CFG.Rank;
        // At level 0, 999 is short of the 1000 needed, so GiveExp returns false. One more reaches
        // it, levels up and leaves 0 exp.
        Assert.False(ranks.GiveExp(999));
        Assert.True(ranks.GiveExp(1));
        Assert.Equal((1, "Private", 0, 2250), (ranks.Level, ranks.Rank.name, ranks.Exp, ranks.NextLevel));
        // A surplus is dropped: one level, and one rank, only.
        Assert.True(ranks.GiveExp(9000));
        Assert.Equal((2, "Corporal", 0, 3750), (ranks.Level, ranks.Rank.name, ranks.Exp, ranks.NextLevel));
    }

    [Fact]
    public void SaveRoundTripReleaseVersionAndBinder()
    {
        Start();
        var s = GameSaveData.inst;
        s.SFX_VOLUME = 0.25f;
        s.INPUT_MODE = ControlMode.Swipe;
        s.selectedCompanion = "comp3";
        CFG.Rank.GiveExp(1000);
        // 1000 reaches level 1 with 0 left, and 40 more is stored as exp. The save must hold exp
        // 40 and rank 1.
        CFG.Rank.GiveExp(40);
        CFG.Stats.MaxFloor = 33;
        Medal("Boom").unlocked = true;
        Highscores.inst.SetUserID("1001");
        CFG.Bundle_Hash = "h1";
        s.Save();

        // The start reads the save.
        Start();
        Assert.Equal((0.25f, ControlMode.Swipe, "comp3"), (GameSaveData.inst.SFX_VOLUME, GameSaveData.inst.INPUT_MODE, GameSaveData.inst.selectedCompanion));
        Assert.Equal((40, 1, 33), (CFG.Rank.Exp, CFG.Rank.RankID, CFG.Stats.MaxFloor));
        Assert.True(Medal("Boom").unlocked);
        Assert.Equal(("1001", "h1"), (Highscores.inst.GetUserID(), CFG.Bundle_Hash));

        // A release version keeps only the settings of another version's save.
        string save = Path.Combine(dataPath, "savedata.dat");
        // The save is moved aside so this start does not read it, then moved back for an explicit
        // Load as version "1.0r".
        File.Move(save, save + ".old");
        Start();
        File.Move(save + ".old", save);
        CFG.Instance.versionNumber = "1.0r";
        GameSaveData.inst.Load();
        // Settings are kept, but the companion returns to "comp1". Rank, stats and medals reset,
        // and BetaVersion is false.
        Assert.Equal((0.25f, ControlMode.Swipe, "comp1"), (GameSaveData.inst.SFX_VOLUME, GameSaveData.inst.INPUT_MODE, GameSaveData.inst.selectedCompanion));
        Assert.Equal((0, 0, 0), (CFG.Rank.Exp, CFG.Rank.RankID, CFG.Stats.MaxFloor));
        Assert.False(Medal("Boom").unlocked);
        Assert.False(GameSaveData.BetaVersion);

        // The save file may hold only the game's types and plain data.
        using (var file = File.Create(save))
            new BinaryFormatter().Serialize(file, new System.Version(1, 0));
        // A save holding a type outside the game's own, such as System.Version, makes Load throw
        // SerializationException.
        Assert.Throws<SerializationException>(() => GameSaveData.inst.Load());
    }

    [Fact]
    public void RetriesAreCountedUpToMaxRetrys()
    {
        Start(2);
        Do("frames 60");
        // Each death followed by a finished ad increments retrys by one and brings the player
        // back.
        for (int i = 1; i <= CFG.GameCFG.MaxRetrys; i++)
        {
            Burn();
            Do("tap AdButton", "wait 5");
            Assert.Equal(i, GameManager.retrys);
            Assert.NotNull(GameManager.player);
        }
        Burn();
        // Once MaxRetrys is reached, the ad button is disabled. A direct Retry leaves the count
        // unchanged, and the player stays gone.
        Assert.False(Commands.Find("AdButton").GetComponent<Button>().interactable);
        GameManager.Retry();
        Do("wait 2");
        Assert.Equal(CFG.GameCFG.MaxRetrys, GameManager.retrys);
        // Unity's overloaded == is true for a destroyed object, which Assert.Null would not see.
        Assert.True(GameManager.player == null);
    }

    [Fact]
    public void MedalUnlocksOnceWithItsPopupIsSavedAndListed()
    {
        Start(2);
        Do("frames 60");
        // The last save is from before the medal.
        GameSaveData.inst.Save();
        GameManager.OnEnemyKilled();
        GameManager.OnEnemyKilled();
        // Two kills unlock the medal with a count of 1 and show a single popup.
        Assert.True(Medal("FirstBlood").unlocked);
        Assert.Equal(1, Medal("FirstBlood").vars[0].count);
        Assert.Single(Object.FindObjectsOfType<MedalPopup>());
        Assert.Equal("First Blood", Text("FullScreen/First Blood/Medal/Title"));

        // Per-round counts start over with the level; a retry keeps the medal, with no second popup.
        GameManager.OnLongFall(5);
        Assert.Equal(1, Medal("Digger").vars[0].count);
        // Reloading the scene resets Digger's per-round count to 0. The already unlocked
        // FirstBlood gives no new popup.
        Do("scene 2", "frames 60");
        GameManager.OnEnemyKilled();
        Assert.Equal(0, Medal("Digger").vars[0].count);
        Assert.True(Medal("FirstBlood").unlocked);
        Assert.Empty(Object.FindObjectsOfType<MedalPopup>());
        Burn();

        Start(2);
        // The death in Burn is followed by a new start, then a visit to the rewards page.
        Do("frames 5", "scene 0", "frames 30", "tap OKButton", "wait 2", "tap REWARDS", "wait 1");
        var descriptions = Commands.Find("Medals").GetComponentsInChildren<Text>().Where(t => t.name == "medalDescTxt");
        // Only the unlocked medal shows its description. The other four show "???".
        Assert.Equal(new[] { "???", "???", "???", "???", "Kill an enemy." }, descriptions.Select(t => t.text));
    }

    [Fact]
    public void MedalPopupLeavesTheOpenPopupTracked()
    {
        // Shown during pause, the medal's popup leaves the pause popup to the resume button.
        Start(2);
        Do("frames 60", "tap PauseButton", "frames 3");
        GameManager.OnEnemyKilled();
        Assert.Single(Object.FindObjectsOfType<MedalPopup>());
        // After the medal popup during pause, the resume button still closes the pause page.
        Do("tap ResumeButton", "wait 5");
        Assert.Empty(Object.FindObjectsOfType<PausePage>());

        // Shown in play, it does not take the pause page.
        Start(2);
        Do("frames 60");
        // A medal popup shown during play does not stop the pause page from opening.
        GameManager.OnEnemyKilled();
        Do("tap PauseButton", "frames 3");
        Assert.Single(Object.FindObjectsOfType<PausePage>());
    }

    [Fact]
    public void RequirementOperatorsCompareTheVariable()
    {
        Start();
        var req = new GameObject("Req").AddComponent<VariableRequirement>();
        req.variable = Content.Variables["TagsCollected"];
        req.variable.Set(3);
        // With the variable at 3, each operator is checked against the values 2, 3 and 4.
        bool[] Check(RequirementOperator op) => new[] { 2f, 3f, 4f }.Select(v => { req._operator = op; req.value = v; return req.Check(); }).ToArray();
        Assert.Equal(new[] { true, true, false }, Check(RequirementOperator.GreaterEquals));
        Assert.Equal(new[] { false, true, false }, Check(RequirementOperator.Equals));
        Assert.Equal(new[] { false, true, true }, Check(RequirementOperator.LessEquals));
    }

    [Fact]
    public void RequirementStopsListeningToTheVariableWhenDestroyed()
    {
        Start();
        var variable = Content.Variables["TagsCollected"];
        // Counts the handlers on ValueChanged, or 0 when it has none.
        int Listeners() => variable.ValueChanged?.GetInvocationList().Length ?? 0;
        int before = Listeners();
        var req = new GameObject("Req").AddComponent<VariableRequirement>();
        req.variable = variable;
        Do("frames 1");
        // The requirement subscribes once after its first frame.
        Assert.Equal(before + 1, Listeners());
        Object.Destroy(req.gameObject);
        // Object.Destroy takes effect at the end of the frame, so the unsubscribe is checked one
        // frame later.
        Do("frames 1");
        Assert.Equal(before, Listeners());
    }
}
