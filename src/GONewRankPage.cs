/*
 * Shows the rank just reached, with its badge and companion, and lets the player equip that
 * companion. The rank text from the inspector is filled with the level and rank title.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LORRITRO.CFG;

public class GONewRankPage : ModalPage
{
    public Text rankText;
    public Text compNameTxt;
    public Image rankCompanion, rankBadge;

    void Start()
    {
        // Relabelling away from "RankUp!" means the game-over handler will treat OK as a retry
        // again.
        MyWindow.OKButton.GetComponentInChildren<Text>().text = "RETURN";
        rankText.text = string.Format(rankText.text, CFG.Rank.Level, Ranks.RankTitle);
        rankBadge.sprite = CFG.Rank.Rank.badge;
        rankCompanion.sprite = CFG.Rank.Rank.CompanionSprite;
        compNameTxt.text = CFG.Rank.Rank.companion.name;
    }

    public override void OnModalButtonClicked(Button button)
    {
        switch (button.name)
        {
            case "HomeButton":
                {
                    SceneManager.LoadScene(0);
                }
                break;
            case "EquipBtn":
                {
                    EquipBtn();
                }
                break;
        }
    }

    /// <summary>
    /// Stores the companion by name in the settings and closes the window without changing scene.
    /// </summary>
    public void EquipBtn()
    {
        Debug.Log("Equipping companion: "+CFG.Rank.Rank.companion.name);
        GameManager.Settings.selectedCompanion = CFG.Rank.Rank.companion.name;
        MyWindow.Hide();
    }
}
