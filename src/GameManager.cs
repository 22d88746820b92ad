/*
 * Runs one round of play from static state. OnLevelStart resets score, flags, retries and the
 * random seed, finds the player and audio sources, and raises onNewGame. Update then scores a
 * floor each time the player drops below the next descent line. Death, retry, pause and gameplay
 * events arrive through static methods, which fan out to UnityAction callbacks and named
 * CustomEvents. Several of these statics reach inst or SFX, so they need a live manager whose
 * OnLevelStart has run. Settings live in GameSaveData and are saved on quit or when focus is lost.
 */
using UnityEngine;
using LORRITRO;
using UnityEngine.Events;

public class GameManager : MonoBehaviour
{
    public LORRITRO.CFG.CFG CFG;
    public static float INPUT_SENSITIVITY { get { return Settings.INPUT_SENSITIVITY; } set { Settings.INPUT_SENSITIVITY = value; } }
    public static GameSaveData Settings { get { return GameSaveData.inst; } }
    public GameSaveData settings;

    public static int Score { get; set; }
    public static int SEED { get; private set; }
    public static float rand { get; private set; }
    public static bool NewHighscore { get; private set; }

    /// <summary>
    /// Counts RAND calls so that its cached value is redrawn on every third call.
    /// </summary>
    private static int count = 0;


    public static AudioSource SFX = null;
    public static AudioSource MUSIC;

    public static Player player;
    public AudioClip descentSound;
    public CustomEvent OnGameOverEvent;
    public CustomEvent OnFloorDescent;

    public static UnityAction onDescent;
    public static UnityAction onItemCollect;
    public static UnityAction onNewGame;
    public static UnityAction onPauseChanged;
    public static UnityAction<int> onPowerupUsed;

    public static GameManager inst;

    private Stats myStats;

    public BiomeData propsLibrary;
    public Ranks Ranks;

    public static float LevelStartTime;

    public static bool GameOver;
    public static bool IsDead;
    public static bool IsPaused;

    public int expGiven;
    public static int retrys;
    public float descentHeight = 2f;
    /// <summary>
    /// This is the height the player must pass below to score the next floor. It starts at -3 and
    /// drops by descentHeight per floor.
    /// </summary>
    private float nextDescent = -3;


    public Player playerPrefab;
    
    [HideInInspector] public GameObject angel;
    [HideInInspector] public GameObject husk;
    [HideInInspector] public GameObject touchInputs;


    /// <summary>
    /// Equivalent to retrys &lt; MaxRetrys. With MaxRetrys 2, the calls made at retrys 0 and 1
    /// pass, and the count then reaches 2, which blocks further retries.
    /// </summary>
    public static bool CanRetry { get { return retrys <= LORRITRO.CFG.CFG.GameCFG.MaxRetrys - 1; } }

    void Awake()
    {
        // A second manager destroys its own object and leaves the static slot to the first; the
        // manager of a reloaded scene takes it, since the old one is destroyed by then.
        if(inst != null)
        {
            Destroy(this.gameObject);
            return;
        }

        inst = this;
    }

    public void Start()
    {
        // A second manager, destroyed in Awake, starts no round.
        if (inst != this)
            return;
        Application.targetFrameRate = 30;

        GameOver = false;

        myStats = Stats.GetNewStats(myStats);

        OnLevelStart();
    }

    private void InitRemoteVars()
    {
        var eventSys = FindObjectOfType<UnityEngine.EventSystems.EventSystem>();
        if(eventSys != null)
            eventSys.pixelDragThreshold = (int)UnityEngine.RemoteSettings.GetFloat("drag_threshold");
    }

    void OnDisable()
    {
        // The static callbacks outlive this object, so they are cleared here to drop handlers from
        // an unloaded scene; onPauseChanged and onPowerupUsed are not cleared. A second manager
        // leaves the round's handlers.
        if (inst != this)
            return;
        onNewGame = null;
        onItemCollect = null;
        onDescent = null;
    }

    void OnApplicationQuit()
    {
        Settings.Save();
    }

