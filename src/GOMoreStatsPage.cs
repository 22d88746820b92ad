/*
 * Shows the run's end-of-game statistics. The stats text set in the inspector is used as a format
 * string, and its placeholders 0 to 6 take the score, then the kill, tag, special, hole and barrel
 * counts, then deaths, in that order.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LORRITRO.CFG;

public class GOMoreStatsPage : ModalPage
{
    public Text statsText;

    void Start()
    {
        statsText.text = string.Format(statsText.text
            , GameManager.Score
            , CFG.Stats.data.EnemiesKilled
            , CFG.Stats.data.TagsCollected
            , CFG.Stats.data.SpecialsUsed
            , CFG.Stats.data.HolesMade
            , CFG.Stats.data.BarrelsExploded
            , CFG.Stats.Deaths
            );
    }

    public override void OnModalButtonClicked(Button button)
    {
        switch (button.name)
        {
            case "HomeButton":
                {
                    // Home is the only button this page handles; it loads build index 0.
                    SceneManager.LoadScene(0);
                }
                break;
        }
    }
}
