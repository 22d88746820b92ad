// The Unity project's Assets folder in its plainest working form: assets and prefabs built in code
// with blank art, registered with the engine stand-in's Resources and AssetBundle registries.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LORRITRO.CFG;
using LORRITRO.Unlockables;
using LORRITRODebug;

public static partial class Content
{
    /// <summary>
    /// Set by BuildCfg during Register. The page builders in BuildPopupManager read it afterwards,
    /// so it must be set before they run.
    /// </summary>
    public static CFG Cfg;
    /// <summary>The CustomEvent assets of the "events" bundle by name (the level's GameManager uses two).</summary>
    public static Dictionary<string, CustomEvent> Events = new Dictionary<string, CustomEvent>();
    /// <summary>
    /// Counters keyed by the second entry of each eventVariables row. They are filled before any
    /// event handler or companion requirement refers to them.
    /// </summary>
    public static Dictionary<string, Variable> Variables = new Dictionary<string, Variable>();
    /// <summary>
    /// Companion prefabs in the order they were added. BuildCfg picks each rank's companion from
    /// this list by index, so the list must be filled before BuildCfg runs.
    /// </summary>
    public static List<GameObject> Companions = new List<GameObject>();

    // Event name -> the Variable its inspector handler adds one to.
    static readonly string[][] eventVariables = {
        new[] { "OnFloorDescent", "FloorsDescended" }, new[] { "OnEnemyDeath", "EnemiesKilled" },
        new[] { "OnTagCollected", "TagsCollected" }, new[] { "OnBarrelExploded", "BarrelsExploded" },
        new[] { "OnHoleMade", "HolesMade" }, new[] { "OnAbilityUsed", "AbilitiesUsed" },
        new[] { "OnGameOver", "GamesPlayed" }, new[] { "OnNewAbility", null }, new[] { "CompanionChanged", null },
    };

    public static void Register()
    {
        // Clearing first lets a repeated Register start from empty. Without it, Companions would
        // gain a second set of four prefabs on top of the old ones.
        Events.Clear();
        Variables.Clear();
        Companions.Clear();

        foreach (var ev in eventVariables)
        {
            if (ev[1] != null)
            {
                // Each counter is a persistent Variable asset, also reachable at the Resources
                // path "Variables/" plus its name.
                var v = Asset<Variable>(ev[1]);
                v.persistant = true;
                Variables[ev[1]] = v;
                Resources.Register("Variables/" + ev[1], v);
            }
            // In each row the variable is made before the event, so the handler below can point at
            // it.
            var e = Asset<CustomEvent>(ev[0]);
            var handler = new UnityEvent();
            // Rows with no variable, such as OnNewAbility and CompanionChanged, keep an empty
            // handler. In the other rows the listener calls Add(1) on the counter. For example,
            // ten runs of the OnEnemyDeath handler bring EnemiesKilled to 10, which meets comp3's
            // requirement.
            if (ev[1] != null)
                handler.AddPersistentListener(Variables[ev[1]], "Add", 1f);
            // The built handler becomes the event's _event field.
            LevelContent.Field(e, "_event", handler);
            Events[ev[0]] = e;
        }
        // This is registered after the loop, once all nine events are built.
        AssetBundle.Register("events", new List<CustomEvent>(Events.Values).ToArray());

        // Companions: the first is free, the others unlock by what the player has done.
        Companions.Add(Companion("comp1", null, 0));
        // The unlock variable must be one of the counters above. Companion looks it up in
        // Variables, and an unknown name throws KeyNotFoundException. comp1 passes null and so
        // gets no requirement at all.
        Companions.Add(Companion("comp2", "TagsCollected", 30));
        Companions.Add(Companion("comp3", "EnemiesKilled", 10));
        Companions.Add(Companion("comp4", "BarrelsExploded", 5));
        // Each companion's path is built from its prefab name, so comp3 is at "companions/comp3".
        foreach (var c in Companions)
            Resources.Register("companions/" + c.name, c);
        AssetBundle.Register("companions", Companions.ToArray());

        // BuildCfg runs after the companions exist because it takes i % Companions.Count; with an
        // empty list that would divide by zero.
        Cfg = BuildCfg();
        Resources.Register("cfg/_CFG", Cfg);
        AssetBundle.Register("cfg", Cfg);
        // The settings asset inside Cfg is also registered on its own under "GameSaveData" as the
        // same instance.
        Resources.Register("GameSaveData", Cfg.settings);

        // The same Highscores instance goes to this resource and to the HighscoresPage built in
        // BuildPopupManager.
        var highscores = Asset<Highscores>("Highscores");
        highscores.SetUserID(string.Empty);
        highscores.SetFriends(string.Empty);
        Resources.Register("Highscores", highscores);
        // BuildPopupManager comes after Cfg is set, because its options, pause and rewards pages
        // copy Cfg.settings and Cfg.ranks.
        Resources.Register("PopupManager", BuildPopupManager(highscores));

        // Each medal tracks one event against a goal count. The event names match rows in
        // eventVariables.
        var medals = new List<MedalData> {
            Medal("FirstBlood", "First Blood", "Kill an enemy.", "OnEnemyDeath", 1),
            Medal("Digger", "Digger", "Break 10 platforms in one round.", "OnHoleMade", 10),
            Medal("Collector", "Collector", "Collect 20 tags in one round.", "OnTagCollected", 20),
            Medal("Deep", "Deep Down", "Fall 50 floors in one round.", "OnFloorDescent", 50),
            Medal("Boom", "Boom", "Explode 3 barrels in one round.", "OnBarrelExploded", 3),
        };
        foreach (var m in medals)
            Resources.Register("Achievements/" + m.name, m);
        AssetBundle.Register("medals", medals.ToArray());

        var social = Prefab("SocialManager");
        social.AddComponent<SocialManager>();
        // These three prefabs sit under "Persistant Objects/" in Resources.
        Resources.Register("Persistant Objects/SocialManager", social);
        var debug = Prefab("DebugManager");
        debug.AddComponent<DebugManager>();
        Resources.Register("Persistant Objects/DebugManager", debug);
        var music = Prefab("Music");
        // HostApp.Screen finds this object by the "music" tag to print which clip is playing.
        music.tag = "music";
        music.AddComponent<AudioSource>().loop = true;
        Resources.Register("Persistant Objects/Music", music);

        // This runs last, once Cfg, Variables, Events and Companions hold this call's content.
        LevelContent.Register();
    }