    void OnApplicationFocus(bool focusStatus)
    {
        if(!focusStatus)
            Settings.Save();
    }

    public void OnLevelStart()
    {
        CFG = LORRITRO.CFG.CFG.Instance;

        LORRITRO.CFG.CFG.GM = this;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        

        LORRITRO.Unlockables.MedalData.ResetAllVars(false);

        player = FindObjectOfType<Player>();
        SFX = transform.Find("SFX").GetComponentInChildren<AudioSource>();
        MUSIC = GameObject.FindGameObjectWithTag("music").GetComponentInChildren<AudioSource>();

        Time.timeScale = 1;
        LevelStartTime = Time.unscaledTime;

        IsDead = IsPaused = GameOver = false;
        // Clearing retrys here gives each new round its full retry allowance.
        Score = retrys = AbilityManager.Tags = 0;
        AbilityManager.HasAbility = false;
        nextDescent = -3;

        InitRemoteVars();

        Stats.Reset();


        // Int addition wraps on overflow, so SEED can be any int, including a negative one.
        SEED = System.Guid.NewGuid().GetHashCode() + Random.Range(1, 100000);
        Random.InitState(SEED);
        rand = Random.Range(-1f, 1f);

        if (onNewGame != null)
            onNewGame();

        GameAnalytics.OnLevelStart();

        PlayerGhost.CreateGhosts();
    }

    

    void Update()
    {
        if (player != null)
        {
            // At most one floor is scored per frame. With descentHeight 2, crossing -3 scores 1
            // and moves the line to -5; crossing -5 scores 2 and moves it to -7.
            if (player.transform.position.y < nextDescent)
            {
                SFX.PlayOneShot(descentSound);

                nextDescent = nextDescent - descentHeight;
                Score++;
                OnFloorDescent.InvokeEvent();

                if (onDescent != null)
                    onDescent();
            }
        }
    }


