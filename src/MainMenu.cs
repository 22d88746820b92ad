/*
 * Runs the main menu: it starts the background music, handles back and escape keys, and keeps a
 * selector frame over the chosen menu entry. Selecting the same entry twice runs its action, and
 * the PLAY action loads the game scene after a delay.
 */
using LORRITRO.CFG;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    public RectTransform selector;
    public Color higlightColor, normalColor;
    public int highlightFontScale, normalFontScale;
    Text lastTxt;
    public RectTransform selected;
    public RawImage avatarImage;
    public Text loginText;
    Texture defaultAvatar;
    Coroutine loadLevel;

    // Use this for initialization
    void Start()
	{
        if (GameSaveData.BetaVersion)
        {
            PopupManager.inst.ShowBetaPage();
        }

        StartCoroutine(StartMusic());

        Debug.Log("Main Menu", this);
        // The time scale is reset to 1 on reaching the menu.
        Time.timeScale = 1;
    }

    void OnApplicationQuit()
    {
        GameSaveData.inst.Save();
    }

    IEnumerator StartMusic()
    {
        // The music object may not exist yet, so the search repeats at the end of every frame
        // until one tagged "music" is found.
        GameObject music = GameObject.FindGameObjectWithTag("music");
        while (music == null)
        {
            yield return new WaitForEndOfFrame();
            music = GameObject.FindGameObjectWithTag("music");
        }

        if (music != null)
        {
            AudioSource a = music.GetComponent<AudioSource>();
            // Assigning a clip stops playback, so the clip is set only when it differs, and Play is
            // skipped when it is already playing, so the music does not restart when the menu reloads.
            if (a.clip != CFG.Sounds.BackgroundMusic)
                a.clip = CFG.Sounds.BackgroundMusic;
            if (!a.isPlaying)
            {
                a.Play();
            }
        }
    }

    // Update is called once per frame
    void Update()
	{

		if (Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.Backspace)) {
            // Back closes the open popup if there is one; only when nothing was closed does it
            // offer to quit.
            if (!PopupManager.CloseActivePopup())
            {
                PopupManager.ShowQuit();
            }
		}
    }

    void LateUpdate()
    {
        // Re-placed every frame so the selector follows the chosen entry if the layout moves it:
        // slightly lower and enlarged by 75 by 20 units.
        selector.position = selected.position + new Vector3(0, -0.02f, 0);
        selector.sizeDelta = selected.sizeDelta + new Vector2(75, 20);
    }

    public void PlayButton()
    {
        // Further taps during the delay start no second load.
        if (loadLevel == null)
            loadLevel = StartCoroutine(LoadLevel());
    }

    IEnumerator LoadLevel()
    {
        // A 2.5 second pause passes before build index 2 starts loading. loadLevel is never
        // cleared, so this menu can only start the load once.
        yield return new WaitForSeconds(2.5f);

        var levelAsync = SceneManager.LoadSceneAsync(2);
        yield return levelAsync;
    }

    public void SubmitScore()
    {
        // Integer Random.Range excludes the upper bound, so the score sent is between 1 and 999.
        SocialManager.SendScore(Random.Range(1, 1000), SocialManager.leaderboardID);
    }

    public void MenuButton(string buttonAction)
    {
        switch (buttonAction)
        {
            case "PLAY":
                {
                    PlayButton();
                }
                break;
        }
    }

    public void SelectItem(RectTransform item)
    {
        selected = item;
        Text txt = item.GetComponent<Text>();

        // The first tap on an entry only highlights it; tapping the same entry again runs the
        // action named by its text. For example, tapping "PLAY" twice calls PlayButton.
        if (lastTxt == txt)
        {
            MenuButton(lastTxt.text);
        }

        if (lastTxt != null)
        {
            lastTxt.color = normalColor;
        }
        txt.color = higlightColor;
        lastTxt = txt;


        // Set immediately as well, so the selector is in place before the next LateUpdate.
        selector.position = item.position + new Vector3(0, -0.02f, 0);
        selector.sizeDelta = item.sizeDelta + new Vector2(75, 20);
    }
}
