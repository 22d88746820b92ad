/*
 * In-game pause HUD that shows the score and the held ability, drives a tag counter animator, and
 * resizes header and footer panels from one 0–1 slider. Start subscribes to game, ability and
 * custom events and OnDisable removes the same handlers. Pausing takes effect at once. Resuming,
 * by button or on a new game after a retry, first shows a three-second realtime overlay. Because
 * it runs in edit mode, Update and OnValidate also resize the panels in the editor.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class PauseGUI : MonoBehaviour
{

	[SerializeField]
	private RectTransform topRect;
	[SerializeField]
	private RectTransform bottomRect;
	[SerializeField]
	private RectTransform container;

	public UnityEngine.UI.Text scoreText;
    public UnityEngine.UI.Text tagsText;
    public UnityEngine.UI.Image abilityImg;

    public Animator tagCounter;
    private Animator anim;
    public Sprite defaulttags;

    [Header("Animation")]
    [Range(0,1)]
    public float menuClosed ;

    void Start()
    {
        anim = GetComponent<Animator>();
        container = transform.parent.GetComponent<RectTransform>();

        // The sprite on the image at Start becomes the fallback, replacing any Inspector value.
        defaulttags = abilityImg.sprite;

        // These subscriptions are added on every Start and removed in OnDisable, so a reloaded
        // level's objects are the only ones they reach.
        AbilityManager.onNewAbility += OnNewAbilitySpin;
        GameManager.onNewGame += OnNewGame;
        CustomEvent.AddListener("OnTagCollected", OnTagCollected);
        CustomEvent.AddListener("OnNewAbility", OnNewAbility);
        CustomEvent.AddListener("OnAbilityUsed", OnAbilityUsed);
    }

    void OnNewAbilitySpin()
    {
        AbilityManager.RandomAbilitySpin(LORRITRO.CFG.CFG.AbilityCFG.SpinnerDuration);
    }

    void OnTagCollected()
    {
        // A count of zero is skipped, so the counter keeps its last state.
        if (AbilityManager.Tags == 0) return;
        tagCounter.SetInteger("tags", AbilityManager.Tags);
        Debug.Log(AbilityManager.Tags);
    }

    void OnNewAbility()
    {
        // One above maxTags, a value that the collected-tag handler never sets.
        tagCounter.SetInteger("tags", AbilityManager.maxTags+1);
        Debug.Log("newAbility");
    }

    void OnAbilityUsed()
    {
        tagCounter.SetInteger("tags", 0);
        abilityImg.sprite = defaulttags;
        Debug.Log("used ability");
    }
	
	// Update is called once per frame
	void Update ()
    {
		scoreText.text = string.Format("{0}", GameManager.Score);
        
        // This runs every frame, so the image follows AbilityManager even after a handler has set
        // it.
        abilityImg.sprite = AbilityManager.HasAbility ? AbilityManager.AbilitySprite : defaulttags;

        UpdateClosedAnimation();
    }

    void OnValidate()
    {
        if (abilityImg != null)
            abilityImg.sprite = defaulttags;
        UpdateClosedAnimation();

    }

    void OnDisable()
    {

        GameManager.onNewGame -= OnNewGame;
        AbilityManager.onNewAbility -= OnNewAbilitySpin;
        CustomEvent.RemoveListener("OnTagCollected", OnTagCollected);
        CustomEvent.RemoveListener("OnNewAbility", OnNewAbility);
        CustomEvent.RemoveListener("OnAbilityUsed", OnAbilityUsed);
    }

    void UpdateClosedAnimation()
    {
        if (topRect != null && container != null)
        {
            // With the default sizes and a 1920-high container, the top panel grows from 180 to
            // 1920 - 400 + 250 = 1770, which is 975 at menuClosed 0.5.
            topRect.sizeDelta = Vector2.Lerp(new Vector2(topRect.sizeDelta.x, headerHeight), new Vector2(topRect.sizeDelta.x, container.rect.height - footerHeight + overlap), menuClosed);
        }
        if (bottomRect != null)
        {
            // The footer grows from 0 to footerHeight, e.g. 200 at menuClosed 0.5 with the default
            // 400.
            bottomRect.sizeDelta = Vector2.Lerp(new Vector2(bottomRect.sizeDelta.x, 0), new Vector2(bottomRect.sizeDelta.x, footerHeight), menuClosed);
        }
    }

    void OnNewGame()
    {
        // With no retries yet, a new game starts without the resume countdown.
        if (GameManager.retrys == 0)
            return;
        GameManager.SetPaused(true);
        StartCoroutine(UnpauseRoutine());
    }
    
    public void SetPause(bool paused)
    {
        // Requests for the current state, or any request after death, are ignored.
        if (GameManager.IsPaused == paused || GameManager.IsDead)
            return;

        anim.Play(paused ? "UI_Pause_Opened" : "UI_Pause_Closed");
        if (!paused)
        {
            // Unpausing is delayed by the countdown, while pausing below takes effect at once.
            StartCoroutine(UnpauseRoutine());
        }
        else
        {
            GameManager.SetPaused(true);
        }
    }
    IEnumerator UnpauseRoutine()
    {
        if (!GameManager.IsPaused)
            yield return null;
        // A ScreenEffects object must be in the scene for the overlay calls.
        var screenEfx = FindObjectOfType<ScreenEffects>();
        screenEfx.ShowResumeOverlay(true);
        // Realtime seconds keep the countdown running while the game is paused.
        yield return new WaitForSecondsRealtime(3f);
        screenEfx.ShowResumeOverlay(false);
        GameManager.SetPaused(false);
    }
    /// <summary>
    /// Layout sizes in the panels' size units; overlap lets the closed top panel extend past the
    /// footer's top edge.
    /// </summary>
    [SerializeField]
    private float headerHeight = 180;
    [SerializeField]
    private float footerHeight = 400;
    [SerializeField]
    private float overlap = 250;
}