    void LateUpdate()
    {
        // Unity's random state is reseeded every frame from the current SEED plus the rendered
        // frame count. A fresh SEED and rand are then drawn, so rand changes each frame as well as
        // in RAND.
        Random.InitState(SEED + Time.renderedFrameCount);
        SEED = System.Guid.NewGuid().GetHashCode() + Random.Range(1, 100000);
        rand = Random.Range(-1f, 1f);
    }



    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawLine(new Vector3(-10, nextDescent, 0), new Vector3(10, nextDescent));
    }

    public static void SetPaused(bool paused)
    {
        if (paused != IsPaused)
        {
            IsPaused = paused;

            if (onPauseChanged != null)
                onPauseChanged();

            // Listeners run before timeScale changes, so during the callback they still see the
            // old scale.
            Time.timeScale = paused ? 0f : 1f;
        }
    }

    public static float RAND()
    {
        count++;

        // Calls 1 and 2 return the cached rand. Call 3 resets the counter and draws a new value in
        // [-1, 1].
        if(count > 2)
        {
            count = 0;
            rand = Random.Range(-1f, 1f);
        }

        return rand;
    }

    public static void OnPlayerDeath()
    {
        
        Screen.sleepTimeout = SleepTimeout.SystemSetting;

        // The score is zeroed before SetHighscore, so a flagged player records 0.
        if (LORRITRODebug.DebugManager.ISCHEATER)
            Score = 0;

        LORRITRO.CFG.CFG.Stats.SetHighscore(Score);

        GameAnalytics.OnLevelEnd("death");
        GameOver = true;

        // GameOver is already true when the popup opens and the event fires.
        PopupManager.inst.ShowGameOver();
        inst.OnGameOverEvent.InvokeEvent();

    }

    public static void ItemCollected(Collectable item)
    {
        CustomEvent.InvokeEvent("OnTagCollected");

        if (onItemCollect != null)
            onItemCollect();

        if(item != null)
            GameAnalytics.OnItemCollected(item.name, item.touched);
    }

    public static void OnPowerupUsed(int powerupIndex)
    {
        CustomEvent.InvokeEvent("OnAbilityUsed");

        Debug.Log("UsedPowerupIndex: " + powerupIndex, inst);

        if (onPowerupUsed != null)
            onPowerupUsed(powerupIndex);
    }

    public static void OnLongFall(int height)
    {
        CustomEvent.InvokeEvent("OnHoleMade");

        SFX.PlayOneShot(LORRITRO.CFG.CFG.Sounds.PlayerHighLand);
        ScreenEffects.ScreenShake(LORRITRO.CFG.CFG.EffectsCFG.LongShakeDuration, LORRITRO.CFG.CFG.EffectsCFG.LongShakeMagnitude);
        ScreenEffects.PlayImpact(LORRITRO.CFG.CFG.EffectsCFG.PlatformBreakEffectDuration, LORRITRO.CFG.CFG.EffectsCFG.PlatformBreakEffectCurve);

    }

    public static void OnShortFall(int height)
    {
        // The comparison is strict, so a fall exactly equal to MinShake_FallDist does not shake.
        if (height > LORRITRO.CFG.CFG.GameCFG.MinShake_FallDist)
            ScreenEffects.ScreenShake(LORRITRO.CFG.CFG.EffectsCFG.ShortShakeDuration, LORRITRO.CFG.CFG.EffectsCFG.ShortShakeMagnitude);
    }
    public static void OnEnemyKilled()
    {
        // After game over these events are no longer raised.
        if (GameOver)
            return;

        CustomEvent.InvokeEvent("OnEnemyDeath");

    }
    public static void OnBarrelExplode()
    {
        if (GameOver)
            return;

        CustomEvent.InvokeEvent("OnBarrelExploded");
    }

    public static void Retry()
    {
        if (!CanRetry)
            return;

        // The count rises before the coroutine runs, so a second call during the animation sees
        // the updated limit.
        retrys++;
        inst.StartCoroutine(inst._Retry());
    }

    private System.Collections.IEnumerator _Retry()
    {
        // angel and husk must already be set by whoever handled the death, because the animation
        // and the respawn position both read them.
        GameManager.IsDead = false;

        var goWindow = Object.FindObjectOfType<ModalWindow>();
        var cam = Object.FindObjectOfType<GameCamera>();
        var firewall = Object.FindObjectOfType<FireWall>();

        goWindow.Hide();
        firewall.Reset();
        StartCoroutine(FadeToWhite.Instance.Retry());

        float t = 0;
        Vector3 start = angel.transform.position;
        // The move uses scaled deltaTime, so it takes about one second at timeScale 1 and makes no
        // progress while timeScale is 0.
        while(t < 1)
        {
            t += Time.deltaTime;
            angel.transform.position = Vector3.Lerp(start, husk.transform.position, t);

            yield return new WaitForEndOfFrame();
        }


        // The new player spawns at the corpse, and then the camera, the static player reference
        // and the companion are pointed at it.
        Player newPlayer = Instantiate(playerPrefab, husk.transform.position, Quaternion.identity);

        cam.follow = newPlayer.transform;

        GameManager.player = newPlayer;


        //Setup Companion's target
        var comp = Object.FindObjectOfType<Companion>();
        comp.target = comp.defaultTarget = newPlayer.transform;

        //Destroy the Corpse
        Destroy(husk);
        Destroy(angel);

        // onNewGame fires here as it does at level start, so subscribers reset for the continued
        // run.
        if (onNewGame != null)
            onNewGame();

        GameManager.GameOver = false;

        yield return null;
    }

    public static System.Collections.IEnumerator TimeCurve(float duration, AnimationCurve curve)
    {
        float t = 0;
        // The scale is captured once, so the curve multiplies the timeScale in force when the
        // effect began. Unscaled delta keeps time advancing even when the curve drives timeScale
        // to 0. Example: with duration 0.5 and a start scale of 1, timeScale at 0.25 s equals
        // curve(0.5). Time.timeScale is left at the last value set.
        float timescale = Time.timeScale;
        while(t < duration)
        {
            t += Time.unscaledDeltaTime;
            Time.timeScale = curve.Evaluate(t / duration) * timescale;

            yield return new WaitForEndOfFrame();
        }
    }
}
