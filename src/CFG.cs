using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// One CFG asset is expected to be loaded; each instance becomes the static target for every
/// property below once Unity enables it.
/// </summary>
[CreateAssetMenu(menuName="CFG")]
public class CFG : ScriptableObject {

	//For testing
	public static DebugConfig DebugCFG = new DebugConfig();

	/// <summary>
	/// Set only in OnEnable, so every static property throws a null reference until a CFG asset has
	/// been enabled.
	/// </summary>
	private static CFG inst;
	
	public string versionNumber;
	public Ranks ranks;
	public Stats stats;
	public GameSaveData settings;
	public PlayerCFG playerPhysics;
	public FirewallCFG firewallCFG;
	public AbilityConfig abilityCFG;
	public EffectsConfig effectsCFG;
	public GUIConfig guiCFG;
	public SoundConfig sounds;

	/// <summary>
	/// Static and never serialized, so it is not stored in the asset; whatever assigns it must do
	/// so at runtime.
	/// </summary>
	public static GameManager GM;

	// properties
	public static Ranks Ranks => inst.ranks;
	public static Stats Stats => inst.stats;
	public static GameSaveData Settings => inst.settings;
	public static PlayerCFG PlayerCFG => inst.playerPhysics;
	public static FirewallCFG FirewallCFG => inst.firewallCFG;
	public static AbilityConfig AbilityCFG => inst.abilityCFG;
	public static EffectsConfig EffectsCFG => inst.effectsCFG;
	public static GUIConfig GUICFG => inst.guiCFG;
	public static SoundConfig Sounds => inst.sounds;
	public static string VersionNumber => inst.versionNumber;

	/// <summary>
	/// If several CFG assets are enabled, the last one enabled wins and the others are silently
	/// ignored.
	/// </summary>
	void OnEnable(){
		inst = this;
	}

	#region Config

	/// <summary>
	/// Held in a static field rather than the asset, so toggles reset to these defaults every time
	/// the domain reloads.
	/// </summary>
	[System.Serializable]
	public class DebugConfig {
		// Should the firewall be enabled?
		public bool ENABLE_FIREWALL = true;
		// Should the game use per sprite or per tile collision
		public bool USE_TILECOLLIDERS = true;
		// Spawn world nature props such as vines, rock, etc
        public bool SPAWN_PROPS = true;
    }

	/// <summary>
	/// A struct, so reading CFG.AbilityCFG yields a copy; editing that copy does not change the
	/// asset.
	/// </summary>
	[System.Serializable]
	public struct AbilityConfig {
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
	}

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
	}

	#endregion
}
