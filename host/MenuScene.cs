// The menu scene (build index 0 and 1): the objects the menu jobs need, wired as their scripts expect.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class MenuScene
{
    public static void Build()
    {
        // Without an EventSystem in the scene, none of the Buttons created below would receive
        // clicks.
        new GameObject("EventSystem").AddComponent<EventSystem>();

        // The popups open on the canvas; achievement popups move to its "FullScreen" sibling.
        var ui = Content.Ui("UI", null, 1080, 1920);
        var canvas = Content.Ui("Canvas", ui, 1080, 1920);
        canvas.gameObject.tag = "canvas";
        canvas.gameObject.AddComponent<Canvas>();
        Content.Ui("FullScreen", ui, 1080, 1920);

        var menu = Content.Ui("MainMenu", canvas, 1080, 1920).gameObject.AddComponent<MainMenu>();
        menu.selector = Content.Img(menu.transform, "Selector", 300, 80).transform as RectTransform;
        menu.higlightColor = Color.yellow;
        menu.normalColor = Color.white;
        menu.highlightFontScale = 60;
        menu.normalFontScale = 50;
        // This is a RawImage rather than an Image because a RawImage shows a Texture directly,
        // with no Sprite needed.
        menu.avatarImage = Content.Ui("Avatar", menu.transform, 100, 100, -400, 850).gameObject.AddComponent<RawImage>();
        menu.loginText = Content.Label(menu.transform, "LoginText", "Sign in", -250, 850);

        // Items highlight on the first tap and run on the second (MainMenu.SelectItem); the
        // scores and rewards items also open their popup.
        var pm = Resources.Load<PopupManager>("PopupManager");
        // Items and shows are parallel arrays. shows[i] names the PopupManager method that item's
        // button also calls, and the null entry means PLAY opens no popup.
        string[] items = { "PLAY", "SCORES", "REWARDS" };
        string[] shows = { null, "ShowScores", "ShowRewards" };
        for (int i = 0; i < items.Length; i++)
        {
            // The items stack downward 150 units apart: PLAY at y 200, SCORES at y 50 and REWARDS
            // at y -100.
            var t = Content.Label(menu.transform, items[i], items[i], 0, 200 - i * 150);
            var b = t.gameObject.AddComponent<Button>();
            // Each button passes its own RectTransform, so SelectItem can tell which item was
            // tapped.
            b.onClick.AddPersistentListener(menu, "SelectItem", t.transform as RectTransform);
            if (shows[i] != null)
                b.onClick.AddPersistentListener(pm, shows[i]);
            if (i == 0)
                menu.selected = t.transform as RectTransform;
        }

        // The three popup buttons share one row at y -700, 350 units apart. SUBMIT SCORE sits
        // below them at y -850 and calls the menu itself, not the PopupManager.
        Content.Btn(menu.transform, "SettingsButton", "SETTINGS", pm, "ShowSettings", null, -350, -700);
        Content.Btn(menu.transform, "SocialButton", "SOCIAL", pm, "ShowSocial", null, 0, -700);
        Content.Btn(menu.transform, "CreditsButton", "CREDITS", pm, "ShowCredits", null, 350, -700);
        Content.Btn(menu.transform, "SubmitScoreButton", "SUBMIT SCORE", menu, "SubmitScore", null, 0, -850);

        // The badge sits at the top right (250, 850), on the same row as the avatar (-400) and the
        // sign-in text (-250).
        var badge = Content.Ui("RankBadge", menu.transform, 600, 150, 250, 850).gameObject.AddComponent<RankBadge>();
        // The ranks are read from Content.Cfg only once, when the scene is built.
        badge.ranks = Content.Cfg.ranks;
        badge.badgeImg = Content.Img(badge.transform, "Badge", 100, 100, -200);
        badge.rankTitle = Content.Label(badge.transform, "RankTitle", "", 0, 30);
        badge.rankLvl = Content.Label(badge.transform, "RankLevel", "", 200, 30);
        badge.rankPercent = Content.Slide(badge.transform, "RankProgress", -40);
    }
}
