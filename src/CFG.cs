using UnityEngine;
using UnityEngine.SceneManagement;

namespace LORRITRO.CFG;

/// <summary>
/// One CFG asset is expected to be loaded; each instance becomes the static target for every
/// property below once Unity enables it.
/// </summary>
[CreateAssetMenu(menuName="CFG")]
public class CFG : ScriptableObject {

	//For testing
	public static DebugCFG DebugCFG = new DebugCFG();

	/// <summary>
	/// Set only in OnEnable, so every static property but Instance throws a null reference until a
	/// CFG asset has been enabled.
	/// </summary>
	private static CFG inst;
	
	public string versionNumber;
	// Version of the content in the asset bundles; the bundle's own CFG carries it
	public string bundleVersion;
	public int vSyncCount;
	public int targetFrameRate;
	public Ranks ranks;
	public Stats stats;
	public GameSaveData settings;
	public PlayerCFG playerPhysics;
	// Enemies use the same tuning asset type as the player
	public PlayerCFG enemyPhysics;
	public FirewallCFG firewallCFG;
	public AbilityCFG abilityCFG;
	public EffectsConfig effectsCFG;
	public GUIConfig guiCFG;
	public GameConfig gameCFG;
	public ControlsConfig controlsCFG;
	public SoundConfig sounds;

	/// <summary>
	/// Static and never serialized, so it is not stored in the asset; whatever assigns it must do
	/// so at runtime.
	/// </summary>
	public static GameManager GM;

	// properties
	public static CFG Instance => inst;
	public static Ranks Ranks => inst.ranks;
	public static Ranks Rank => inst.ranks;
	public static Stats Stats => inst.stats;
	public static GameSaveData Settings => inst.settings;
	public static PlayerCFG PlayerCFG => inst.playerPhysics;
	public static PlayerCFG EnemyCFG => inst.enemyPhysics;
	public static FirewallCFG FirewallCFG => inst.firewallCFG;
	public static AbilityCFG AbilityCFG => inst.abilityCFG;
	public static EffectsConfig EffectsCFG => inst.effectsCFG;
	public static GUIConfig GUICFG => inst.guiCFG;
	public static GameConfig GameCFG => inst.gameCFG;
	public static ControlsConfig ControlsCFG => inst.controlsCFG;
	public static SoundConfig Sounds => inst.sounds;
	public static string VersionNumber => inst.versionNumber;
	public static string BundleVersion => inst.bundleVersion;
	public static int VSyncCount => inst.vSyncCount;
	public static int TargetFrameRate => inst.targetFrameRate;

	/// <summary>
	/// Static rather than in the asset, so the hash read from the save survives the bundle's CFG
	/// replacing the local one.
	/// </summary>
	public static string Bundle_Hash { get; set; } = string.Empty;

	/// <summary>
	/// If several CFG assets are enabled, the last one enabled wins and the others are silently
	/// ignored.
	/// </summary>
	void OnEnable(){
		inst = this;
	}

	#region Config

	[System.Serializable]
	public struct EffectsConfig {
		public AnimationCurve PlatformBreakEffectCurve;
		public float PlatformBreakEffectDuration;
		public float LongShakeMagnitude;
		public float LongShakeDuration;
		public float ShortShakeMagnitude;
		public float ShortShakeDuration;
	}

	[System.Serializable]
	public class GameConfig {
		// Retries allowed per round
		public int MaxRetrys;
		// Falls of no more floors than this neither shake the screen nor tilt a platform
		public int MinShake_FallDist;
		// Enemies are kept within this distance of the centre on x
		public float EnemyScreenBounds;
		public float PlatformHeight;
	}

	/// <summary>
	/// The on-screen control layout; Save writes it to controls.json under
	/// Application.persistentDataPath and Load reads that file back over these values, if it exists.
	/// </summary>
	[System.Serializable]
	public class ControlsConfig {
		public Vector2 fire_pos;
		public Vector2 jump_pos;
		public Vector2 ability_pos;
		public Vector2 stick_pos;
		public float controlAlpha = 1;

		static string FilePath => Application.persistentDataPath + "/controls.json";

		public void Load() {
			if(System.IO.File.Exists(FilePath))
				JsonUtility.FromJsonOverwrite(System.IO.File.ReadAllText(FilePath), this);
		}

		public void Save() {
			System.IO.File.WriteAllText(FilePath, JsonUtility.ToJson(this));
		}
	}

