/*
 * Exercises the main menu, its popups, the level's pause and game-over pages and the control
 * layout through host commands such as tap, key, slider, drag and wait. Results are read from the
 * open ModalPage objects, the captured Log, the audio mixer, GameSaveData.inst and the positions
 * of the controls. Persistence is checked by "quit" followed by a new Start. That new start reads
 * from the same per-test data folder, so saved values must come back.
 */
using System.IO;
using LORRITRO.CFG;
using LORRITRO.MobileInput;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Main menu, popups and pages, settings and the control layout through the host's menu and
/// level content.
/// </summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// Assert.Single and Assert.Empty on this array check that exactly one page or no page is open.
    /// </summary>
    static ModalPage[] Pages => Object.FindObjectsOfType<ModalPage>();

    /// <summary>
    /// GetFloat returns false for a parameter the mixer does not expose, so the Assert fails on a
    /// wrong group name. The expected values fit -80 + 80 × volume: 0 gives -80, 0.25 gives -60 and
    /// 0.5 gives -40.
    /// </summary>
    static float Db(string group)
    {
        Assert.True(Content.Mixer.GetFloat(group, out var db));
        return db;
    }

    /// <summary>
    /// Checks the fire and stick positions, and the alpha of every Image under the four controls,
    /// including inactive ones, to three decimal places.
    /// </summary>
    static void AssertLayout(Vector2 fire, Vector2 stick, float alpha)
    {
        var edit = Object.FindObjectOfType<DragInputs>();
        Assert.Equal(fire, (Vector2)edit.fireBtn.localPosition);
        Assert.Equal(stick, (Vector2)edit.stickBtn.localPosition);
        foreach (var control in new[] { edit.fireBtn, edit.jumpBtn, edit.abilityBtn, edit.stickBtn })
            Assert.All(control.GetComponentsInChildren<Image>(true), i => Assert.Equal(alpha, i.color.a, 3));
    }

    [Fact]
    public void MainMenuShowsBetaPlaysMusicClosesOrQuitsAndRunsItems()
    {
        // The platform is switched for this test only and restored in finally, so later tests do
        // not inherit it.
        Application.platform = RuntimePlatform.IPhonePlayer;
        try
        {
            Start();
            Do("frames 60");
            // At the first menu start, the beta page is the one open popup.
            Assert.Equal("BetaPage(Clone)", Assert.Single(Pages).name);
            var music = GameObject.FindGameObjectWithTag("music").GetComponent<AudioSource>();
            Assert.True(music.isPlaying);
            Assert.Same(CFG.Sounds.BackgroundMusic, music.clip);

            // Escape closes the open popup, then, with none open, asks to quit.
            Do("key Escape", "wait 1.2");
            Assert.Empty(Pages);
            Do("key Escape");
            Assert.IsType<QuitPage>(Assert.Single(Pages));
            Do("key Escape", "wait 1.2");

            // SubmitScore reports through the platform (Game Center on iOS).
            Do("tap SubmitScoreButton");
            Assert.Contains("Reporting score", Log);
            Assert.Contains("Reported score successfully", Log);

            // The first tap highlights an item, the second runs it: PLAY loads the level after 2.5 s.
            Do("tap PLAY");
            // The first tap only marks the item, which turns its text yellow.
            Assert.Equal(Color.yellow, Commands.Find("PLAY").GetComponent<Text>().color);
            Do("tap PLAY", "wait 2.4");
            // 2.4 s after the second tap the menu is still loaded. The extra 0.2 s passes the 2.5
            // s delay, and then scene 2 is active.
            Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
            Do("wait 0.2");
            Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        }
        finally
        {
            Application.platform = RuntimePlatform.LinuxPlayer;
        }
    }

    [Fact]
    public void PopupsOpenTheirPageOnTheCanvasOkHidesAndTheQuitPageQuitsOrCancels()
    {
        Start();
        // OKButton closes the beta page and logs the modal button's name.
        Do("frames 60", "tap OKButton", "wait 1.2");
        Assert.Contains("Modal Button: OKButton", Log);
        Assert.Empty(Pages);

        var canvas = GameObject.FindGameObjectWithTag("canvas").GetComponent<Canvas>();
        foreach (var (button, page) in new[] { ("SettingsButton", "SettingsPage"), ("SocialButton", "SocialPage"),
            ("CreditsButton", "CreditsPage"), ("REWARDS", "RewardsPage") })
        {
            Do("tap " + button, "frames 3");
            var shown = Assert.Single(Pages);
            Assert.Equal(page + "(Clone)", shown.name);
            // Each page must open under the canvas-tagged Canvas, not elsewhere.
            Assert.Same(canvas, shown.GetComponentInParent<Canvas>());
            Do("key Escape", "wait 1.2");
            Assert.Empty(Pages);
        }

        // Escape with no page open shows the quit page. Cancel closes it without setting
        // quitRequested, and Quit sets it.
        Do("key Escape", "tap CancelButton", "wait 1.2");
        Assert.Empty(Pages);
        Assert.False(Application.quitRequested);
        Do("key Escape", "tap QuitButton", "frames 1");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void SettingsPagesWriteTheOneSavedSettingsObjectAndTheMixer()
    {
        Start();
        // A volume of 0 writes 0 to the save object and -80 dB to the mixer.
        Do("frames 60", "tap OKButton", "wait 1.2", "tap SettingsButton", "frames 3", "slider Music 0");
        Assert.Equal(0, GameSaveData.inst.MUSIC_VOLUME);
        Assert.Equal(-80, Db("MusicVolume"));

        // Saved on quitting from the menu and read at the next start; a change in the menu is kept
        // on entering the level.
        Do("quit");
        Start();
        Do("frames 60", "tap OKButton", "wait 1.2", "tap SettingsButton", "frames 3", "slider SFX 0.75", "scene 2", "frames 5");
        // The music value saved at the first quit was read back, and the SFX change made in the
        // menu survived the scene load.
        Assert.Equal((0f, 0.75f), (GameSaveData.inst.MUSIC_VOLUME, GameSaveData.inst.SFX_VOLUME));

        Do("tap PauseButton", "frames 3",
            "slider Music 0.5", "slider SFX 0.25", "slider Sensitivity 0.25", "tap ControlMode");
        Assert.Equal(0.5f, GameSaveData.inst.MUSIC_VOLUME);
        Assert.Equal(-40, Db("MusicVolume"));
        // Both effect groups follow the SFX slider: 0.25 gives -60 dB for each.
        Assert.Equal(-60, Db("EffectsVolume"));
        Assert.Equal(-60, Db("FirewallEfxVolume"));
        Assert.Equal(0.25f, GameManager.INPUT_SENSITIVITY);
        Assert.Equal(ControlMode.Swipe, GameSaveData.inst.INPUT_MODE);

        // Tapping jump shows jump's description. Move's description is not found by
        // GameObject.Find.
        Do("tap jump");
        Assert.True(Commands.Find("jumpDesc").activeSelf);
        Assert.Null(GameObject.Find("moveDesc"));
        Do("tap CustomizeButton");
        Assert.True(Object.FindObjectOfType<DragInputs>().enabled);

        // Saved on quit, the values come back to the pause page and the controls at the next start.
        Do("quit");
        // Starting straight in scene 2 must restore the slider and switch states from the save.
        // The touch input must share the same settings object.
        Start(2);
        Do("frames 5", "tap PauseButton", "frames 3");
        Assert.Equal(0.5f, Commands.Find("Music").GetComponent<Slider>().value);
        Assert.True(Commands.Find("ControlMode").GetComponent<SwitchButton>().value);
        Assert.Same(GameSaveData.inst, Object.FindObjectOfType<TouchInputs>().settings);
        Assert.Equal(ControlMode.Swipe, GameSaveData.inst.INPUT_MODE);
    }

    [Fact]
    public void ControlLayoutDragsFadesSavesForTheNextStartAndCancels()
    {
        Start(2);
        Do("frames 5", "tap PauseButton", "frames 3", "tap CustomizeButton", "frames 3",
            "drag Fire 100 50", "drag Stick 30 -20", "slider Alpha 0.4");
        // The drag offsets add to the start positions. Fire goes from (200, 150) plus (100, 50) to
        // (300, 200). The stick goes from (-350, 200) plus (30, -20) to (-320, 180).
        AssertLayout(new Vector2(300, 200), new Vector2(-320, 180), 0.4f);
        Do("tap SaveButton");
        // Saving ends edit mode.
        Assert.False(Object.FindObjectOfType<DragInputs>().enabled);

        Start(2);
        Do("frames 5");
        AssertLayout(new Vector2(300, 200), new Vector2(-320, 180), 0.4f);

        Do("tap PauseButton", "frames 3", "tap CustomizeButton", "frames 3",
            "drag Fire -500 -500", "slider Alpha 0.9", "tap CancelButton", "frames 3");
        // Cancel drops both the new drag and the new alpha, leaving the saved layout.
        AssertLayout(new Vector2(300, 200), new Vector2(-320, 180), 0.4f);
    }

    [Fact]
    public void DragMovesTheDraggedControlNotTheSelectedOne()
    {
        // The stick has no button to select; the fire button was selected last.
        Start(2);
        Do("frames 5", "tap PauseButton", "frames 3", "tap CustomizeButton", "frames 3", "tap Fire", "drag Stick 30 -20");
        // Fire stays at its start position even though it was selected, and alpha keeps its
        // default of 1.
        AssertLayout(new Vector2(200, 150), new Vector2(-320, 180), 1);
    }

    [Fact]
    public void ControlsAreClampedToTheirPanelWhenLoadedAndDragged()
    {
        // The panel is 1080 x 600: x within 540 of its centre, y from 0 to 600.
        File.WriteAllText(Path.Combine(dataPath, "controls.json"), "{\"stick_pos\":{\"x\":-2000,\"y\":5000}}");
        Start(2);
        Do("frames 5");
        // The stored (-2000, 5000) is clamped on load to (-540, 600).
        Assert.Equal(new Vector2(-540, 600), (Vector2)Commands.Find("Stick").transform.localPosition);

        Do("tap PauseButton", "frames 3", "tap CustomizeButton", "frames 3", "drag Jump 2000 -900");
        // A drag far past the edge clamps jump to the right edge and to the bottom.
        Assert.Equal(new Vector2(540, 0), (Vector2)Commands.Find("Jump").transform.localPosition);
    }

    [Fact]
    public void ChangedPageSlidesInAndBackReturnsToThePageLeft()
    {
        Start(2);
        Do("frames 5");
        PopupManager.inst.ShowGameOver();
        Do("frames 30", "tap MoreStatsButton", "frames 2");
        // Two frames in, the new page is still sliding. Its x lies strictly between 0 and 800, and
        // the old page has moved left of centre.
        Assert.InRange(Object.FindObjectOfType<GOMoreStatsPage>().Rect.localPosition.x, 1, 799);
        Assert.True(Object.FindObjectOfType<GOMainPage>().Rect.localPosition.x < 0);
        Do("wait 1");
        // After the slide, only the new page remains open.
        Assert.IsType<GOMoreStatsPage>(Assert.Single(Pages));

        Do("tap BackButton", "wait 1");
        Assert.IsType<GOMainPage>(Assert.Single(Pages));
    }

    [Fact]
    public void MissingCanvasPopupOrPageResourceIsOnlyLogged()
    {
        Start();
        Do("frames 60", "key Escape", "wait 1.2");
        var canvas = GameObject.FindGameObjectWithTag("canvas");
        // Without the tag no container canvas is found. The tap then only logs, and no page opens.
        canvas.tag = "Untagged";
        Do("tap SettingsButton");
        Assert.Contains("Could not find container canvas", Log);
        Assert.Empty(Pages);

        canvas.tag = "canvas";
        // With no quit popup assigned, Escape logs the missing resource instead of opening a page.
        PopupManager.inst.quitPopup = null;
        Do("key Escape");
        Assert.Contains("Could not find popup resource", Log);

        Do("tap CreditsButton", "frames 3");
        // Loading a missing page resource must log and leave the credits page in place, with no
        // exception logged.
        Object.FindObjectOfType<PageLoader>().LoadContentResource("Pages/Missing");
        Do("frames 30");
        Assert.Contains("Page resource not found", Log);
        Assert.Equal("CreditsPage(Clone)", Assert.Single(Pages).name);
        Assert.DoesNotContain("Exception", Log);
    }
}
