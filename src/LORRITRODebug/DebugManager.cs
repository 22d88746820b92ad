/*
 * Runs the in-game debug overlay: a single DebugManager instance drawn with Unity's immediate-mode
 * GUI, with toggles that open nested frames for cheats, live config tuning, status readouts,
 * social data, popups and music. Each frame derives from DebugFrame, which draws nothing while
 * hidden and calls VisibilityChanged whenever its visibility flips, so subclasses look up scene
 * objects only at that moment. Update watches for a one-second F1 hold to switch DebugMode, and
 * OnGUI then lays the toolbar and frames out under a shared scale matrix. A coroutine samples
 * frame rate once a second into a rolling graph and a running average. Shared static helpers draw
 * text, float, int, enum and progress-bar widgets, and the float and int fields also change their
 * value while the mouse drags across them.
 */
using LORRITRO.CFG;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;
namespace LORRITRODebug
{
    public class DebugManager : MonoBehaviour
    {
        /// <summary>
        /// Scales the GUI from a 1080-pixel-wide reference, doubled, and is fixed when the class is
        /// first used. On a 1080-wide screen it is 2; on 540 it is 1.
        /// </summary>
        public static float GUISCALE = Screen.width / 1080f * 2;
        /// <summary>
        /// Logical canvas size in scaled units, also fixed at first use: a 1080x1920 screen gives
        /// 540x960, so later resolution changes are not followed.
        /// </summary>
        private static float Width = Screen.width / GUISCALE;
        private static float Height = Screen.height / GUISCALE;

        private static Stopwatch stopWatch = new Stopwatch();

        public static bool DebugMode = false;
        public static bool ISCHEATER = false;

        public RenderTexture screenTexture;

        /// <summary>
        /// Static pass-throughs to the debug config. CheatsFrame writes the same flags through its
        /// own cached reference, so both paths change one shared value.
        /// </summary>
        public static bool SpawnProps
        {
            get
            {
                return LORRITRO.CFG.CFG.DebugCFG.SPAWN_PROPS;
            }
            set
            {
                LORRITRO.CFG.CFG.DebugCFG.SPAWN_PROPS = value;
            }
        }
        public static bool TileColliders
        {
            get
            {
                return LORRITRO.CFG.CFG.DebugCFG.USE_TILECOLLIDERS;
            }
            set
            {
                LORRITRO.CFG.CFG.DebugCFG.USE_TILECOLLIDERS = value;
            }
        }
        public static bool FirewallUpdate
        {
            get
            {
                return LORRITRO.CFG.CFG.DebugCFG.ENABLE_FIREWALL;
            }
            set
            {
                LORRITRO.CFG.CFG.DebugCFG.ENABLE_FIREWALL = value;
            }
        }
        /// <summary>
        /// Read-only here. While true, neither the F1 hold nor the version button can switch
        /// DebugMode.
        /// </summary>
        public static bool DebugLocked
        {
            get
            {
                return LORRITRO.CFG.CFG.DebugCFG.DEBUG_LOCKED;
            }
        }

        /// <summary>
        /// Base panel. The Visible setter is the only way isVisible becomes true, so
        /// VisibilityChanged always runs before the first DrawFrame that draws anything, and
        /// subclasses rely on it to set up cached state.
        /// </summary>
        class DebugFrame
        {
            private bool isVisible;
            public bool Visible
            {
                get
                {
                    return isVisible;
                }
                set
                {
                    // Setting the same value again does nothing, so setting Visible from a toggle
                    // every GUI pass only calls VisibilityChanged on an actual change, both when
                    // opening and when closing.
                    if (value == isVisible) return;
                    isVisible = value;
                    VisibilityChanged();
                }
            }

            Vector2 _scroll;
            bool isScrollable = true;
            protected float maxHeight = 200;
            protected string headerLabel = "debug frame";

            public virtual void DrawFrame()
            {
                if (!isVisible) return;
                GUILayout.BeginVertical("textarea", GUILayout.ExpandWidth(false), GUILayout.MaxHeight(maxHeight));
                if (isScrollable)
                _scroll = GUILayout.BeginScrollView(_scroll);
                
                DrawHeader();
                DrawContent();
                if (isScrollable)
                GUILayout.EndScrollView();
                
                // Resets the colours that subclasses set while drawing, so the next frame is not
                // tinted by them.
                GUI.backgroundColor = GUI.contentColor = Color.white;
                GUILayout.EndVertical();
            }

            protected virtual void DrawHeader()
            {

            }
            protected virtual void DrawContent()
            {
                GUILayout.Box("Empty frame", GUILayout.ExpandHeight(true));
            }

            protected virtual void VisibilityChanged()
            {

            }
        }

        /// <summary>
        /// Cheat panel. It acts on arrays of particle systems, tiles and platforms gathered when
        /// its visibility last changed; objects created after that are left out until the frame is
        /// closed and reopened.
        /// </summary>
        class CheatsFrame : DebugFrame
        {
            ParticleSystem[] particles;
            PlatformTile[] tiles;
            PlatformGen[] platforms;

            int _particleCount;
            bool particle_Toggle;
            bool tileScript_Toggle;
            bool tileCollider_Toggle;

            GUIStyle btnStyle;
            GameSaveData settings;
            DebugCFG debug;