	[System.Serializable]
	public struct GUIConfig {
		public float GameOverDelay;
		public float GameOverAnimTime;
		public float PopupAnimTime;
		public float PageTransitionTime;
	}

	/// <summary>
	/// Grouped under Inspector headers only; a clip left unassigned stays null.
	/// </summary>
	[System.Serializable]
	public struct SoundConfig {
		// Always Clips
		[Header("World")]
		public AudioClip FirewallAmbience;
		public AudioClip FirewallBurn;

		// Player Clips
		[Header("Player")]
		public AudioClip PlayerJump;
		public AudioClip PlayerShoot;
		public AudioClip PlayerFootstep;
		public AudioClip PlayerShortLand;
		public AudioClip PlayerHighLand;
		public AudioClip PlayerAngelState;

		// Ability Clips
		[Header("Ability")]
		public AudioClip AbilityUsed;
		public AudioClip AbilityDrill;
		public AudioClip AbilityBoots;
		public AudioClip AbilityFreeze;
		public AudioClip AbilitySpeedUp;
		public AudioClip AbilityBulletTime;
		public AudioClip AbilityClear;

		// Enemy Clips
		[Header("Enemies")]
		public AudioClip EnemyHit;
		public AudioClip EnemyShoot;
		public AudioClip EnemyDie;
		public AudioClip EnemySpeak;

		// Items Clip
		[Header("Items")]
		public AudioClip TagCollect;
		public AudioClip BarrelHit;
		public AudioClip BarrelExplode;

		// GUI Clips
		[Header("GUI")]
		public AudioClip GUIButtonPress;
		public AudioClip GUIPointTally;
		public AudioClip GUIExpTally;
		public AudioClip GUINewRank;

		// Music Clips
		[Header("Music")]
		public AudioClip BackgroundMusic;
		// The tracks the debug music panel offers
		public AudioClip[] BackgroundMusic_Selection;
	}

	#endregion
}

/// <summary>
/// Held in a static field rather than the asset, so toggles reset to these defaults every time
/// the domain reloads.
/// </summary>
[System.Serializable]
public class DebugCFG {
	// Should the firewall be enabled?
	public bool ENABLE_FIREWALL = true;
	// Should the game use per sprite or per tile collision
	public bool USE_TILECOLLIDERS = true;
	// Spawn world nature props such as vines, rock, etc
	public bool SPAWN_PROPS = true;
	// Keep captured logs out of the debug console
	public bool HIDE_LOGS = false;
	// Download the asset bundles from AssetBundleManager.serverURL instead of the local build
	public bool LOAD_FROM_BUNDLES = false;
	// Create the "Persistant Objects" once the bundles are loaded
	public bool LOAD_PERSISTANT_OBJECTS = true;
	// Route the log to the debug console in the editor too
	public bool LOG_IN_EDITOR = false;
	// Keep the debug overlay from being opened
	public bool DEBUG_LOCKED = false;
}

/// <summary>
/// A struct, so reading CFG.AbilityCFG yields a copy; editing that copy does not change the
/// asset.
/// </summary>
[System.Serializable]
public struct AbilityCFG {
	public float DrillDuration;
	public float PodDuration;
	public float BootsDuration;
	public float BootsBreakMod;
	public float FreezeDuration;
	public float BullettimeDuration;
	public float SpeedUpDuration;
	public float SpeedUpMod;
	public float ClearDuration;
	public float ClearImpactDuration;
	public float AbilityToastDuration;
	// Delay between using an ability and its activation sound
	public float AbilitySoundDelay;
	// How long the spinner cycles before it settles on the granted ability
	public float SpinnerDuration;
	public float PodEscapeDelay;
	public float NadeDuration;
	// One icon per ability, in ability index order
	public Sprite[] AbilityIcons;
	public GameObject DrillPrefab;
	public GameObject PodPrefab;
	public AudioClip AbilityUsed;

	// Toast texts
	public string DrillToast;
	public string ArmorToast;
	public string FreezeToast;
	public string BulletTimeToast;
	public string SpeedBootsToast;
	public string ClearToast;
	public string PodToast;
	public string NadesToast;

	// Activation clips
	public AudioClip DrillActivate;
	public AudioClip ArmorActivate;
	public AudioClip FreezeActivate;
	public AudioClip SpeedBootsActivate;
	public AudioClip ClearActivate;
	public AudioClip PodActivate;
	public AudioClip NadesActivate;
}
