// The level scene (build index 2): the objects the level's scripts look up, wired as they expect,
// and the level's input commands (touch controls, swipe, tilt, a tap on the camera texture).
//   dpad DX DY     drag the stick's nub by (DX, DY) pixels and keep holding it ("lift Dpad" lets go)
//   swipe DX DY    press the screen, a frame, release it (DX, DY) pixels away, a frame
//   tilt X         tilt the device: Input.acceleration = (X, 0, 0)
//   touch NAME     touch the camera texture where the world object NAME is
//   level          print the round: player, camera, fire wall, platforms, props, tags, time, the
//                  enemies, barrels, walls, loose props and tags in view, kills, barrels, companion
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LORRITRO.CFG;
using LORRITRO.MobileInput;

public static class LevelScene
{
    static readonly Vector3 PlayerStart = new Vector3(-1.2f, 0.5f);

    public static void Build()
    {
        var cfg = CFG.Instance;
        var pm = Resources.Load<PopupManager>("PopupManager");
        new GameObject("EventSystem").AddComponent<EventSystem>();
        // The persistent music object comes with the bundles; a level started first makes its own.
        if (GameObject.FindGameObjectWithTag("music") == null)
        {
            var music = new GameObject("Music");
            music.tag = "music";
            music.AddComponent<AudioSource>();
        }

        // The pools wake first: every weapon takes the "Bullets" pool when it wakes.
        var pooler = Root<ObjectPooler>("ObjectPooler");
        pooler.pools = new List<ObjectPool> { new ObjectPool(null, 3, null) { propGroup = LevelContent.Decor } };
        Pool("Effects", LevelContent.Effect);
        Pool("Particles", LevelContent.Particle);
        Pool("Bullets", LevelContent.Bullet);
        Pool("Grenades", LevelContent.Grenade);
        pooler.gameObject.SetActive(true);

        var cam = Root<GameCamera>("Main Camera");
        cam.tag = "MainCamera";
        var camera = cam.gameObject.AddComponent<Camera>();
        camera.orthographicSize = 4;
        cam.transform.position = new Vector3(0, 0, -10);
        // The well's sides, moving with the camera.
        LevelContent.Box(LevelContent.Child("WallLeft", cam.transform, -2.5f), 0.4f, 20, false);
        LevelContent.Box(LevelContent.Child("WallRight", cam.transform, 2.5f), 0.4f, 20, false);

        var spawner = Root<StageSpawner>("StageSpawner");
        float half = LevelContent.TilesPerPlatform * LevelContent.TileSize / 2;
        // The first row (elevation 0) at -1.5: the player stands on row k below the k-th floor mark
        // (-3, -5, ...), so his floors are the elevation, which starts the biomes and their toasts.
        spawner.leftSpawner = LevelContent.Child("LeftSpawner", spawner.transform, -0.4f - half, -1.5f).transform;
        spawner.rightSpawner = LevelContent.Child("RightSpawner", spawner.transform, 0.4f + half, -1.5f).transform;
        spawner.platformPrefab = LevelContent.Platform.GetComponent<PlatformGen>();
        spawner.maxPlatforms = 5;
        spawner.verticalGap = 2;
        spawner.noiseMag = 0.6f;

        var fire = Root<FireWall>("FireWall");
        fire.transform.position = new Vector3(0, 20);
        LevelContent.Box(fire.gameObject, 6, 4, true);
        fire.gameObject.AddComponent<SpriteRenderer>().sprite = LevelContent.Art("FireWall", 600, 400);

        var abilities = Root<AbilityManager>("AbilityManager");
        // The eight abilities OnPowerupUsed knows.
        abilities.MaxPowerups = 8;
        var companion = Root<Companion>("Companion");
        companion.transform.position = PlayerStart + new Vector3(1, 1);
        companion.LoadFromBundle = true;
        companion.ranks = cfg.ranks;
        companion.speed = 2;
        companion.HoverHeight = 1;
        companion.magnitude = 0.05f;

        var ui = BuildUi(cfg, pm, camera, abilities);

        var gm = Root<GameManager>("GameManager");
        gm.CFG = cfg;
        gm.settings = cfg.settings;
        gm.Ranks = cfg.ranks;
        gm.propsLibrary = LevelContent.Biomes[0];
        gm.descentSound = Content.Clip("Descent");
        gm.OnGameOverEvent = Content.Events["OnGameOver"];
        gm.OnFloorDescent = Content.Events["OnFloorDescent"];
        gm.playerPrefab = LevelContent.Player.GetComponent<Player>();
        LevelContent.Child("SFX", gm.transform).AddComponent<AudioSource>();

        foreach (var root in new Component[] { cam, spawner, fire, abilities, companion, ui })
            root.gameObject.SetActive(true);
        var player = UnityEngine.Object.Instantiate(gm.playerPrefab, PlayerStart, Quaternion.identity);
        cam.follow = player.transform;
        // Last: its Start (the level start, which looks up the player, SFX and music) follows the
        // other scene scripts' Start, whose listeners it calls.
        gm.gameObject.SetActive(true);

        foreach (var c in new Dictionary<string, Action<string>> {
            ["dpad"] = Dpad, ["swipe"] = Swipe, ["tilt"] = a => Input.SetAcceleration(new Vector3(Commands.Num(a), 0, 0)),
            ["touch"] = Touch, ["level"] = a => Console.WriteLine(State()) })
            Commands.table[c.Key] = c.Value;
    }