            /// <summary>
            /// Runs on both opening and closing. It also builds btnStyle, which every toggle and
            /// button in this frame needs, so drawing before the first visibility change would have
            /// no style.
            /// </summary>
            protected override void VisibilityChanged()
            {
                settings = LORRITRO.CFG.CFG.Settings;
                debug = LORRITRO.CFG.CFG.DebugCFG;

                particles = FindObjectsOfType<ParticleSystem>();
                tiles = FindObjectsOfType<PlatformTile>();
                platforms = FindObjectsOfType<PlatformGen>();

                btnStyle = new GUIStyle("textarea");
                btnStyle.alignment = TextAnchor.MiddleCenter;
                btnStyle.fontSize = 20;
                btnStyle.fixedHeight = 50;
                // The colour on the normal state is red and on the pressed-on state is green, so
                // the toggles show off in red and on in green.
                btnStyle.normal.textColor = Color.red;
                btnStyle.onNormal.textColor = Color.green;

                maxHeight = 150;
            }

            Vector2 scroll;
            bool showToggles;
            bool showControls;
            bool showBundles;
            /// <summary>
            /// The header is itself a toggle: the caller passes in the expanded state and stores
            /// what comes back, and the section body is skipped while it is false.
            /// </summary>
            bool DrawSubHeader(string label, bool toggled)
            {
                return GUILayout.Toggle(toggled,label,"textarea");
            }
            protected override void DrawContent()
            {
                GUILayout.BeginHorizontal();
                GUILayout.EndHorizontal();
                scroll = GUILayout.BeginScrollView(scroll);

                DrawTogglesGUI();
                DrawBundlesGUI();
                DrawControlsGUI();

                GUILayout.EndScrollView();
            }

            void DrawTogglesGUI()
            {
                // These toggles write straight into the config object, so a change takes effect on
                // the same GUI pass.
                showToggles = DrawSubHeader("Debug toggles:", showToggles);
                if (!showToggles) return;
                GUILayout.BeginHorizontal();
                debug.SPAWN_PROPS = GUILayout.Toggle(debug.SPAWN_PROPS, "SpawnProps", btnStyle);
                debug.USE_TILECOLLIDERS = GUILayout.Toggle(debug.USE_TILECOLLIDERS, "TileColliders", btnStyle);
                debug.ENABLE_FIREWALL = GUILayout.Toggle(debug.ENABLE_FIREWALL, "FirewallUpdate", btnStyle);
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();
                // The three buttons flip a flag local to this frame rather than reading the
                // objects. Each flag starts false, so the first press of Particles plays every
                // cached system and the next press stops them.
                if (GUILayout.Button("Particles", btnStyle))
                {
                    DebugParticleToggle(!particle_Toggle);
                }
                if (GUILayout.Button("TileScripts", btnStyle))
                {
                    DebugTileScriptToggle(!tileScript_Toggle);                
                }
                if (GUILayout.Button("TileColliders", btnStyle))
                {
                    DebugTileColliderToggle(!tileCollider_Toggle);
                }
                GUILayout.EndHorizontal();
            }
            void DrawControlsGUI()
            {
                showControls = DrawSubHeader("Controls", showControls);
                if (!showControls) return;
                // The enum picker returns either the old value or the clicked one, and that result
                // is written back into the saved settings.
                settings.INPUT_MODE = DrawEnumSelection(settings.INPUT_MODE);
                GUILayout.BeginHorizontal();
                if (GUILayout.Button("Up 1 Platform", btnStyle))
                {
                    // MoveElevation subtracts floors times descentHeight from the player's y, so
                    // -1 raises the player by one descent height and 1 lowers them by one.
                    MoveElevation(-1);
                }
                if (GUILayout.Button("Down 1 Platform", btnStyle))
                {
                    MoveElevation(1);
                }
                GUILayout.EndHorizontal();
                DrawRanksGUI();
                DrawAbilityGUI();
            }

            private void DrawAbilityGUI()
            {
                // Skipped until an AbilityManager instance exists, so the row only appears during
                // play.
                if (AbilityManager.inst == null) return;

                GUIStyle abilityButton = new GUIStyle("button");
                abilityButton.fixedWidth = 40;
                abilityButton.fixedHeight = 40;

                GUILayout.BeginHorizontal();
                GUILayout.Label("Abilities:\nHotkeys");
                // One numbered button per powerup slot, from 0 to MaxPowerups-1. A click forces
                // that slot's powerup and logs the index.
                for (int i = 0; i < AbilityManager.inst.MaxPowerups; i++)
                {
                    if (GUILayout.Button(i + "", abilityButton))
                    {
                        AbilityManager.ForceUsePowerup(i);
                        Console.Log("abilityButton " + i);
                    }
                }
                GUILayout.EndHorizontal();
            }

