/*
 * Shows the player's current rank badge, name, level number and progress bar. Start reads these
 * once from the assigned Ranks, so later rank changes do not appear.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankBadge : MonoBehaviour {

    public Ranks ranks;
    public Image badgeImg;
    public Text rankTitle;
    public Text rankLvl;
    public Slider rankPercent;

    // Use this for initialization
    void Start () {
        badgeImg.sprite = ranks.Rank.badge;
        rankTitle.text = ranks.Rank.name;
        rankLvl.text = "" + ranks.RankID;
        rankPercent.value = ranks.ExpProgress;
    }
	
}
