// The PopupManager asset and its popup and page prefabs: just the children and components their
// scripts look up, with the inspector references and button handlers the prefabs hold.
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Content
{
    /// <summary>
    /// A new mixer is made on each BuildPopupManager call. The options and pause pages copy this
    /// reference, and HostApp.Screen reads its MusicVolume, EffectsVolume and FirewallEfxVolume
    /// values.
    /// </summary>
    public static AudioMixer Mixer;

    /// <summary>
    /// This runs inside Register after Cfg is built, because OptionsPage, RewardsPage and PausePage
    /// read Cfg.settings and Cfg.ranks.
    /// </summary>
    static PopupManager BuildPopupManager(Highscores highscores)
    {
        var pm = Asset<PopupManager>("PopupManager");
        // The mixer is created before the pages so OptionsPage and PausePage copy a non-null
        // reference.
        Mixer = new AudioMixer();
        Mixer.name = "Mixer";

        pm.basicPopup = Popup("BasicPopup", "");
        pm.blankPopup = Popup("BlankPopup", "");
        // Only the game-over popup gets a HOME button. With it, the OK button shifts right to x
        // 200 and HOME sits at x -200.
        pm.gameOverPopup = Popup("GameOverPopup", "GAME OVER", true);
        // The quit popup gets neither an OK nor a HOME button; its only buttons are the QuitPage's
        // own.
        pm.quitPopup = Popup("QuitPopup", "", false, false);
        // The path follows the child names Popup gives. If Find returned null, Page would make a
        // separate prefab instead of a child, and the quit popup would hold no page.
        var quit = Page<QuitPage>(pm.quitPopup.transform.Find("Window/PageLoader"), "QuitPage", "Quit?");
        Label(quit.transform, "Message", "Leave the game?", 0, 200);
        // Both handlers are methods on the page itself and take no argument.
        Btn(quit.transform, "QuitButton", "QUIT", quit, "QuitApplication", null, -200, -200);
        Btn(quit.transform, "CancelButton", "CANCEL", quit, "Cancel", null, 200, -200);

        var ach = UiPrefab("AchievementPopup").gameObject;
        // The MedalPopup sits on a 600 by 200 child. The icon is at the left (x -220), and the two
        // texts sit right of it at y 40 and y -40.
        var mp = Ui("Medal", ach.transform, 600, 200).gameObject.AddComponent<MedalPopup>();
        mp.icon = Img(mp.transform, "Icon", 100, 100, -220);
        mp.titleTxt = Label(mp.transform, "Title", "", 50, 40);
        mp.descTxt = Label(mp.transform, "Description", "", 50, -40);
        pm.achievementPopup = ach;

        // These are two separate options pages, both bound to the same settings asset and mixer.
        pm.settingsPage = OptionsPage("SettingsPage");
        pm.ingameSettingsPage = OptionsPage("IngameSettingsPage");
        pm.socialPage = SocialPage();
        pm.newRankPage = NewRankPage();
        pm.highscoresPage = HighscoresPage(highscores);
        pm.rewardsPage = RewardsPage();
        pm.creditsPage = TextPage<ModalPage>("CreditsPage", "Credits", "A game by the studio.\nThanks for playing!");
        pm.betaPage = TextPage<ModalPage>("BetaPage", "Beta", "This is a beta version.\nThanks for testing!");
        pm.tutorialPage = TextPage<TutPage>("TutorialPage", "Tutorial", "Fall, shoot and collect tags.");
        pm.pausePage = PausePage();
        // moreStatsPage is built before gameOverPage because the game-over page's MORE STATS
        // button stores pm.moreStatsPage as its click argument when it is built. In the other
        // order it would store null.
        pm.moreStatsPage = MoreStatsPage();
        pm.gameOverPage = GameOverPage(pm);
        pm.sharePage = SharePage();
        return pm;
    }

    /// <summary>Popup root (Animator) > "Window" (ModalWindow) > "Title", "PageLoader", buttons.</summary>
    static GameObject Popup(string name, string title, bool homeButton = false, bool okButton = true)
    {
        // The root fills a 1080 by 1920 screen and carries the Animator. The 900 by 1400 window
        // holds the title at y 620, the buttons at y -620 and the 800 by 1100 page loader between
        // them.
        var root = UiPrefab(name, 1080, 1920).gameObject;
        root.AddComponent<Animator>();
        var win = Ui("Window", root.transform, 900, 1400);
        var w = win.gameObject.AddComponent<ModalWindow>();
        w.title = Label(win, "Title", title, 0, 620);
        w.container = Ui("PageLoader", win, 800, 1100);
        w.container.gameObject.AddComponent<PageLoader>();
        // The OK and HOME buttons get no persistent handler here.
        if (okButton)
            w.OKButton = Btn(win, "OKButton", "OK", null, null, null, homeButton ? 200 : 0, -620);
        if (homeButton)
            Btn(win, "HomeButton", "HOME", null, null, null, -200, -620);
        return root;
    }

    /// <summary>A page prefab, or a page inside a prefab when parent is given.</summary>
    static T Page<T>(Transform parent, string name, string title) where T : ModalPage
    {
        // A page inside a prefab is a plain child, not a prefab itself. Both kinds are 800 by
        // 1100, matching the page loader.
        var rt = parent == null ? UiPrefab(name, 800, 1100) : Ui(name, parent, 800, 1100);
        var p = rt.gameObject.AddComponent<T>();
        // This title is the page's own string, separate from the popup window's Title text.
        p.title = title;
        return p;
    }

    static T TextPage<T>(string name, string title, string text) where T : ModalPage
    {
        var p = Page<T>(null, name, title);
        // The text is a default 400 by 60 label at the page's centre.
        Label(p.transform, "Text", text);
        return p;
    }

    static SwitchButton Switch(Transform parent, float y)
    {
        // The button's label shows both modes. The SwitchButton added on top drives a 150 by 80
        // Highlight child, and its onValueChanged starts with no listeners.
        var b = Btn(parent, "ControlMode", "TOUCH | SWIPE", null, null, null, 0, y);
        var s = b.gameObject.AddComponent<SwitchButton>();
        s.higlightRect = Img(b.transform, "Highlight", 150, 80).transform as RectTransform;
        s.onValueChanged = new UnityEvent();
        return s;
    }

    static OptionsPage OptionsPage(string name)
    {
        var p = Page<OptionsPage>(null, name, "Settings");
        p.settings = Cfg.settings;
        p.mixer = Mixer;
        // Each slider sits 60 below its label (label/slider at 400/340, 260/200 and 120/60), and
        // the mode switch follows at y -80.
        Label(p.transform, "SensitivityLabel", "Sensitivity", 0, 400);
        p.controlSensitivity = Slide(p.transform, "Sensitivity", 340);
        Label(p.transform, "SFXLabel", "Sound effects", 0, 260);
        p.soundEffectVolume = Slide(p.transform, "SFX", 200);
        Label(p.transform, "MusicLabel", "Music", 0, 120);
        p.musicVolume = Slide(p.transform, "Music", 60);
        p.controlMode = Switch(p.transform, -80);
        // customizeControls runs on this page.
        Btn(p.transform, "CustomizeButton", "CUSTOMIZE CONTROLS", p, "customizeControls", null, 0, -250);
        return p;
    }

    /// <summary>A sign-in button with its avatar; onPostLogin calls target.method when given.</summary>
    static SocialLoginButton LoginButton(Transform parent, Object target, string method, float y)
    {
        // The button's label becomes loginTxt. It is the first Text under the button, because the
        // Avatar child holds only an Image.
        var b = Btn(parent, "LoginButton", "Sign in", null, null, null, 0, y);
        var l = b.gameObject.AddComponent<SocialLoginButton>();
        l.avatarImg = Img(b.transform, "Avatar", 60, 60, -120);
        l.loginTxt = b.GetComponentInChildren<Text>();
        l.onPostLogin = new UnityEvent();
        l.notLoggedIn = new UnityEvent();
        // Only the highscores page passes a target, so its sign-in calls TryGetScores; the social
        // page's onPostLogin stays empty.
        if (target != null)
            l.onPostLogin.AddPersistentListener(target, method);
        // The status label goes on the parent, 80 below the button, so a button at y 100 puts it
        // at y 20 and one at y -340 puts it at y -420.
        var status = Label(parent, "SocialStatus", "", 0, y - 80).gameObject.AddComponent<SocialStatusLabel>();
        status.text = status.GetComponent<Text>();
        status.loggedInText = "Signed in";
        status.loggedOutText = "Not signed in";
        return l;
    }

    static GOSocialPage SocialPage()
    {
        var p = Page<GOSocialPage>(null, "SocialPage", "Social");
        p.avatarImg = Ui("Avatar", p.transform, 120, 120, 0, 300).gameObject.AddComponent<RawImage>();
        // Only the login button's text is stored on the page.
        p.loginBtnText = LoginButton(p.transform, null, null, 100).loginTxt;
        return p;
    }

    static GONewRankPage NewRankPage()
    {
        var p = Page<GONewRankPage>(null, "NewRankPage", "Rank up!");
        // The text is a template with {0} and {1} slots.
        p.rankText = Label(p.transform, "RankText", "LEVEL {0}\n{1}", 0, 400);
        p.rankBadge = Img(p.transform, "RankBadge", 200, 200, -200, 150);
        p.rankCompanion = Img(p.transform, "RankCompanion", 200, 200, 200, 150);
        p.compNameTxt = Label(p.transform, "CompanionName", "", 200, 0);
        // EquipBtn names both the button and the page method it calls.
        Btn(p.transform, "EquipBtn", "EQUIP", p, "EquipBtn", null, 0, -200);
        return p;
    }

    static HighscorePage HighscoresPage(Highscores highscores)
    {
        var p = Page<HighscorePage>(null, "HighscoresPage", "Scores");
        p.highscores = highscores;
        p.highscoreTxt = Label(p.transform, "Best", "BEST: {0}", 0, 480);
        var scroll = Ui("Scroll", p.transform, 760, 700, 0, 50).gameObject.AddComponent<ScrollRect>();
        // scoreContainer is the "Content" child inside the scroll view.
        p.scoreContainer = Ui("Content", scroll.transform, 760, 700);
        var bottom = Ui("BottomPanel", p.transform, 760, 200, 0, -420);
        Label(bottom, "defaultPanel", "Sign in to see your friends' scores.");
        LoginButton(p.transform, p, "TryGetScores", -340);

        // The score card is a separate prefab, and the page keeps its ScoreCard component rather
        // than its GameObject. Its columns run from left to right: rank image at x -330, avatar at
        // -240, rank at -150, name at 50 and score at 300.
        var card = UiPrefab("ScoreCard", 760, 100).gameObject;
        var sc = card.AddComponent<ScoreCard>();
        sc.rankImg = Img(card.transform, "RankImg", 80, 80, -330);
        sc.avatarImg = Img(card.transform, "Avatar", 80, 80, -240);
        sc.rankText = Label(card.transform, "Rank", "", -150);
        sc.nameText = Label(card.transform, "Name", "", 50);
        sc.scoreText = Label(card.transform, "Score", "", 300);
        p.scoreCardPrefab = sc;
        return p;
    }

    static RewardsPage RewardsPage()
    {
        var p = Page<RewardsPage>(null, "RewardsPage", "Rewards");
        p.ranks = Cfg.ranks;

        // The badge and the page both point at the same Ranks asset from Cfg.
        var badge = Ui("RankBadge", p.transform, 760, 150, 0, 470).gameObject.AddComponent<RankBadge>();
        badge.ranks = Cfg.ranks;
        badge.badgeImg = Img(badge.transform, "Badge", 100, 100, -300);
        badge.rankTitle = Label(badge.transform, "RankTitle", "", -50, 30);
        badge.rankLvl = Label(badge.transform, "RankLevel", "", 250, 30);
        badge.rankPercent = Slide(badge.transform, "RankProgress", -40);

        // The medal item has no script, and no reference to its three children is kept, so their
        // names are the only link to them. It is made inactive, so copies made by Instantiate
        // start inactive too.
        var medal = UiPrefab("MedalItem", 760, 100);
        Img(medal, "medalIconImg", 80, 80, -330);
        Label(medal, "medalTitleTxt", "", -50, 20);
        Label(medal, "medalDescTxt", "", -50, -20);
        medal.gameObject.SetActive(false);
        p.medalPrefab = medal;
        p.medalContentPanel = Ui("Medals", p.transform, 760, 500, 0, 100);

        var icon = UiPrefab("CompanionIcon", 180, 240).gameObject;
        var ci = icon.AddComponent<CompanionIcon>();
        // bgImage is an Image on the icon root itself, while Glow is an empty child of the same
        // 180 by 240 size.
        ci.bgImage = icon.AddComponent<Image>();
        ci.previewImg = Img(icon.transform, "Preview", 140, 140, 0, 40);
        ci.nameTxt = Label(icon.transform, "Name", "", 0, -50);
        ci.equipBtn = Btn(icon.transform, "EquipButton", "EQUIP", null, null, null, 0, -100);
        ci.equipTxt = ci.equipBtn.GetComponentInChildren<Text>();
        ci.glow = Ui("Glow", icon.transform, 180, 240).gameObject;
        ci.activeColor = Color.white;
        ci.inactiveColor = Color.gray;
        ci.activeTxtColor = Color.yellow;
        ci.inactiveTxtColor = Color.white;
        ci.inactiveBgColor = Color.gray;
        // The same icon prefab is referenced twice: as the page's item transform and as
        // CompanionSelect's iconPrefab.
        p.companionItemPrefab = icon.transform;
        p.companionContentPanel = Ui("Companions", p.transform, 760, 260, 0, -300);
        p.companionContentPanel.gameObject.AddComponent<CompanionSelect>().iconPrefab = icon;

        p.achievementIcon = Img(p.transform, "AchievementIcon", 80, 80, -330, -480);
        p.achievementTitle = Label(p.transform, "AchievementTitle", "", 0, -460);
        p.achievementDesc = Label(p.transform, "AchievementDesc", "", 0, -500);
        return p;
    }

    static PausePage PausePage()
    {
        var p = Page<PausePage>(null, "PausePage", "Paused");
        // There are six tutorial topics, and the three arrays are parallel: entry i of each
        // belongs to tuts[i].
        string[] tuts = { "move", "fall", "jump", "shoot", "collect", "specials" };
        p.tutLabels = new Text[tuts.Length];
        p.tutDescriptions = new Text[tuts.Length];
        p.tutAnimations = new GameObject[tuts.Length];
        for (int i = 0; i < tuts.Length; i++)
        {
            // The buttons stack down the left at x -300 in steps of 70: move at y 450, fall 380,
            // jump 310, shoot 240, collect 170 and specials 100. Each calls SelectPos with its
            // topic name as the argument.
            var b = Btn(p.transform, tuts[i], tuts[i].ToUpper(), p, "SelectPos", tuts[i], -300, 450 - i * 70);
            p.tutLabels[i] = b.GetComponentInChildren<Text>();
            // All descriptions share one spot, as do all animations, and each starts hidden.
            p.tutDescriptions[i] = Label(p.transform, tuts[i] + "Desc", "How to " + tuts[i] + ".", 150, 300);
            p.tutDescriptions[i].gameObject.SetActive(false);
            p.tutAnimations[i] = Img(p.transform, tuts[i] + "Anim", 300, 200, 150, 400).gameObject;
            p.tutAnimations[i].SetActive(false);
        }
        p.selector = Img(p.transform, "Selector", 20, 60).gameObject;
        // These two colours are set through LevelContent.Field instead of being assigned like the
        // other fields.
        LevelContent.Field(p, "selectColor", Color.yellow);
        LevelContent.Field(p, "unSelectColor", Color.white);

        p.settings = Cfg.settings;
        p.mixer = Mixer;
        // These are the same settings controls as on OptionsPage, without labels, placed below the
        // topic list.
        p.controlSensitivity = Slide(p.transform, "Sensitivity", -20);
        p.soundEffectVolume = Slide(p.transform, "SFX", -80);
        p.musicVolume = Slide(p.transform, "Music", -140);
        p.controlMode = Switch(p.transform, -220);
        Btn(p.transform, "CustomizeButton", "CUSTOMIZE CONTROLS", p, "customizeControls", null, 0, -320);
        // HOME and RETRY sit side by side at y -440.
        Btn(p.transform, "HomeButton", "HOME", p, "HomeButton", null, -200, -440);
        Btn(p.transform, "RetryButton", "RETRY", p, "RetryButton", null, 200, -440);
        return p;
    }

    static GOMoreStatsPage MoreStatsPage()
    {
        var p = Page<GOMoreStatsPage>(null, "MoreStatsPage", "Stats");
        // The stats text has seven slots, {0} to {6}, in the order the lines read.
        p.statsText = Label(p.transform, "Stats",
            "Score {0}\nKills {1}\nTags {2}\nSpecials {3}\nHoles {4}\nBarrels {5}\nDeaths {6}", 0, 200);
        Btn(p.transform, "BackButton", "BACK", p, "BackPage", null, 0, -400);
        return p;
    }

    static GOMainPage GameOverPage(PopupManager pm)
    {
        var p = Page<GOMainPage>(null, "GameOverPage", "Game Over");
        p.popupManager = pm;
        p.txtRandomWord = Label(p.transform, "RandomWord", "", 0, 450);
        // The score, exp and level texts are format templates.
        p.txtScore = Label(p.transform, "Score", "{0}", 0, 350);
        p.txtExp = Label(p.transform, "Exp", "+{0} EXP", 0, 250);
        p.lvText = Label(p.transform, "Level", "LV {0} {1}", 0, 180);
        p.expSlider = Slide(p.transform, "ExpSlider", 130);
        p.newBest = Label(p.transform, "NewBest", "NEW BEST!", -200, 60).transform as RectTransform;
        p.newRank = Label(p.transform, "NewRank", "RANK UP!", 200, 60).transform as RectTransform;
        p.medalContainer = Ui("Medals", p.transform, 760, 100, 0, -50);
        p.medalPrefab = UiPrefab("MedalSlot", 60, 60);
        p.medalPrefab.gameObject.AddComponent<Image>();
        p.moreScoresBtn = Btn(p.transform, "MoreStatsButton", "MORE STATS", p, "ChangePage", pm.moreStatsPage, 0, -200);
        // The ad button has no click handler, and its rewardAction starts empty.
        var ad = Btn(p.transform, "AdButton", "WATCH AD TO CONTINUE", null, null, null, 0, -350).gameObject.AddComponent<ShowAdButton>();
        ad.rewardAction = new UnityEvent();
        return p;
    }

    static ShareScorePage SharePage()
    {
        var p = Page<ShareScorePage>(null, "SharePage", "Share");
        Label(p.transform, "Header{}", "{0} BEST SCORE!", 0, 400);
        p.postMsg = Ui("PostMessage", p.transform, 700, 200, 0, 150).gameObject.AddComponent<InputField>();
        // The post field and its status label both start hidden.
        p.postMsg.gameObject.SetActive(false);
        p.postStatus = Label(p.transform, "PostStatus", "Posted to your wall!", 0, 0);
        p.postStatus.gameObject.SetActive(false);
        Btn(p.transform, "ShareButton", "SHARE", p, "FBShareScoreButton", null, 0, -150);
        var toggle = Btn(p.transform, "ToggleButton", "", p, "ToggleScorePopup", null, 0, -300);
        // Renaming the label from "Text" means HostApp.Screen prints it as "Toggle{}" rather than
        // "ToggleButton/Text".
        toggle.GetComponentInChildren<Text>().name = "Toggle{}";
        // Btn left this label empty, and its text is replaced here by a template with a {1} slot.
        toggle.GetComponentInChildren<Text>().text = "Turn the share popup {1}";
        return p;
    }
}