            private void DrawBundlesGUI()
            {
                showBundles = DrawSubHeader("Asset Bundles", showBundles);
                if (!showBundles) return;
                // These two labels read their versions from the other source than their text
                // names, so they show CFG.BundleVersion under "Bundle version" and
                // AssetBundleManager.bundleVersion under "CFG version".
                GUILayout.Label("Bundle version: " + LORRITRO.CFG.CFG.BundleVersion);
                GUILayout.Label("CFG version: " + AssetBundleManager.bundleVersion);
                // The text field writes back each pass, so editing it changes the server URL right
                // away for the next bundle reload.
                AssetBundleManager.serverURL = DrawTextField("Bundle URL: ", AssetBundleManager.serverURL);
                GUILayout.BeginHorizontal();
                LORRITRO.CFG.CFG.DebugCFG.LOAD_FROM_BUNDLES = GUILayout.Toggle(LORRITRO.CFG.CFG.DebugCFG.LOAD_FROM_BUNDLES, "Load from server", btnStyle);
                if (GUILayout.Button("Reload bundles", btnStyle))
                {
                    Game.LoadBundles();
                }
                GUILayout.EndHorizontal();
            }

            private void DrawRanksGUI()
            {
                GUIStyle btnSmall = new GUIStyle("button") { fixedHeight = 30 };
                Ranks rank = LORRITRO.CFG.CFG.Rank;
                GUI.contentColor = Color.white;
                GUILayout.BeginHorizontal();
                if (GUILayout.Button("-",btnSmall, GUILayout.Width(30)))
                {
                    // Passes the negative of the current experience to GiveExp, which lowers it by
                    // the full amount.
                    rank.GiveExp(-rank.Exp);
                }

               
                // One rect is shared by an invisible slider and the progress bar drawn over it, so
                // dragging across the bar sets Exp directly; the float from the slider is cut down
                // to an int.
                Rect progRect = GUILayoutUtility.GetRect(10, 30, GUILayout.ExpandWidth(true));
                rank.Exp = (int)GUI.HorizontalSlider(progRect, rank.Exp, 0, rank.NextLevel);
                DrawProgressBar(progRect, rank.Exp + " / " + rank.NextLevel, rank.ExpProgress);

                if (GUILayout.Button("+", btnSmall, GUILayout.Width(30)))
                {
                    // Gives the gap up to one below NextLevel: with Exp 40 and NextLevel 100 this
                    // calls GiveExp(59).
                    rank.GiveExp(rank.NextLevel - rank.Exp - 1);
                }
                
                GUILayout.EndHorizontal();
            }

            void MoveElevation(int floors)
            {
                // The player is looked up on each press, and the press does nothing when there is
                // no Player in the scene.
                Player player = FindObjectOfType<Player>();
                if (player != null)
                {
                    player.transform.position -= Vector3.up * GameManager.inst.descentHeight * floors;
                }
            }

            /// <summary>
            /// Stores the requested state, then plays or stops every cached system. _particleCount
            /// adds up the live particle counts read on each system as it is toggled.
            /// </summary>
            public void DebugParticleToggle(bool enabled)
            {
                particle_Toggle = enabled;
                _particleCount = 0;
                foreach (ParticleSystem particle in particles)
                {
                    if (enabled)
                        particle.Play();
                    else
                        particle.Stop();
                    _particleCount += particle.particleCount;
                }
            }

            /// <summary>
            /// Turning a PlatformTile component off stops its Unity callbacks such as Update, but
            /// its GameObject stays active.
            /// </summary>
            public void DebugTileScriptToggle(bool enabled)
            {
                tileScript_Toggle = enabled;
                foreach (PlatformTile t in tiles)
                {
                    t.enabled = enabled;
                }
            }

            /// <summary>
            /// Sends the state to each cached platform, which then switches colliders on its own
            /// tiles.
            /// </summary>
            public void DebugTileColliderToggle(bool enabled)
            {
                tileCollider_Toggle = enabled;
                foreach (PlatformGen p in platforms)
                {
                    p.SetTileCollidersEnabled(enabled);
                }
            }

        }

        /// <summary>
        /// Read-only readouts. The player and firewall are found when the frame is toggled, and the
        /// speed line is skipped if no player was found then.
        /// </summary>
        class StatusFrame : DebugFrame
        {
            Player player;


            FireWall fireWall;
            protected override void VisibilityChanged()
            {
                player = FindObjectOfType<Player>();
                fireWall = FindObjectOfType<FireWall>();
            }

            protected override void DrawContent()
            {
                GUILayout.Label("Misc:", "textarea");
                if (player != null)
                {
                    GUILayout.Label(string.Format("Player_Speed: {0:0.0000}", player.SpeedMod));
                }
                GUILayout.Label("ActiveTiles: " + PlatformTile.ActiveTiles);
                GUILayout.Label("ActiveProps: " + PlatformProp.ActiveProps);
                GUILayout.Label("ActiveEnemies: " + Enemy.ActiveEnemies);
                // Shows the raw accelerometer vector from Input.acceleration, which gives live
                // tilt data on devices that have one.
                GUILayout.Label("TiltRaw: " + Input.acceleration);

                GUILayout.Label("SaveData:", "textarea");
                GUILayout.Label("stickPos: " + LORRITRO.CFG.CFG.ControlsCFG.stick_pos);
                GUILayout.Label("firePos: " + LORRITRO.CFG.CFG.ControlsCFG.fire_pos);
                GUILayout.Label("jumpPos: " + LORRITRO.CFG.CFG.ControlsCFG.jump_pos);
                GUILayout.Label("abilityPos: " + LORRITRO.CFG.CFG.ControlsCFG.ability_pos);
                GUILayout.Label("compaion: " + LORRITRO.CFG.CFG.Settings.selectedCompanion);
            }
        }

