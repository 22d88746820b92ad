/*
 * Shows one ModalPage inside a modal window and swaps pages with a sliding transition. It also
 * runs in the editor: changing the inspector field sets a flag, and Update rebuilds the page.
 * LoadContent(ModalPage) pushes the current page so BackContent can return to it. The private
 * LoadContent instantiates the page, registers it with the parent ModalWindow and removes the old
 * one, by a slide in play mode or at once in the editor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LORRITRO.CFG;

[ExecuteInEditMode]
public class PageLoader : MonoBehaviour
{
    public ModalPage content;
	private ModalPage contentInstance;
    private Stack<ModalPage> pageStack = new Stack<ModalPage>();
    private bool changed;

    // Use this for initialization
    void Start()
	{
		// An existing child page is reused; otherwise one is created from the content field.
		contentInstance = GetComponentInChildren<ModalPage> ();
        if (contentInstance == null)
        {
            LoadContent();
        }
	}

	void OnValidate()
	{
		// OnValidate only sets the flag and the rebuild is left to Update.
		changed = true;
	}

	// Update is called once per frame
	void Update()
	{
        if (changed)
        {
            changed = false;
            LoadContent();
        }
    }

    public void LoadContent(ModalPage newPage)
    {
        // The page being left is stacked so BackContent can restore it.
        pageStack.Push(content);
        content = newPage;
        LoadContent();
    }

    public void LoadContentResource(string pageResource)
    {
        ModalPage load = Resources.Load<ModalPage>(pageResource);
        if (load == null)
        {
            Debug.LogError("Page resource not found. Make sure you typed in the path correctly: "+pageResource);
            return;
        }
        LoadContent(load);
    }

    public void BackContent()
    {
        // Stack.Pop throws on an empty stack, so BackContent needs an earlier
        // LoadContent(ModalPage) or LoadContentResource call.
        content = pageStack.Pop();
        LoadContent();
    }

    private void LoadContent()
	{
        ModalPage oldInstance = contentInstance;

        if (content != null) {
            GameObject g = Instantiate(content.gameObject, transform);
            // DontSave keeps instances created in edit mode out of the saved scene.
            g.hideFlags = HideFlags.DontSave;
			contentInstance = g.GetComponent<ModalPage>();
			GetComponentInParent<ModalWindow>().myContent = contentInstance;
        }

		if (Application.isPlaying)
        {
			StartCoroutine (ContentTransition (oldInstance,contentInstance, CFG.GUICFG.PageTransitionTime));
		}
		else
		{
			// In the editor the old page is removed immediately, but only when a new instance
			// exists to take its place.
			if(contentInstance != null)
				UnloadContent(oldInstance);
		}
	}

	void UnloadContent(ModalPage page)
	{
        if(page == null)
        {
            return;
        }

        if (Application.isPlaying)
        {
            Destroy(page.gameObject);
        }
        else
        {
            // Outside play mode Destroy cannot be used, so DestroyImmediate removes the object at
            // once.
            DestroyImmediate(page.gameObject,true) ;
        }
    }

	/// <summary>
	/// Slides the old page left by the container's width while the new one enters from the right,
	/// over duration seconds of unscaled time. With a width of 600, halfway through the old page is
	/// 300 left of its start and the new one 300 right of its resting place. The loop runs at least
	/// once, and with a duration of 0 the division gives infinity, which Lerp clamps to the end
	/// positions. The old page is destroyed only after the slide ends.
	/// </summary>
	IEnumerator ContentTransition(ModalPage oldContent, ModalPage newContent, float duration)
	{
        float t = (Application.isPlaying ? 0 : duration);
        float w = ((RectTransform)transform).rect.width;
        Vector3 oldPos = Vector3.zero;
        Vector3 newPos = Vector3.zero;

        if (oldContent!= null) {
			oldPos = oldContent.Rect.localPosition;
		}

		if (newContent != null) {
			newPos = newContent.Rect.localPosition;
			newContent.Rect.Translate(Vector3.right * w);
		}

		do
		{
            t += Time.unscaledDeltaTime;

            if (oldContent != null)
            {
                oldContent.Rect.localPosition = Vector3.Lerp(oldPos, oldPos + Vector3.left * w, t / duration);
			}

			if (newContent != null) {
				newContent.Rect.localPosition = Vector3.Lerp (newPos + Vector3.right * w, newPos, t / duration);
			}

            yield return new WaitForEndOfFrame (); 
		}
		while (t < duration);

		if(oldContent != null)
			UnloadContent(oldContent);
	}
}
