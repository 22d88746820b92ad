/*
 * Popup frame that plays show and hide animations and forwards clicks from every child Button to
 * its current content page. Each time it is enabled it rebuilds a name-keyed table of those
 * buttons and wires them to OnModalButtonClicked. Clicks are ignored until myContent is set.
 * Hiding destroys the window's parent object once the hide animation has had time to play.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

public class ModalWindow : MonoBehaviour
{
	public string ShowAnim = "UI_PopupShow";
	public string HideAnim = "UI_PopupHide";
    public ModalPage contentPage;
	public Text title;
    public RectTransform container;
    [SerializeField]
	[HideInInspector]
	internal ModalPage myContent;
	public Button OKButton;
	public Dictionary<string, Button> Buttons = new Dictionary<string, Button>();
	private Animator anim;
	private string resPath;
	void OnEnable()
	{
		// The Animator is looked up on this object or its parents; Show and Hide rely on it being
		// found here.
		anim = GetComponentInParent<Animator>();
		ReloadButtons();
    }

    void OnDisable()
    {
    }

	//Searches for all buttons in the children of this window
	void ReloadButtons()
	{
		//Remove any possible subscribers to old buttons
		foreach (KeyValuePair<string, Button> pair in Buttons)
		{
			// RemoveAllListeners drops every runtime listener on these buttons, including ones
			// added by other scripts, though not ones assigned in the Inspector.
			pair.Value.onClick.RemoveAllListeners();
		}
		Buttons.Clear();

		var allButtons = GetComponentsInChildren<Button>();
		foreach (var button in allButtons)
		{
			var myButton = button;
			button.onClick.AddListener(()=>OnModalButtonClicked(myButton));
			// Buttons that share a name all get listeners, but only the last one found stays in
			// the table.
			Buttons[button.name] = button;
		}
	}

	[ContextMenu("Show")]
	public void Show()
	{
		gameObject.SetActive(true);
		// With 0.5 the animator runs at speed 2 and the coroutine waits 1 second.
		StartCoroutine(WaitForAnim(ShowAnim, 0.5f));
	}

	[ContextMenu("Hide")]
	public void Hide()
    {
        // With no parent there is nothing to destroy, so the hide animation is not played either.
        if (transform.parent != null)
            StartCoroutine(WaitForAnim(HideAnim, 0.5f, () => Destroy(transform.parent.gameObject)));
	}
    
	IEnumerator WaitForAnim(string animName, float seconds, UnityAction callback = null)
	{
        // Outside play mode, as from the context menu, nothing is animated and the callback never
        // runs, so Hide does not destroy anything.
        if (Application.isPlaying)
        {
            anim.speed = 1 / seconds;
            anim.Play(animName);
            // WaitForSeconds counts scaled time, so while Time.timeScale is 0 the callback is held
            // back until time runs again.
            yield return new WaitForSeconds(seconds*2);
            if (callback != null)
            {
                callback();
            }
        }
    }

    void OnModalButtonClicked(Button button)
	{
		if (myContent == null)
		{
			return;
		}
		var modalPage = myContent.GetComponent<ModalPage>();
		if (modalPage != null)
		{
			modalPage.OnModalButtonClicked(button );
		}
		else
		{
			Debug.Log("Page is null!", this);
		}
    }
}