        /// <summary>
        /// Live editor for the config fields. Every field writes its parsed or dragged value back
        /// to the config on each GUI pass.
        /// </summary>
        class CFGFrame : DebugFrame
        {
            protected override void VisibilityChanged()
            {
                // Widens the scroll limit each time visibility changes, so this frame may grow
                // taller than the 200 default.
                maxHeight = 400;
            }

            Vector2 cfgScroll;
            protected override void DrawContent()
            {
                if (GUILayout.Button("Reload Scene:"))
                {
                    // Reloads the active scene by build index, so values already read from the
                    // config by scene objects are read again.
                    UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
                }
                cfgScroll = GUILayout.BeginScrollView(cfgScroll, GUILayout.Width(150));
                GUIStyle categoryLabel = new GUIStyle("textarea");
                categoryLabel.fontStyle = FontStyle.Bold;

                GUILayout.Label("Player:", categoryLabel);
                LORRITRO.CFG.CFG.PlayerCFG.speed = DrawFloatField(" Speed: ", LORRITRO.CFG.CFG.PlayerCFG.speed);
                LORRITRO.CFG.CFG.PlayerCFG.maxSpeed = DrawFloatField(" MaxSpeed: ", LORRITRO.CFG.CFG.PlayerCFG.maxSpeed);
                LORRITRO.CFG.CFG.PlayerCFG.accelSpeed = DrawFloatField(" AccelSpeed: ", LORRITRO.CFG.CFG.PlayerCFG.accelSpeed);
                LORRITRO.CFG.CFG.PlayerCFG.Gravity = DrawFloatField(" Gravity: ", LORRITRO.CFG.CFG.PlayerCFG.Gravity);
                LORRITRO.CFG.CFG.PlayerCFG.FireDelay = DrawFloatField(" FireDelay: ", LORRITRO.CFG.CFG.PlayerCFG.FireDelay);
                LORRITRO.CFG.CFG.PlayerCFG.KnockbackForce = DrawFloatField(" Knockback: ", LORRITRO.CFG.CFG.PlayerCFG.KnockbackForce);
                LORRITRO.CFG.CFG.PlayerCFG.recoilForce = DrawFloatField(" Recoil: ", LORRITRO.CFG.CFG.PlayerCFG.recoilForce);

                GUILayout.Label("Enemy:", categoryLabel);
                LORRITRO.CFG.CFG.EnemyCFG.Gravity = DrawFloatField(" Gravity: ", LORRITRO.CFG.CFG.EnemyCFG.Gravity);
                LORRITRO.CFG.CFG.EnemyCFG.FireDelay = DrawFloatField(" FireDelay: ", LORRITRO.CFG.CFG.EnemyCFG.FireDelay);
                LORRITRO.CFG.CFG.EnemyCFG.KnockbackForce = DrawFloatField(" Knockback: ", LORRITRO.CFG.CFG.EnemyCFG.KnockbackForce);
                LORRITRO.CFG.CFG.EnemyCFG.recoilForce = DrawFloatField(" Recoil: ", LORRITRO.CFG.CFG.EnemyCFG.recoilForce);

                GUILayout.Label("Firewall:", categoryLabel);
                LORRITRO.CFG.CFG.FirewallCFG.speed = DrawFloatField(" Speed: ", LORRITRO.CFG.CFG.FirewallCFG.speed);
                LORRITRO.CFG.CFG.FirewallCFG.maxSpeed = DrawFloatField(" MaxSpeed: ", LORRITRO.CFG.CFG.FirewallCFG.maxSpeed);
                LORRITRO.CFG.CFG.FirewallCFG.maxDistance = DrawFloatField(" MaxDist: ", LORRITRO.CFG.CFG.FirewallCFG.maxDistance);
                LORRITRO.CFG.CFG.FirewallCFG.accelSpeed = DrawFloatField(" AccelSpeed: ", LORRITRO.CFG.CFG.FirewallCFG.accelSpeed);
                // Integer fields go through DrawIntField, so typing "3.7" stores 3.
                LORRITRO.CFG.CFG.FirewallCFG.graceFloors = DrawIntField(" StartFloor: ", LORRITRO.CFG.CFG.FirewallCFG.graceFloors);

                GUILayout.Label("Game:", categoryLabel);
                LORRITRO.CFG.CFG.GameCFG.PlatformHeight = DrawFloatField(" PlatformDist: ", LORRITRO.CFG.CFG.GameCFG.PlatformHeight);
                LORRITRO.CFG.CFG.GameCFG.MinShake_FallDist = DrawIntField(" MinFallDist: ", LORRITRO.CFG.CFG.GameCFG.MinShake_FallDist);

                GUILayout.Label("Biomes:", categoryLabel);
                // The biome list comes from InitializeOnLoad and can be null if loading found
                // nothing, in which case only the header is drawn.
                if (biomes != null)
                {
                    foreach (BiomeData b in biomes)
                    {
                        GUILayout.BeginHorizontal();
                        // An unlabelled toggle in a narrow column turns each biome on or off; the
                        // number beside it edits the biome's start elevation.
                        b.enabled = GUILayout.Toggle(b.enabled, string.Empty, GUILayout.Width(10));
                        b.startElevation = DrawIntField(b.name + ": ", b.startElevation);
                        GUILayout.EndHorizontal();
                    }
                }


                GUI.contentColor = Color.white;
                GUILayout.EndScrollView();
            }
        }

