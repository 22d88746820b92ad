// The level's prefabs and the "biomes" bundle, built in code with blank art: the player, the props
// of the biomes (enemies, barrels, walls, loose props, decorations), tags, spirits, husk, vehicles,
// the platform with its tiles, bullets and effects. Sizes are in world units.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class LevelContent
{
    public const int PlatformLayer = 8;
    public const int TagLayer = 9;
    public const int TilesPerPlatform = 12;
    public const float TileSize = 0.32f;

    public static GameObject Player, Platform, Bullet, Grenade, Effect, Particle, Drill, Pod;
    public static PlatformProp Decor;
    public static BiomeData[] Biomes;

    /// <summary>Builds the prefabs and the biomes (LevelConfig.Fill calls it before the configs use them).
    /// Props are placed 0.1 above their tile's centre, 0.06 below the platform's top, so their
    /// static colliders are raised to stand on it.</summary>
    public static void Build()
    {
        var angel = Prop("Angel", 0.2f, 0.3f);
        var husk = Prop("Husk", 0.3f, 0.16f);
        Player = BuildPlayer(husk, angel);

        Bullet = Projectile("PlayerBullet", 0.04f, 0);
        Grenade = Projectile("PlayerGrenade", 0.06f, 1);
        Effect = Prop("Effect", 0.3f, 0.3f);
        Effect.AddComponent<Animator>();
        Effect.AddComponent<Effect>();
        Particle = Content.Prefab("Particle");
        Particle.AddComponent<ParticleSystem>();

        Drill = Vehicle("Drill", false);
        var bit = Child("DrillBit", Drill.transform, 0, -0.3f);
        bit.tag = "platform_destroyer";
        Drill.GetComponent<Vehicle>().breaker = Box(bit, 0.3f, 0.3f, true);
        Drill.AddComponent<ParticleSystem>();
        Pod = Vehicle("Pod", true);
        Pod.GetComponent<Vehicle>().podExitAnim = "PodOpen";

        var tag = Prop("Tag", 0.16f, 0.16f);
        tag.layer = TagLayer;
        tag.AddComponent<Rigidbody2D>().gravityScale = 0.2f;
        tag.AddComponent<CircleCollider2D>().radius = 0.08f;
        var c = tag.AddComponent<Collectable>();
        c.attractorForce = 4;
        c.collectDelay = 0.5f;
        c.collectSound = Content.Clip("TagCollect");

        var enemy = BuildEnemy(angel, Prop("Devil", 0.2f, 0.3f), tag);
        var barrel = BuildBarrel();
        var wall = PlatformProp(Prop("Wall", 0.16f, 0.6f), true);
        Box(wall, 0.16f, 0.6f, false, 0.36f);
        wall.AddComponent<Animator>();
        wall.AddComponent<PropWall>().bulletSound = Content.Clip("WallHit");
        var crate = PlatformProp(Prop("Crate", 0.16f, 0.16f), false);
        Box(crate, 0.16f, 0.16f, true, 0.14f);
        crate.AddComponent<LooseProp>().floormask = 1 << PlatformLayer;
        var decor = PlatformProp(Content.Prefab("Decor"), false);
        Decor = decor.GetComponent<PlatformProp>();
        Decor.props = new[] {
            PlatformProp(Prop("Vine", 0.08f, 0.24f), false).GetComponent<PlatformProp>(),
            PlatformProp(Prop("Rock", 0.16f, 0.08f), false).GetComponent<PlatformProp>() };

        var sewers = Sheet("Sewers");
        Platform = BuildPlatform(sewers);
        Biomes = new[] {
            Biome("Sewers", 0, "THE SEWERS", sewers,
                new BiomeData.AuthoredPlatform[] { Row(0, 0), Row(1, 0), Row(2, 0), Row(3, 0), Row(4, 0), Row(5, 0), Row(6, 0.8f) },
                (enemy, 3), (barrel, 2), (crate, 2), (decor, 4), (wall, 1)),
            Biome("Caves", 10, "THE CAVES", Sheet("Caves"), new BiomeData.AuthoredPlatform[0],
                (enemy, 4), (barrel, 3), (crate, 1), (decor, 2), (wall, 2)),
        };
    }

    /// <summary>Registers the "biomes" bundle and the ghost marker PlayerGhost loads.</summary>
    public static void Register()
    {
        AssetBundle.Register("biomes", Biomes);
        var ghost = Prop("PlayerGhost", 0.24f, 0.32f);
        var label = Child("Name", ghost.transform, 0, 0.3f);
        ghost.AddComponent<PlayerGhost>().label = label.AddComponent<UnityEngine.UI.Text>();
        Resources.Register("PlayerGhost", ghost);
    }

    static GameObject BuildPlayer(GameObject husk, GameObject angel)
    {
        var p = Character("Player", 0.24f, 0.32f, new Vector2(-3, -8), new Vector2(3, 8), Vector2.zero);
        p.tag = "Player";
        var gun = Weapon<PlayerWeapon>("Gun", "shoot", p.transform, 0.2f);
        gun.effectObject = Prop("Flash", 0.08f, 0.08f, gun.transform).GetComponent<SpriteRenderer>();
        var breaker = Child("platformBreaker", p.transform, 0, -0.24f);
        breaker.tag = "platform_destroyer";
        Box(breaker, 0.3f, 0.24f, true);
        breaker.SetActive(false);
        var player = p.AddComponent<Player>();
        player.huskPrefab = husk;
        player.angelPrefab = angel;
        return p;
    }

    static GameObject BuildEnemy(GameObject angel, GameObject devil, GameObject tag)
    {
        var e = PlatformProp(Character("Enemy", 0.24f, 0.32f, new Vector2(-3, -8), new Vector2(3, 8), new Vector2(0.2f, 0)), false);
        // Raised like the other props, so that an enemy reused from the pool, still falling from
        // its death, lands on its tile instead of sinking through it.
        e.GetComponent<BoxCollider2D>().offset = e.transform.Find("Sprite").localPosition = new Vector2(0, 0.22f);
        var en = e.AddComponent<Enemy>();
        en.ccollider = en.hurtBox = e.GetComponent<BoxCollider2D>();
        en.myGun = Weapon<PlayerWeapon>("EnemyGun", "shoot", null, 0.2f, 0.26f);
        en.myKnife = Weapon<MeleeWeapon>("EnemyKnife", "stab", null, 0.15f, 0.26f);
        en.myKnife.FIRE_DELAY = 0.5f;
        // A stab kicks back as lightly as a shot (the enemy config sets the gun's recoil only).
        en.myKnife.RECOIL_FORCE = 0.01f;
        en.myKnife.fireSound = Content.Clip("Stab");
        en.angelPrefab = angel;
        en.devilPrefab = devil;
        en.deathSpawnObject = tag;
        en.tagSpawnOffset = new Vector3(0, 0.3f);
        en.shotSound = Content.Clip("EnemyHit");
        en.deathSound = Content.Clip("EnemyDie");
        return e;
    }

    static GameObject BuildBarrel()
    {
        var b = PlatformProp(Prop("Barrel", 0.24f, 0.28f), false);
        Box(b, 0.24f, 0.28f, false, 0.2f);
        b.AddComponent<AudioSource>();
        var breaker = Child("Breaker", b.transform);
        breaker.tag = "platform_destroyer";
        var blast = breaker.AddComponent<CircleCollider2D>();
        blast.isTrigger = true;
        blast.radius = 0.6f;
        breaker.SetActive(false);
        var barrel = b.AddComponent<Barrel>();
        barrel.platformBreaker = breaker;
        barrel.bulletSound = Content.Clip("BarrelHit");
        barrel.explodeSound = Content.Clip("BarrelExplode");
        barrel.onShot = new UnityEngine.Events.UnityEvent();
        return b;
    }

    /// <summary>The platform: one bounds collider and a breaker trigger over a row of tiles, each
    /// tile with its sprite, collider and kinematic body. Its sheet comes from the biome (a sheet in
    /// the prefab would make each tile's OnEnable fix the edges of a neighbour not awake yet).</summary>
    static GameObject BuildPlatform(PlatformSheet sheet)
    {
        var p = Content.Prefab("Platform");
        p.layer = PlatformLayer;
        float width = TilesPerPlatform * TileSize;
        Box(p, width, TileSize, false);
        var breaker = Box(p, width, TileSize, true);
        var tiles = Child("Tiles", p.transform);
        for (int i = 0; i < TilesPerPlatform; i++)
        {
            var t = Child("Tile_" + i, tiles.transform, (i + 0.5f) * TileSize - width / 2, 0);
            t.layer = PlatformLayer;
            t.AddComponent<SpriteRenderer>().sprite = sheet.platformSprites[0];
            Box(t, TileSize, TileSize, false);
            t.AddComponent<Rigidbody2D>().isKinematic = true;
            t.AddComponent<PlatformTile>();
        }
        var gen = p.AddComponent<PlatformGen>();
        Field(gen, "platformContainer", tiles.transform);
        Field(gen, "platformMask", (LayerMask)(1 << PlatformLayer));
        Field(gen, "breaker", breaker);
        return p;
    }

    static GameObject Vehicle(string name, bool solid)
    {
        var v = Character(name, 0.4f, 0.4f, new Vector2(0, -3), new Vector2(0, 3), Vector2.zero);
        v.GetComponent<CharacterBody>().Gravity = 10;
        v.GetComponent<BoxCollider2D>().enabled = solid;
        v.AddComponent<Vehicle>();
        return v;
    }

    /// <summary>A prefab moved by its CharacterBody (the body's own gravity is off), with a box,
    /// a sound source, an Animator (the weapons find it among their parents) and a sprite child.</summary>
    static GameObject Character(string name, float w, float h, Vector2 minVelocity, Vector2 maxVelocity, Vector2 damping)
    {
        var g = Content.Prefab(name);
        g.AddComponent<Rigidbody2D>().gravityScale = 0;
        Box(g, w, h, false);
        var body = g.AddComponent<CharacterBody>();
        body.Mass = 1;
        body.minVelocity = minVelocity;
        body.maxVelocity = maxVelocity;
        body.damping = damping;
        g.AddComponent<AudioSource>();
        g.AddComponent<Animator>();
        Prop("Sprite", w, h, g.transform);
        return g;
    }

    /// <summary>A gun or knife: a prefab when parent is null, else a child of parent.</summary>
    static T Weapon<T>(string name, string attackAnimation, Transform parent, float x, float y = 0.04f) where T : PlayerWeapon
    {
        var g = parent == null ? Content.Prefab(name) : Child(name, parent);
        g.transform.localPosition = new Vector3(x, y);
        g.AddComponent<AudioSource>();
        var w = g.AddComponent<T>();
        w.attackAnimation = attackAnimation;
        return w;
    }

    /// <summary>A bullet of the effect pools: tagged "bullet", a small ball moved by its body.</summary>
    static GameObject Projectile(string name, float radius, float gravityScale)
    {
        var b = Prop(name, radius * 2, radius * 2);
        b.tag = "bullet";
        b.AddComponent<Rigidbody2D>().gravityScale = gravityScale;
        b.AddComponent<CircleCollider2D>().radius = radius;
        b.AddComponent<Effect>();
        return b;
    }

    static GameObject PlatformProp(GameObject g, bool isObstacle)
    {
        var p = g.AddComponent<PlatformProp>();
        p.attachToPlatform = true;
        p.isObstacle = isObstacle;
        return g;
    }

    /// <summary>A prefab (or, given a parent, a child) showing a blank sprite of w x h units.</summary>
    static GameObject Prop(string name, float w, float h, Transform parent = null)
    {
        var g = parent == null ? Content.Prefab(name) : Child(name, parent);
        g.AddComponent<SpriteRenderer>().sprite = Art(name, (int)(w * 100), (int)(h * 100));
        return g;
    }

    static BiomeData.AuthoredPlatform Row(int relativeElevation, float offset)
    {
        return new BiomeData.AuthoredPlatform { relativeElevation = relativeElevation, offset = offset };
    }

    static PlatformSheet Sheet(string name)
    {
        var s = Content.Asset<PlatformSheet>(name);
        s.platformSprites = new[] { Art(name + "Tile0", 32, 32), Art(name + "Tile1", 32, 32), Art(name + "Tile2", 32, 32) };
        s.endCaps = new[] { Art(name + "CapLeft", 32, 32), Art(name + "CapRight", 32, 32) };
        s.tileSize = 32;
        return s;
    }

    /// <summary>A biome asset; it is copied once filled, as loading a saved asset would, so that
    /// its OnEnable sees the authored platforms.</summary>
    static BiomeData Biome(string name, int startElevation, string message, PlatformSheet sheet,
        BiomeData.AuthoredPlatform[] authored, params (GameObject prop, float probability)[] props)
    {
        var b = Content.Asset<BiomeData>(name);
        b.enabled = true;
        b.startElevation = startElevation;
        b.Message = message;
        b.platformData = sheet;
        b.maxPropsPerPlatform = 2;
        b.authoredPlatforms = authored;
        b.propData = new List<BiomeData.PropData>();
        foreach (var (prop, probability) in props)
            b.propData.Add(new BiomeData.PropData { name = prop.name, prop = prop.GetComponent<PlatformProp>(), probability = probability });
        var loaded = Object.Instantiate(b);
        loaded.name = name;
        return loaded;
    }

    public static GameObject Child(string name, Transform parent, float x = 0, float y = 0)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent, false);
        g.transform.localPosition = new Vector3(x, y);
        return g;
    }

    /// <summary>A box collider of w x h units, its centre y above the object.</summary>
    public static BoxCollider2D Box(GameObject g, float w, float h, bool trigger, float y = 0)
    {
        var b = g.AddComponent<BoxCollider2D>();
        b.size = new Vector2(w, h);
        b.offset = new Vector2(0, y);
        b.isTrigger = trigger;
        return b;
    }

    /// <summary>A blank sprite of w x h pixels at 100 pixels a unit.</summary>
    public static Sprite Art(string name, int w, int h)
    {
        var s = Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f), 100);
        s.name = name;
        return s;
    }

    /// <summary>Sets a private [SerializeField], as the inspector does.</summary>
    public static void Field(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }
}
