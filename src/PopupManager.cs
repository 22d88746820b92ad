/*
 * ScriptableObject that holds popup and page prefabs and opens them under the scene object tagged
 * "canvas". It tracks one popup at a time: ShowPopup reuses that popup if it still exists and
 * loads the new page into its PageLoader, and otherwise instantiates a fresh one.
 * ShowSeparatePopup creates a popup without replacing the tracked one. Close calls act on the
 * tracked popup. The static inst is set when the asset is enabled, and the static members need it.
 */
using UnityEngine;
using LORRITRO.Unlockables;
using UnityEngine.SceneManagement;
using Facebook.Unity;

[CreateAssetMenu(fileName = "PopupManager", menuName = "LorriTro/PopupManager")]
public class PopupManager : ScriptableObject
{
    public static PopupManager inst;
    [Header("Popup Prefabs")]
    public GameObject basicPopup;
    public GameObject quitPopup;
    public GameObject blankPopup;
    public GameObject gameOverPopup;
    public GameObject achievementPopup;

    [Header("Page Prefabs")]
    public ModalPage settingsPage;
    public ModalPage socialPage;
    public ModalPage newRankPage;
    public ModalPage highscoresPage;
    public ModalPage rewardsPage;
    public ModalPage creditsPage;
    public ModalPage betaPage;

    [Header("Pause Pages")]
    public ModalPage pausePage;
    public ModalPage ingameSettingsPage;
    public ModalPage tutorialPage;

    [Header("GameOver Pages")]
    public ModalPage gameOverPage;
    public ModalPage moreStatsPage;
    public ModalPage sharePage;
    
    GameObject _basicPopupInst;

    void OnEnable()
    {
        inst = this;
    }
    #region Utility

    //Gameplay Popups
    public void ShowGameOver()
    {
        // Clearing the tracked popup forces a new game-over popup instead of loading the page into
        // one already open.
        _basicPopupInst = null;
        ShowPopup(gameOverPopup, gameOverPage);
    }
    public void ShowNewRank()
    {
        ShowSeparatePopup(blankPopup, newRankPage);
    }
    
    public void ShowAchievement(MedalData achievment)
    {
        var medalPopup = ShowSeparatePopup(achievementPopup);
        // If ShowPopup failed, medalPopup is null and the method stops here.
        if (medalPopup == null || achievment == null)
            return;
        medalPopup.name = achievment.title;
        // The medal popup is moved under a "FullScreen" child of the canvas-level object, which
        // must exist.
        var parenttf = medalPopup.transform.parent.parent.Find("FullScreen");
        medalPopup.transform.SetParent(parenttf);
        var popup = medalPopup.GetComponentInChildren<MedalPopup>();
        popup.SetMedal(achievment);
        // After reparenting, childCount includes this popup, so with one other medal showing it is
        // destroyed after 2 + 2 = 4 seconds, and later medals stay longer.
        Destroy(medalPopup, parenttf.childCount + 2);
    }

    //Pause Popups
    public static void ShowQuit()
    {
        inst.ShowPopup(inst.quitPopup);
    }
    //Main Menu Popups
    public void ShowRewards()
    {
        ShowPopup(basicPopup,rewardsPage);
    }
    public void ShowSettings()
    {
        ShowPopup(basicPopup, settingsPage);
    }
    public void ShowSocial()
    {
        ShowPopup(blankPopup, socialPage);
    }
    public void ShowScores()
    {
        ShowPopup(basicPopup, highscoresPage);
    }

    public void ShowSharePage()
    {
        ShowSeparatePopup(blankPopup, sharePage);
    }
    public void ShowCredits()
    {
        ShowPopup(basicPopup, creditsPage);
    }

    public void ShowBetaPage()
    {
        ShowPopup(blankPopup, betaPage);
    }

    public void ShowGenericPopup(ModalPage pagePrefab)
    {
        ShowPopup(basicPopup,pagePrefab);
    }
    void ShowPopup(string popupResource, string pageResource = "")
    {
        // Paths are relative to a Resources folder; a path that loads nothing yields null, which
        // ShowPopup reports for the popup and skips for the page.
        ShowPopup(Resources.Load<GameObject>(popupResource), Resources.Load<ModalPage>(pageResource));
    }

    public void DestroyPopup(GameObject popupInstance)
    {
        // With a ModalWindow the popup is removed after its hide animation, because Hide destroys
        // the window's parent; otherwise it is destroyed at once.
        var window = popupInstance.GetComponentInChildren<ModalWindow>();
        if (window != null)
        {
            window.Hide();
        }
        else
        {
            Destroy(popupInstance);
        }
    }
    //destroys simple popup
    public void DestroyPopup()
    {
        DestroyPopup(_basicPopupInst);
    }
    
    public static bool CloseActivePopup()
    {
        // A destroyed Unity object compares equal to null, so a popup that is already gone returns
        // false.
        if (inst._basicPopupInst != null)
        {
            inst.DestroyPopup(inst._basicPopupInst);
            return true;
        }
        return false;
    }

    public void LoadScene(int index)
    {
        // The scene loads asynchronously, so code after this call still runs in the current scene.
        SceneManager.LoadSceneAsync(index);
    }

    /// <summary>
    /// Creates a separate popup, then restores the previously tracked popup so that closing
    /// actions and new pages still target it. Returns the new popup, or null if ShowPopup failed.
    /// </summary>
    GameObject ShowSeparatePopup(GameObject popupPrefab, ModalPage pagePrefab = null)
    {
        var _cachedPopup = _basicPopupInst;
        _basicPopupInst = null;
        ShowPopup(popupPrefab, pagePrefab);
        var shownPopup = _basicPopupInst;
        _basicPopupInst = _cachedPopup;
        return shownPopup;
    }

    private void ShowPopup(GameObject popupPrefab, ModalPage pagePrefab = null)
    {
        GameObject container = GameObject.FindGameObjectWithTag("canvas");
        if (container == null)
        {
            Debug.LogError("Could not find container canvas. make sure an object in your scene is tagged 'canvas'");
            return;
        }
        if (popupPrefab == null)
        {
            Debug.LogError("Could not find popup resource. make sure you typed the path correctly.");
            return;
        }

        // Reuse of the tracked popup lets a page change happen in the window that is already open.
        var popupObject = _basicPopupInst != null ? _basicPopupInst : Instantiate(popupPrefab, container.transform);
        var window = popupObject.GetComponentInChildren<ModalWindow>();
        // The popup is tracked before its page loads, so on a missing PageLoader it stays tracked
        // and shown, just without content.
        _basicPopupInst = popupObject;
        if (window != null)
        {
            window.Show();
        }
        if (pagePrefab != null)
        {
            PageLoader pageLoader = popupObject.GetComponentInChildren<PageLoader>();
            if (pageLoader == null)
            {
                Debug.LogError("Popup resource does not contain a page loader script in its children. "+ popupPrefab);
                return;
            }
            pageLoader.LoadContent(pagePrefab);
        }

    }

    #endregion
}