        /// <summary>
        /// Shows login state, the local user and the highscore list. It casts
        /// SocialManager.platform to FBPlatform each pass, and that cast throws
        /// InvalidCastException if the platform is another type.
        /// </summary>
        class SocialFrame : DebugFrame
        {
            protected override void DrawContent()
            {
                GUI.contentColor = Color.white;

                FBPlatform fb = (FBPlatform)SocialManager.platform;

                GUILayout.Label("Logged in: " + fb.IsLoggedIn);

                // User and score are only read once logged in, and a missing picture falls back to
                // the shared white pixel texture.
                bool foundUser = fb.IsLoggedIn && fb.LocalUser != null;
                bool foundScore = fb.IsLoggedIn && fb.LocalScore != null;
                

                Rect userPicRect = GUILayoutUtility.GetRect(32, 32, GUILayout.ExpandWidth(false));
                Texture2D image = foundUser && fb.LocalUser.Picture != null ? fb.LocalUser.Picture : pixel;
                GUI.DrawTexture(userPicRect, image);

                string perms = string.Empty;
                // Permissions are listed only while logged in, one per line as the key and its
                // bool.
                if (fb.IsLoggedIn)
                foreach (KeyValuePair<string, bool> p in fb.perms)
                {
                    perms += "\n" + p.Key + " " + p.Value;
                }

                // Shown in a TextField rather than a Label so the text can be selected; the
                // returned edit is discarded, so the text does not change.
                GUILayout.TextField("Name: " + (foundUser ? fb.LocalUser.Name : "N/A") +
                    "\nID: " + (foundUser ? fb.LocalUser.ID : "N/A") +
                    "\nScore: " + (foundScore ? fb.LocalScore.Score + string.Empty : "N/A") +
                    "\nPerms: " + perms
                    );


                GUILayout.Label("Scores:");

                Score[] scores = Highscores.inst.GetScores();

                foreach (Score s in scores)
                {
                    GUILayout.BeginHorizontal();
                    Rect scorePicRect = GUILayoutUtility.GetRect(32, 32, GUILayout.ExpandWidth(false));
                    // Entries without an image draw the white pixel as a placeholder.
                    Texture2D scoreImage = s.image != null ? s.image : pixel;
                    GUI.DrawTexture(scorePicRect, scoreImage);
                    GUILayout.Label(s.name + " " + s.score);
                    GUILayout.EndHorizontal();
                }
            }
        }

        /// <summary>
        /// Buttons that open popups through PopupManager, which is cached when visibility changes.
        /// </summary>
        class GUIFrame : DebugFrame
        {
            PopupManager popupManager;

            protected override void VisibilityChanged()
            {
                popupManager = PopupManager.inst;
            }

            protected override void DrawContent()
            {
                GUIStyle btn = new GUIStyle("button");
                btn.fixedHeight = 40;
                GameObject canvas = GameObject.FindGameObjectWithTag("canvas");

                // A red background shows that no object tagged "canvas" was found this pass. The
                // buttons are still drawn, but the && means a click only acts when the canvas
                // exists.
                GUI.backgroundColor = canvas == null ? Color.red : Color.white;

                if (GUILayout.Button("Popup Scores", btn) && canvas != null)
                {
                    popupManager.ShowScores();
                }
                if (GUILayout.Button("Popup GameOver", btn) && canvas != null)
                {
                    popupManager.ShowGameOver();
                }
                if (GUILayout.Button("Popup Rewards", btn) && canvas != null)
                {
                    popupManager.ShowRewards();
                }
            }
        }

        /// <summary>
        /// Music picker over the clips in the sound config. The AudioSource is found by the "music"
        /// tag on the first visibility change and kept afterwards.
        /// </summary>
        class MusicFrame : DebugFrame
        {
            AudioSource AudioSource;

            AudioClip[] Music
            {
                get { return LORRITRO.CFG.CFG.Sounds.BackgroundMusic_Selection; }
            }

            protected override void VisibilityChanged()
            {
                if (AudioSource == null)
                {
                    AudioSource = GameObject.FindGameObjectWithTag("music").GetComponent<AudioSource>();
                }
            }

            protected override void DrawContent()
            {
                GUIStyle button = new GUIStyle("button");
                button.fixedHeight = 50;

                GUILayout.BeginVertical();

                // Nothing is listed until both the clip array and the source exist. The clip now
                // assigned is drawn green, and a click assigns a new clip and starts it playing.
                if (Music != null && AudioSource != null)
                {
                    for (int i = 0; i < Music.Length; i++)
                    {
                        GUI.backgroundColor = Music[i] == AudioSource.clip ? Color.green : Color.white;
                        if (GUILayout.Button(Music[i].name, button))
                        {
                            AudioSource.clip = Music[i];
                            AudioSource.Play();
                        }
                    }
                }

                
                GUILayout.EndVertical();
            }
        }
        /// <summary>
        /// One instance of each frame lives for this component's lifetime, so scroll positions and
        /// toggle states last between openings.
        /// </summary>
        CheatsFrame cheatsFrame = new CheatsFrame();
        CFGFrame cfgFrame = new CFGFrame();
        StatusFrame statusFrame = new StatusFrame();
        SocialFrame socialFrame = new SocialFrame();
        MusicFrame musicFrame = new MusicFrame();
        GUIFrame guiFrame = new GUIFrame();