    /// <summary>The canvas tagged "canvas" (with its "FullScreen" sibling): camera texture, HUD and
    /// pause, screen effects, toast, touch controls and their layout editor, the fade.</summary>
    static RectTransform BuildUi(CFG cfg, PopupManager pm, Camera camera, AbilityManager abilities)
    {
        var ui = Content.Ui("UI", null, 1080, 1920);
        ui.gameObject.SetActive(false);
        var canvas = Content.Ui("Canvas", ui, 1080, 1920);
        canvas.gameObject.tag = "canvas";
        canvas.gameObject.AddComponent<Canvas>();
        canvas.gameObject.AddComponent<CanvasScaler>();
        canvas.gameObject.AddComponent<ScreensizedCavasScaler>();
        Content.Ui("FullScreen", ui, 1080, 1920);

        var view = Content.Ui("CameraTexture", canvas, 1080, 1920).gameObject.AddComponent<CameraTexture>();
        LevelContent.Field(view, "camera", camera);
        view.layerMask = 1 << LevelContent.TagLayer;
        Trigger(view, EventTriggerType.PointerDown, "OnPointerDown");

        var hud = Content.Ui("HUD", canvas, 1080, 1920);
        hud.gameObject.AddComponent<Animator>();
        var pause = hud.gameObject.AddComponent<PauseGUI>();
        LevelContent.Field(pause, "topRect", Content.Ui("Header", hud, 1080, 180, 0, 870));
        LevelContent.Field(pause, "bottomRect", Content.Ui("Footer", hud, 1080, 0, 0, -960));
        pause.scoreText = Content.Label(hud, "Score", "0", 0, 880);
        pause.tagsText = Content.Label(hud, "Tags", "", 300, 880);
        pause.abilityImg = Content.Img(hud, "AbilityIcon", 100, 100, 450, 880);
        pause.tagCounter = Content.Ui("TagCounter", hud, 100, 100, 450, 760).gameObject.AddComponent<Animator>();
        Content.Btn(hud, "PauseButton", "II", pause, "SetPause", true, -450, 880).onClick.AddPersistentListener(pm, "ShowGenericPopup", pm.pausePage);
        Content.Btn(hud, "ResumeButton", "RESUME", pause, "SetPause", false, -450, 780).onClick.AddPersistentListener(pm, "DestroyPopup");

        var power = Content.Img(canvas, "PowerUp", 100, 100, 450, 880).gameObject.AddComponent<UIShake>();
        power.shakeMag = new Vector3(3, 3, 0);
        power.frequency = 2;
        abilities.abilityOverlay = Content.Ui("AbilityOverlay", canvas, 1080, 1920);
        abilities.abilityToast = Content.Ui("AbilityToast", canvas, 800, 120, 0, 400);
        abilities.abilityToast.gameObject.AddComponent<Animator>();
        Content.Label(abilities.abilityToast, "ToastText", "");

        var fx = Content.Ui("ScreenEffects", canvas, 1080, 1920).gameObject.AddComponent<ScreenEffects>();
        fx.gameObject.AddComponent<Animator>();
        fx.speedLines = Hidden(Content.Ui("SpeedLines", fx.transform, 1080, 1920));
        fx.abilityAlert = Hidden(Content.Ui("AbilityAlert", fx.transform, 1080, 1920));
        fx.ResumeOverlay = Hidden(Content.Label(fx.transform, "ResumeOverlay", "GET READY").transform);
        fx.tintPanel = Content.Img(fx.transform, "Tint", 1080, 1920);
        fx.overlayPanel = Content.Img(fx.transform, "Overlay", 1080, 1920);
        fx.slowMoCurve = AnimationCurve.Linear(0, 0, 1, 1);

        var touch = Content.Ui("TouchInputs", canvas, 1080, 600, 0, -960).gameObject.AddComponent<TouchInputs>();
        touch.settings = cfg.settings;
        touch.jumpButton = TouchButton(touch, "Jump", CFG.ControlsCFG.jump_pos, "OnJumpButtonDown", "OnJumpButtonUp");
        touch.fireButton = TouchButton(touch, "Fire", CFG.ControlsCFG.fire_pos, "OnFireButtonDown", "OnFireButtonUp");
        touch.abilityButton = TouchButton(touch, "Ability", CFG.ControlsCFG.ability_pos, "OnAbilityButtonDown", "OnAbilityButtonUp");
        // The stick (moved by DragInputs, no button itself) holds the base the controls hide, which
        // holds the nub: the nub's EventTrigger (dragged) and Button are what DragInputs turns off.
        var stick = Content.Img(touch.transform, "Stick", 300, 80, CFG.ControlsCFG.stick_pos.x, CFG.ControlsCFG.stick_pos.y);
        var dpadBase = Content.Img(stick.transform, "DpadBase", 250, 250);
        touch.dpad = TouchButton(touch, "Dpad", Vector2.zero, null, "OnDpadDragRelease", dpadBase.transform);
        Trigger(touch.dpad, EventTriggerType.Drag, "OnDpadDrag", touch);

        var edit = Content.Ui("DragInputs", canvas, 1080, 1920).gameObject.AddComponent<DragInputs>();
        edit.enabled = false;
        edit.canvasGroup = edit.gameObject.AddComponent<CanvasGroup>();
        edit.blocker = Content.Img(edit.transform, "Blocker", 1080, 1920);
        edit.alphaSlider = Content.Slide(edit.blocker.transform, "Alpha", 300);
        Content.Btn(edit.blocker.transform, "SaveButton", "SAVE", edit, "Save", null, -200, 150);
        Content.Btn(edit.blocker.transform, "CancelButton", "CANCEL", edit, "Cancel", null, 200, 150);
        edit.blocker.gameObject.SetActive(false);
        edit.fireBtn = (RectTransform)touch.fireButton.transform;
        edit.jumpBtn = (RectTransform)touch.jumpButton.transform;
        edit.abilityBtn = (RectTransform)touch.abilityButton.transform;
        edit.stickBtn = (RectTransform)stick.transform;

        var fade = Content.Img(canvas, "FadeToWhite", 1080, 1920).gameObject.AddComponent<FadeToWhite>();
        fade.image = canvas.GetComponent<Canvas>();
        return ui;
    }

