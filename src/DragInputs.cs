/*
 * Lets the player rearrange the on-screen fire, jump, ability and stick controls and set their
 * transparency. Awake loads the controls config, and the loadConfig coroutine places and clamps
 * the four buttons once the config instance exists. Enabling the component adds drag triggers to
 * the buttons, turns off the stick's own input and shows the blocker. Disabling removes the
 * triggers and restores what was turned off. Save writes the dragged positions and slider alpha
 * back to the config and then disables the component, while Cancel disables it and reloads the
 * saved layout.
 */
using LORRITRO.CFG;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DragInputs : MonoBehaviour
{
    public Image blocker;
    public CanvasGroup canvasGroup;
    public Slider alphaSlider;

    //buttons to be dragged
    public RectTransform fireBtn;
    public RectTransform jumpBtn;
    public RectTransform abilityBtn;
    public RectTransform stickBtn;

    //points to save
    public Vector2 firePos, jumpPos, abilityPos, stickPos;

    //message catchers
    EventTrigger fireEv, jumpEv, abilityEv, stickEv, nubEvents;

    //visibility
    bool fireVis, jumpVis, abilityVis, stickVis;

    void Awake()
    {
        CFG.ControlsCFG.Load();
        StartCoroutine(loadConfig());
    }

    /// <summary>
    /// Waits a frame at a time until CFG.Instance exists, because the positions are read through
    /// it. After the end-of-frame wait it applies them. After a second wait it clamps each button
    /// inside its parent, whose rect is read at that point, and applies the saved alpha.
    /// </summary>
    IEnumerator loadConfig()
    {
        while(CFG.Instance == null)
        {
            yield return null;
        }

        firePos = CFG.ControlsCFG.fire_pos;
        jumpPos = CFG.ControlsCFG.jump_pos;
        abilityPos = CFG.ControlsCFG.ability_pos;
        stickPos = CFG.ControlsCFG.stick_pos;

        yield return new WaitForEndOfFrame();
        fireBtn.localPosition = firePos;
        jumpBtn.localPosition = jumpPos;
        abilityBtn.localPosition = abilityPos;
        stickBtn.localPosition = stickPos;

        yield return new WaitForEndOfFrame();
        ClampTransform(fireBtn.transform);
        ClampTransform(jumpBtn.transform);
        ClampTransform(abilityBtn.transform);
        ClampTransform(stickBtn.transform);

        AlphaChanged(CFG.ControlsCFG.controlAlpha);
    }

    void OnEnable()
    {
        //remember visibility
        fireVis = fireBtn.gameObject.activeSelf;
        // Read before LateUpdate activates everything; otherwise hidden buttons would be recorded
        // as visible.
        jumpVis = jumpBtn.gameObject.activeSelf;
        abilityVis = abilityBtn.gameObject.activeSelf;
        stickVis = stickBtn.gameObject.activeSelf;

        blocker.gameObject.SetActive(true);

        //add event triggers
        fireEv = fireBtn.gameObject.AddComponent<EventTrigger>();
        jumpEv = jumpBtn.gameObject.AddComponent<EventTrigger>();
        abilityEv = abilityBtn.gameObject.AddComponent<EventTrigger>();

        //disable eventtriggers
        nubEvents = stickBtn.GetComponentInChildren<EventTrigger>(true);
        nubEvents.enabled = false;
        nubEvents.GetComponent<Button>().enabled = false;
        stickEv = stickBtn.gameObject.AddComponent<EventTrigger>();

        alphaSlider.value = CFG.ControlsCFG.controlAlpha;
        // One entry is shared by all four triggers. OnDrag moves the object being dragged.
        EventTrigger.Entry drag = new EventTrigger.Entry
        {
            eventID = EventTriggerType.Drag,
        };
        // The cast is valid because this entry only receives Drag events, which the event system
        // sends as PointerEventData.
        drag.callback.AddListener((BaseEventData ev) => OnDrag((PointerEventData)ev));

        //asign event to buttons
        fireEv.triggers.Add(drag);
        jumpEv.triggers.Add(drag);
        abilityEv.triggers.Add(drag);
        stickEv.triggers.Add(drag);
        
        // Slider moves recolour the controls at once but reach the config only through Save.
        alphaSlider.onValueChanged.AddListener(AlphaChanged);

        Debug.Log("Show controls",this);
    }

    /// <summary>
    /// Keeps x within half the parent's width either side of centre and y between 0 and the
    /// parent's height. With a 800 by 400 parent, a local position of (500, -20) becomes (400, 0).
    /// </summary>
    void ClampTransform(Transform transform)
    {
        Rect r = ((RectTransform)transform.parent).rect;
        transform.localPosition = new Vector2(
                    Mathf.Clamp(transform.localPosition.x, -r.width / 2, r.width / 2),
                    Mathf.Clamp(transform.localPosition.y, 0, r.height)
                    );
    }

    /// <summary>
    /// Destroying the added triggers leaves the buttons with only their normal input. Because every
    /// button was forced active during editing, the visibility captured in OnEnable is restored
    /// here.
    /// </summary>
    void OnDisable()
    {
        blocker.gameObject.SetActive(false);
        Destroy(fireEv);
        Destroy(jumpEv);
        Destroy(abilityEv);
        Destroy(stickEv);
        nubEvents.GetComponent<Button>().enabled = true;
        nubEvents.enabled = true;


        fireBtn.gameObject.SetActive(fireVis);
        jumpBtn.gameObject.SetActive(jumpVis);
        abilityBtn.gameObject.SetActive(abilityVis);
        stickBtn.gameObject.SetActive(stickVis);
        Debug.Log("Hide controls", this);
    }

    /// <summary>
    /// While the editor is enabled, every control is kept visible each frame, even one the game has
    /// hidden, so it can be placed.
    /// </summary>
    void LateUpdate()
    {
        fireBtn.gameObject.SetActive(true);
        jumpBtn.gameObject.SetActive(true);
        abilityBtn.gameObject.SetActive(true);
        stickBtn.gameObject.SetActive(true);
    }

    public void Save()
    {
        CFG.ControlsCFG.fire_pos = firePos;
        CFG.ControlsCFG.jump_pos = jumpPos;
        CFG.ControlsCFG.ability_pos = abilityPos;
        CFG.ControlsCFG.stick_pos = stickPos;
        CFG.ControlsCFG.controlAlpha = alphaSlider.value;
        CFG.ControlsCFG.Save();
        // Disabling runs OnDisable, which ends editing mode.
        this.enabled = false;
    }

    public void Cancel()
    {
        this.enabled = false;
        // Reloading the saved config overwrites the working positions and alpha, which discards
        // unsaved drags.
        StartCoroutine(loadConfig());
    }

    /// <summary>
    /// The object moved is whichever one the pointer is dragging. It is shifted by the pointer's
    /// movement since the last event and clamped back into its parent. All four positions are then
    /// recopied, so the fields always match the buttons.
    /// </summary>
    void OnDrag(PointerEventData ev)
    {
        if (ev.pointerDrag != null)
        {
            Debug.Log("OnDrag",ev.pointerDrag);
            // move the dragged object    
            ev.pointerDrag.transform.Translate(ev.delta);
            ClampTransform(ev.pointerDrag.transform);

            //update positions
            firePos = fireBtn.localPosition;
            jumpPos = jumpBtn.localPosition;
            abilityPos = abilityBtn.localPosition;
            stickPos = stickBtn.localPosition;
        }
    }

    void SetControlAlpha(Transform parent, float alpha)
    {
        // The true argument includes inactive children, so hidden parts of a control also get the
        // new alpha.
        Image[] imgs = parent.GetComponentsInChildren<Image>(true);
        foreach (var item in imgs)
        {
            var col = item.color;
            col.a = alpha;
            item.color = col;
        }
    }

    public void AlphaChanged(float value)
    {
        SetControlAlpha(fireBtn, value);
        SetControlAlpha(jumpBtn, value);
        SetControlAlpha(abilityBtn, value);
        SetControlAlpha(stickBtn, value);
    }
}