        /// <summary>
        /// -1 means no F1 hold is being timed; otherwise it holds the unscaled time at which the
        /// hold began.
        /// </summary>
        float inputTimer = -1;

        /// <summary>
        /// Runs once when the runtime loads, with no DebugManager instance, so it may only touch
        /// statics. It makes the shared console if it is missing and loads the biome data from the
        /// "biomes" bundle.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        public static void InitializeOnLoad()
        {
            if (console == null)
            {
                console = new Console();
            }
            biomes = AssetBundleManager.LoadAll<BiomeData>("biomes");
        }
        private void Start()
        {
            // Only the first instance stays; later copies destroy their GameObject and return
            // before subscribing to anything.
            if(inst != null)
            {
                Destroy(gameObject);
                return;
            }
            else
            inst = this;

            QualitySettings.vSyncCount = LORRITRO.CFG.CFG.VSyncCount;
            Application.targetFrameRate = LORRITRO.CFG.CFG.TargetFrameRate;
            // Starts the one-second frame-rate sampler that feeds FPS and the graph.
            StartCoroutine(FPS_CLOCK(1));

            // In the editor the Unity log goes through this console only when LOG_IN_EDITOR is
            // set; in a build it always does.
            if (LORRITRO.CFG.CFG.DebugCFG.LOG_IN_EDITOR || !Application.isEditor)
                UnityEngine.Debug.unityLogger.logHandler = console;

            GameManager.onNewGame += OnNewGame;
            // A 1x1 white texture is kept as a solid-colour brush for the FPS graph and as the
            // picture fallback in SocialFrame.
            pixel = new Texture2D(1, 1);
            pixel.SetPixel(0, 0, Color.white);
            pixel.Apply();
        }

        void OnNewGame()
        {

        }

        void OnDisable()
        {
            // Balances the subscription made in Start. For a duplicate that never subscribed,
            // removing a handler that was never added does nothing.
            GameManager.onNewGame -= OnNewGame;
        }
        void Update()
        {
            // Holding F1 for one second of unscaled time toggles DebugMode. Pressed at 10.0, it
            // toggles at 11.0 or later, and the timer is then reset, so holding on toggles again
            // about a second later. Releasing early resets the timer.
            if(Input.GetKey(KeyCode.F1) && !DebugLocked)
            {
                if(inputTimer == -1) {
                    inputTimer = Time.unscaledTime;
                }
                if(Time.unscaledTime - inputTimer >= 1)
                {
                    DebugMode = !DebugMode;
                    inputTimer = -1;

                    if (DebugMode)
                        GameAnalytics.OnDebugMenuVisited();
                }
            }
            else
            {
                inputTimer = -1;
            }

            // R reloads the active scene on any key press, whether or not debug mode is on.
            if (Input.GetKeyDown(KeyCode.R)) {
                SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
            }
        }

        /// <summary>
        /// OnGUI runs several times per frame, once for layout and then for each event, so every
        /// frame must make the same sequence of layout calls on each pass.
        /// </summary>
        void OnGUI()
        {
            GUIStyle console_btn = new GUIStyle("textarea");
            console_btn.fontSize = (int)(console_btn.fontSize * GUISCALE);
            console_btn.fixedHeight = 30;
            console_btn.wordWrap = false;
            console_btn.alignment = TextAnchor.MiddleCenter;

            // Multiplies the current GUI matrix by the scale and then a 10-unit shift, so on a 2x
            // scale the content starts 20 screen pixels in from the left.
            GUI.matrix *= Matrix4x4.Scale(Vector3.one * GUISCALE) 
                * Matrix4x4.Translate(new Vector3(10,0,0));

            // The version button and cheater banner are drawn even with debug mode off; everything
            // after the return is debug-only.
            DrawVersionNumber();
            DrawCheaterBanner();

            if (!DebugMode) return;


            // Draws everything that follows at 75% opacity.
            GUI.color = new Color(1, 1, 1, .75F);

            DrawFPS();

            GUILayout.BeginHorizontal();
            // Each toolbar toggle goes through the frame's Visible setter, so a click here fires
            // that frame's VisibilityChanged.
            cheatsFrame.Visible = GUILayout.Toggle(cheatsFrame.Visible, "Cheats", console_btn);
            ShowConsole = GUILayout.Toggle(ShowConsole, "Console", console_btn);
            cfgFrame.Visible = GUILayout.Toggle(cfgFrame.Visible, "CFG", console_btn);
            statusFrame.Visible = GUILayout.Toggle(statusFrame.Visible, "Info", console_btn);
            socialFrame.Visible = GUILayout.Toggle(socialFrame.Visible, "Social", console_btn);
            guiFrame.Visible = GUILayout.Toggle(guiFrame.Visible, "GUI", console_btn);
            musicFrame.Visible = GUILayout.Toggle(musicFrame.Visible, "Music", console_btn);

            GUILayout.FlexibleSpace();

            GUILayout.EndHorizontal();

            // Cheats take a full row; below it one horizontal row holds the CFG frame, then a
            // column with social and status, then a column with GUI and music. Begin and End calls
            // must stay paired for layout to work.
            cheatsFrame.DrawFrame();
            GUILayout.BeginHorizontal();

            cfgFrame.DrawFrame();

            GUILayout.BeginVertical();
            socialFrame.DrawFrame();
            statusFrame.DrawFrame();
            GUILayout.FlexibleSpace();
            GUILayout.EndVertical();

            GUILayout.BeginVertical();
            guiFrame.DrawFrame();
            musicFrame.DrawFrame();
            GUILayout.EndVertical();

            GUILayout.FlexibleSpace();

            GUILayout.EndHorizontal();
            GUILayout.FlexibleSpace();

            Console.DrawGUIConsole(ShowConsole);

            // Once either cheat-capable frame is open the flag latches on, and nothing in this
            // class clears it again.
            if (cheatsFrame.Visible || cfgFrame.Visible)
            {
                ISCHEATER = true;
            }

        }