    /// <summary>A touch button: its EventTrigger calls the TouchInputs handlers on press and release.</summary>
    static Button TouchButton(TouchInputs touch, string name, Vector2 pos, string down, string up, Transform parent = null)
    {
        var b = Content.Btn(parent ?? touch.transform, name, name.ToUpper(), null, null, null, pos.x, pos.y);
        if (down != null)
            Trigger(b, EventTriggerType.PointerDown, down, touch);
        Trigger(b, EventTriggerType.PointerUp, up, touch);
        return b;
    }

    static void Trigger(Component on, EventTriggerType type, string method, UnityEngine.Object target = null)
    {
        var trigger = on.GetComponent<EventTrigger>() ?? on.gameObject.AddComponent<EventTrigger>();
        var entry = new EventTrigger.Entry { eventID = type };
        entry.callback.AddPersistentListener(target ?? on, method);
        trigger.triggers.Add(entry);
    }

    static GameObject Hidden(Transform t)
    {
        t.gameObject.SetActive(false);
        return t.gameObject;
    }

    /// <summary>An inactive root object with the component; it wakes when activated.</summary>
    static T Root<T>(string name) where T : Component
    {
        var g = new GameObject(name);
        g.SetActive(false);
        return g.AddComponent<T>();
    }

    static void Pool(string name, GameObject effect)
    {
        var pool = Root<EffectsPool>(name);
        pool.poolName = name;
        pool.effectPrefab = effect;
        pool.gameObject.SetActive(true);
    }

    static void Dpad(string a)
    {
        var n = Commands.Split(a, 2);
        Commands.Pointer(Commands.Find("Dpad"), new Vector2(n.nums[0], n.nums[1]), EventTriggerType.Drag);
    }

