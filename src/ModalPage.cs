/*
 * Base behaviour for content pages shown inside a ModalWindow. On Awake it finds its window among
 * its parents, and on Start it puts its title into a "Title" child of its grandparent. Page
 * changes go to the nearest PageLoader above it. When destroyed it reports its name and its
 * lifetime to GameAnalytics.OnGUIVisited.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModalPage : MonoBehaviour
{
	[SerializeField] 
	[HideInInspector] 
	protected ModalWindow MyWindow;
    public string title = "Title";
	public RectTransform Rect
	{
		get{
			return transform as RectTransform;
		}
	}
	private float startTime;
	internal void SetWindow(ModalWindow window)
	{
		MyWindow = window;
	}
	protected virtual void Awake()
	{
		MyWindow = GetComponentInParent<ModalWindow>();
		gameObject.hideFlags = HideFlags.DontSaveInEditor;
		// Unscaled time is used so the lifetime reported in OnDestroy counts real seconds even
		// while Time.timeScale is changed.
		startTime = Time.unscaledTime;
	}
    private void Start()
    {
        var t = transform.parent.parent.Find("Title");
        if (t != null)
            t.GetComponent<Text>().text = title;
    }
    
    private void OnDestroy()
    {
        GameAnalytics.OnGUIVisited(gameObject.name, Time.unscaledTime - startTime);
    }

    //Override this to react to modal button clicks
    public virtual void OnModalButtonClicked(Button button)
	{
		Debug.Log("Modal Button: " + button.name);
		// Only a button named exactly "OKButton" closes the window here; subclasses override this
		// to handle other names.
		switch (button.name)
		{
			case "OKButton":
				MyWindow.Hide();
				break;
		}
    }

    public void ChangePage(ModalPage newPage)
    {
        var pageLoader = GetComponentInParent<PageLoader>();
        pageLoader.LoadContent(newPage);
    }

    public void BackPage()
    {
        var pageLoader = GetComponentInParent<PageLoader>();
        pageLoader.BackContent();
    }
}