        private void DrawCheaterBanner()
        {
            // The space is reserved on every pass, even with no banner drawn, so the toolbar
            // always starts 50 units down.
            GUILayout.Space(50);

            if (ISCHEATER)
            {
                GUI.contentColor = Color.red;
                // The -10 offsets the 10-unit shift set in OnGUI, so the banner starts at the
                // screen's left edge and spans the full scaled width.
                GUI.Label(new Rect(-10, 0, Screen.width / GUISCALE, 20), "CHEATER!!", "box");
            }
        }

        private void DrawVersionNumber()
        {
            GUIStyle versionStyle = new GUIStyle("label");

            // Placed 35 units above the bottom of the height fixed at first use. A click toggles
            // debug mode at once, unless debug is locked.
            if (GUI.Button(new Rect(0, Height - 35, 100, 20), "V" + LORRITRO.CFG.CFG.VersionNumber, versionStyle))
            {
                if (!DebugLocked)
                    DebugMode = !DebugMode;
            }
        }

        internal static DebugManager inst;
        bool ShowConsole;

        public static float FPS;
        static Console console;
        static BiomeData[] biomes;
        int num_FPS_samples;
        int total_FPS;

        /// <summary>
        /// Rolling window of the most recent per-second readings, at most MAX_FPS_SAMPLES long,
        /// used only for the graph.
        /// </summary>
        List<int> FPS_GRAPH = new List<int>();
        int MAX_FPS_SAMPLES = 30;

        static Texture2D pixel;
        /// <summary>
        /// Adds one reading to the lifetime totals used by GetAverageFPS and to the graph window,
        /// dropping the oldest reading once the window passes 30.
        /// </summary>
        void TrackFPS(int fps)
        {
            num_FPS_samples++;
            total_FPS += fps;
            FPS_GRAPH.Add(fps);
            if(FPS_GRAPH.Count > MAX_FPS_SAMPLES)
            {
                FPS_GRAPH.RemoveAt(0);
            }
        }
        void DrawFPS()
        {
            GUIStyle fpsStyle = new GUIStyle("label");
            fpsStyle.fontSize = 25;
            GUI.contentColor = Color.white;
            GUILayout.Label("FPS: " + FPS, fpsStyle, GUILayout.Width(100));

            // The last layout rect is the FPS label just drawn, and the graph is painted over it.
            Rect r = GUILayoutUtility.GetLastRect();

            GUI.Box(r, string.Empty);

            GUI.color = new Color(0, 1, 0, .5F);
            for (int i = 0; i < FPS_GRAPH.Count; i++)
            {
                // Each sample gets 1/30 of the label width. Height is relative to 30 fps, so 30
                // fills the label, 15 fills half, and higher readings are not clamped.
                float w = r.width / MAX_FPS_SAMPLES;
                float h = r.height * (FPS_GRAPH[i] / 30.0F);
                GUI.DrawTexture(new Rect(r.x + w * i, r.y + (r.height - h), w, h), pixel);
            }

            GUI.color = Color.white;
            GUI.contentColor = Color.white;
        }
        /// <summary>
        /// Counts frames across each real-time wait and divides by the real time that passed: 55
        /// frames over 1.02 s gives 53.9, rounded to 54. Real time is used so a changed timeScale
        /// does not skew the result.
        /// </summary>
        IEnumerator FPS_CLOCK(float frequency)
        {
            while (true)
            {
                int lastFrameCount = Time.frameCount;
                float lastTime = Time.realtimeSinceStartup;

                yield return new WaitForSecondsRealtime(frequency);

                float timeSpan = Time.realtimeSinceStartup - lastTime;
                int frameCount = Time.frameCount - lastFrameCount;

                FPS = Mathf.RoundToInt((frameCount / timeSpan));

                TrackFPS((int)FPS);
            }
        }

        /// <summary>
        /// Mean of every reading since start. Before the first reading both counts are 0, and the
        /// float division then gives NaN.
        /// </summary>
        public static float GetAverageFPS()
        {
            return inst.total_FPS / (float)inst.num_FPS_samples;
        }