    static CFG BuildCfg()
    {
        var cfg = Asset<CFG>("_CFG");
        cfg.versionNumber = "0.9.1";
        cfg.bundleVersion = "12";
        cfg.vSyncCount = 0;
        cfg.targetFrameRate = 60;

        var ranks = Asset<Ranks>("Ranks");
        string[] names = { "Recruit", "Private", "Corporal", "Sergeant", "Lieutenant", "Captain" };
        // There are six ranks and four companions, so Companions[i % 4] gives Recruit comp1,
        // Private comp2, Corporal comp3 and Sergeant comp4, then Lieutenant comp1 and Captain
        // comp2. Levels run from 0 to 5.
        for (int i = 0; i < names.Length; i++)
            ranks.ranks.Add(new Ranks.RankData {
                name = names[i], level = i, badge = BlankSprite(names[i] + "Badge"),
                companion = Companions[i % Companions.Count] });
        // 1000 exp for the first level, 250 more for each level after it.
        ranks.experienceCurve = AnimationCurve.Linear(0, 1000, 20, 6000);
        // These two calls come only after the rank list and the curve are filled.
        ranks.ResetLevel();
        ranks.CacheExpCurve();
        cfg.ranks = ranks;

        var stats = Asset<Stats>("Stats");
        stats.data = new Stats.StatsData();
        stats.expValues = new Stats.ExpValues();
        cfg.stats = stats;

        var settings = Asset<GameSaveData>("Settings");
        settings.medalSerializerData = new GameSaveData.MedalSerializer();
        cfg.settings = settings;

        cfg.guiCFG = new CFG.GUIConfig { GameOverDelay = 1, GameOverAnimTime = 0.5f, PopupAnimTime = 0.5f, PageTransitionTime = 0.25f };

        // Every clip of the sound config is a blank clip named after its field.
        object sounds = new CFG.SoundConfig();
        // The loop works on the boxed sounds object so each SetValue changes one copy, which is
        // unboxed below. If SoundConfig is a struct, SetValue on a struct variable would box a
        // fresh copy each time and lose the writes.
        foreach (var f in typeof(CFG.SoundConfig).GetFields())
        {
            // Only fields of exact type AudioClip are filled. BackgroundMusic_Selection is an
            // array, so it is skipped here and set afterwards.
            if (f.FieldType == typeof(AudioClip))
                f.SetValue(sounds, Clip(f.Name));
        }
        cfg.sounds = (CFG.SoundConfig)sounds;
        // The array's first entry is the clip the loop put in BackgroundMusic, so this line must
        // follow the loop or that entry would be null.
        cfg.sounds.BackgroundMusic_Selection = new[] { cfg.sounds.BackgroundMusic, Clip("Music2"), Clip("Music3") };

        // The on-screen controls' default layout, in their panel (x from the centre, y up from the bottom).
        cfg.controlsCFG = new CFG.ControlsConfig {
            stick_pos = new Vector2(-350, 200), jump_pos = new Vector2(380, 200),
            fire_pos = new Vector2(200, 150), ability_pos = new Vector2(380, 400), controlAlpha = 1 };

        cfg.playerPhysics = Asset<PlayerCFG>("PlayerCFG");
        cfg.enemyPhysics = Asset<PlayerCFG>("EnemyCFG");
        cfg.firewallCFG = Asset<FirewallCFG>("FirewallCFG");
        cfg.gameCFG = new CFG.GameConfig();
        // Fill runs after every field above has been set on cfg.
        LevelConfig.Fill(cfg);
        return cfg;
    }