    static void Swipe(string a)
    {
        var n = Commands.Split(a, 2);
        var from = new Vector3(540, 960);
        Input.SetMousePosition(from);
        Input.SetMouseButton(0, true);
        Engine.Frame();
        Input.SetMousePosition(from + new Vector3(n.nums[0], n.nums[1]));
        Input.SetMouseButton(0, false);
        Engine.Frame();
    }

    /// <summary>Presses the camera texture at the point that shows NAME, as CameraTexture maps it.</summary>
    static void Touch(string a)
    {
        var target = Commands.Find(a).transform.position;
        var camera = GameCamera.main;
        Vector3 min = camera.ViewportToWorldPoint(Vector3.zero), max = camera.ViewportToWorldPoint(Vector3.one);
        var view = (RectTransform)Commands.Find("CameraTexture").transform;
        var r = view.rect;
        var local = new Vector3(r.x + r.width * (target.x - min.x) / (max.x - min.x), r.y + r.height * (target.y - min.y) / (max.y - min.y));
        var data = new PointerEventData(EventSystem.current) { position = view.TransformPoint(local) };
        EventSystem.SendPointer(view.gameObject, EventTriggerType.PointerDown, data);
    }

    static string State()
    {
        var p = GameManager.player;
        var rows = UnityEngine.Object.FindObjectsOfType<PlatformGen>().Select(x => x.transform.position.y).DefaultIfEmpty().ToArray();
        var props = UnityEngine.Object.FindObjectsOfType<PlatformProp>().GroupBy(x => x.name.Replace("(Clone)", "")).Select(g => g.Key + " " + g.Count());
        var sources = new[] { GameManager.SFX, p?.GetComponent<AudioSource>() }.Where(s => s != null).ToArray();
        var sfx = string.Join(" ", sources.SelectMany(s => s.oneShots).Select(c => c.name));
        foreach (var s in sources)
            s.oneShots.Clear();
        // The enemies (> or < their facing), barrels, walls, loose props and tags within the camera's height.
        var near = UnityEngine.Object.FindObjectsOfType<Transform>()
            .Where(t => (t.GetComponent<Enemy>() ?? t.GetComponent<Barrel>() ?? t.GetComponent<PropWall>() ?? t.GetComponent<LooseProp>()
                    ?? (Component)t.GetComponent<Collectable>()) != null
                && Mathf.Abs(t.position.y - Camera.main.transform.position.y) < 4)
            .Select(t => string.Format("{0} ({1:0.00}, {2:0.00}){3}", t.name.Replace("(Clone)", ""), t.position.x, t.position.y,
                t.GetComponent<Enemy>() == null ? "" : t.localScale.x > 0 ? " >" : " <"));
        var comp = UnityEngine.Object.FindObjectOfType<Companion>().transform;
        return string.Format(
            "player {0}  camera y {1:0.00}  firewall y {2:0.00}\n" +
            "floors {3}  platforms {4} (rows {5:0}..{6:0})  tiles {7}  props {8}: {9}\n" +
            "enemies {10}  tags {11}  ability {12} {13}  paused {14}  timeScale {15:0.00}  bullets shot {16} hit {17}\n" +
            "sfx: {18}\n" +
            "near: {19}\n" +
            "kills {20}  barrels {21}  companion ({22:0.00}, {23:0.00}) bob {24:0.00}",
            p == null ? "none" : string.Format("({0:0.00}, {1:0.00}) v ({2:0.00}, {3:0.00}){4}", p.transform.position.x, p.transform.position.y,
                p.Velocity.x, p.Velocity.y, p.IsDead ? " dead" : ""),
            Camera.main.transform.position.y, UnityEngine.Object.FindObjectOfType<FireWall>().transform.position.y,
            GameManager.Score, rows.Length, rows.Max(), rows.Min(),
            UnityEngine.Object.FindObjectsOfType<PlatformTile>().Length, PlatformProp.ActiveProps, string.Join(", ", props),
            Enemy.ActiveEnemies, AbilityManager.Tags, AbilityManager.HasAbility, AbilityManager.inst.ActiveAbility, GameManager.IsPaused,
            Time.timeScale, CFG.Stats.data.BulletsShot, CFG.Stats.data.BulletsHit, sfx, string.Join(", ", near),
            CFG.Stats.data.EnemiesKilled, CFG.Stats.data.BarrelsExploded, comp.position.x, comp.position.y,
            comp.Cast<Transform>().Select(t => t.localPosition.y).LastOrDefault());
    }
}