        /// <summary>
        /// Label on the left and green editable text on the right. The function returns the text as
        /// it stands after this pass, so callers must store it to keep the edit.
        /// </summary>
        static string DrawTextField(string label, string value)
        {
            GUILayout.BeginHorizontal();
            GUI.contentColor = Color.white;
            GUILayout.Label(label, GUILayout.ExpandWidth(true));
            GUI.contentColor = Color.green;
            GUILayout.FlexibleSpace();
            string val = GUILayout.TextField(value + string.Empty);
            GUILayout.EndHorizontal();
            GUI.contentColor = Color.white;
            return val;
        }

        static int focusID;
        static float DrawFloatField(string label, float value)
        {
            // The value round-trips through two-decimal text every event, so finer precision is
            // lost. Text that is not a number, such as an emptied field, keeps the old value.
            float val;
            if (!float.TryParse(DrawTextField(label, String.Format("{0:0.00}", value)), out val))
                val = value;
            // The last rect is the horizontal group from DrawTextField, so the whole row, label
            // included, reacts to dragging.
            Rect rect = GUILayoutUtility.GetLastRect();
            // Control IDs are handed out in call order, so the same field gets the same ID on
            // every pass only while the layout order stays fixed.
            int id = GUIUtility.GetControlID(FocusType.Passive, rect);

            // A press inside the row marks it as the single dragged field; focusID is static, so
            // only one float or int field drags at a time.
            if (rect.Contains(Event.current.mousePosition) && Event.current.type == EventType.MouseDown)
            {
                focusID = id;
                Event.current.Use();
            }

            if (focusID == id && Event.current.type == EventType.MouseDrag)
            {
                // Horizontal mouse movement is added one unit per GUI pixel: a 5-pixel drag right
                // adds 5.0.
                val += Event.current.delta.x;
                Event.current.Use();
            }

            // Releasing the mouse, or pressing outside this row, ends the drag.
            if (Event.current.type == EventType.MouseUp || (Event.current.type == EventType.MouseDown && !rect.Contains(Event.current.mousePosition)))
            {
                focusID = -1;
            }



            return val;
        }

        /// <summary>
        /// Same drag logic as DrawFloatField, but the text is parsed as a float so decimals and
        /// drags accumulate, then cut toward zero on return: 3.7 plus a 0.5 drag returns 4.
        /// </summary>
        static int DrawIntField(string label, int value)
        {
            float val;
            if (!float.TryParse(DrawTextField(label, value + string.Empty), out val))
                val = value;
            Rect rect = GUILayoutUtility.GetLastRect();
            int id = GUIUtility.GetControlID(FocusType.Passive, rect);

            if (rect.Contains(Event.current.mousePosition) && Event.current.type == EventType.MouseDown)
            {
                focusID = id;
                Event.current.Use();
            }

            if (focusID == id && Event.current.type == EventType.MouseDrag)
            {
                val += Event.current.delta.x;
                Event.current.Use();
            }

            if (Event.current.type == EventType.MouseUp || (Event.current.type == EventType.MouseDown && !rect.Contains(Event.current.mousePosition)))
            {
                focusID = -1;
            }

            return (int)val;
        }
        /// <summary>
        /// value is the filled fraction, normally 0 to 1: with a 200-wide rect and 0.25, the red
        /// fill is 50 wide.
        /// </summary>
        static void DrawProgressBar(Rect rect, string text, float value)
        {
            GUI.contentColor = Color.white;
            GUI.Box(rect, text, "box");
            GUI.contentColor = Color.red;
            GUI.Box(new Rect(rect.x, rect.y, rect.width * value, rect.height), " ", "button");
            GUI.contentColor = Color.white;
        }
        /// <summary>
        /// Draws one button per enum name, lighting the current value white and the rest grey. It
        /// returns the clicked value, or the input when nothing was clicked. Names and values are
        /// matched by their shared index.
        /// </summary>
        static T DrawEnumSelection<T>(T enumVal)
        {
            GUIStyle buttonStyle = new GUIStyle("button");
            buttonStyle.fixedHeight = 50;
            buttonStyle.fontSize = 30;
            GUILayout.BeginHorizontal();

            string[] names = Enum.GetNames(typeof(T));
            Array values = Enum.GetValues(typeof(T));

            for (int i = 0; i < names.Length; i++)
            {
                GUI.contentColor = enumVal.Equals(values.GetValue(i)) ? Color.white : Color.grey;
                if (GUILayout.Button(names[i], buttonStyle))
                {
                    enumVal = (T)values.GetValue(i);
                }
            }

            GUILayout.EndHorizontal();
            return enumVal;
        }

        /// <summary>
        /// The stopwatch starts when its elapsed time is 0. Otherwise Restart zeroes it and
        /// starts it again.
        /// </summary>
        public static void BeginCodeStopWatch()
        {
            if (stopWatch.ElapsedMilliseconds == 0)
                stopWatch.Start();
            else
                stopWatch.Restart();
        }

        /// <summary>
        /// Reads the elapsed milliseconds before stopping, so the value returned is the one kept.
        /// It returns 0 if no timing has started, and the stopped total stays until the next
        /// BeginCodeStopWatch restarts it.
        /// </summary>
        public static long EndCodeStopWatch()
        {
            long time = stopWatch.ElapsedMilliseconds;
            stopWatch.Stop();
            return time;
        }

    }
}