    /// <summary>
    /// value is a threshold that is met when the variable is at least that value; for example,
    /// comp4 needs BarrelsExploded of 5 or more.
    /// </summary>
    static GameObject Companion(string name, string variable, float value)
    {
        var c = Prefab(name);
        // The art goes on a "Sprite" child rather than on the root.
        LevelContent.Child("Sprite", c.transform).AddComponent<SpriteRenderer>().sprite = BlankSprite(name);
        if (variable != null)
        {
            var req = c.AddComponent<VariableRequirement>();
            req.variable = Variables[variable];
            req._operator = RequirementOperator.GreaterEquals;
            req.value = value;
        }
        return c;
    }

    static MedalData Medal(string name, string title, string description, string eventName, int count)
    {
        // The asset name is also its Resources key, built as "Achievements/" plus the name.
        var m = Asset<MedalData>(name);
        m.title = title;
        m.description = description;
        m.icon = BlankSprite(name);
        m.vars = new[] { new Var { eventName = eventName, goal = count } };
        return m;
    }

    #region Builders

    /// <summary>
    /// The name set here is what the Resources paths and bundle lookups for companions and medals
    /// are built from.
    /// </summary>
    public static T Asset<T>(string name) where T : ScriptableObject
    {
        var a = ScriptableObject.CreateInstance<T>();
        a.name = name;
        return a;
    }

    public static Sprite BlankSprite(string name)
    {
        // Every blank sprite is 4 by 4.
        return LevelContent.Art(name, 4, 4);
    }

    public static AudioClip Clip(string name)
    {
        // The clip has one sample, one channel, 44100 Hz and no streaming: the smallest clip that
        // still carries a name.
        return AudioClip.Create(name, 1, 1, 44100, false);
    }

    /// <summary>A prefab: an object kept out of every scene, copied by Instantiate.</summary>
    public static GameObject Prefab(string name)
    {
        var g = new GameObject(name);
        g.MakePrefab();
        return g;
    }

    /// <summary>A UI prefab with a RectTransform of the given size.</summary>
    public static RectTransform UiPrefab(string name, float w = 100, float h = 100)
    {
        // Passing RectTransform to the constructor makes the transform a RectTransform, so the
        // cast holds; without it the cast would throw InvalidCastException.
        var rt = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        rt.gameObject.MakePrefab();
        rt.sizeDelta = new Vector2(w, h);
        return rt;
    }

    /// <summary>A UI object with a RectTransform of the given size at the given local position.</summary>
    public static RectTransform Ui(string name, Transform parent, float w = 200, float h = 60, float x = 0, float y = 0)
    {
        var rt = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        // With worldPositionStays false the local values are kept, so the size and position below
        // are relative to parent.
        rt.SetParent(parent, false);
        rt.sizeDelta = new Vector2(w, h);
        rt.localPosition = new Vector3(x, y, 0);
        return rt;
    }

    public static Text Label(Transform parent, string name, string text, float x = 0, float y = 0)
    {
        // Labels are always 400 by 60 and white, whatever their text.
        var t = Ui(name, parent, 400, 60, x, y).gameObject.AddComponent<Text>();
        t.text = text;
        t.color = Color.white;
        return t;
    }

    public static Image Img(Transform parent, string name, float w, float h, float x = 0, float y = 0)
    {
        var i = Ui(name, parent, w, h, x, y).gameObject.AddComponent<Image>();
        // Each image gets a blank sprite named after its object.
        i.sprite = BlankSprite(name);
        return i;
    }

    /// <summary>A button with an image and a "Text" child; target.method, when given, is its
    /// inspector onClick handler.</summary>
    public static Button Btn(Transform parent, string name, string label, Object target, string method, object arg, float x, float y)
    {
        var rt = Ui(name, parent, 300, 80, x, y);
        rt.gameObject.AddComponent<Image>();
        var b = rt.gameObject.AddComponent<Button>();
        // The label child is named "Text". HostApp.Screen prints it as "ButtonName/Text", and
        // GetComponentInChildren<Text> on the button returns it.
        Label(rt, "Text", label);
        // With no target, the button gets no persistent handler. When there is one, arg is passed
        // to method on each click, as the pause page's topic buttons do with their topic names.
        if (target != null)
            b.onClick.AddPersistentListener(target, method, arg);
        return b;
    }

    public static Slider Slide(Transform parent, string name, float y)
    {
        var s = Ui(name, parent, 400, 40, 0, y).gameObject.AddComponent<Slider>();
        // Every slider built here runs from 0 to 1.
        s.minValue = 0;
        s.maxValue = 1;
        return s;
    }

    #endregion
}
