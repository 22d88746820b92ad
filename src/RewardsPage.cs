/*
 * Popup page that lists every medal from the "medals" asset bundle. It fills a panel with one
 * prefab copy per medal, placing locked medals before unlocked ones and hiding the descriptions of
 * locked medals.
 */
using UnityEngine;
using UnityEngine.UI;
using LORRITRO.Unlockables;
using System.Collections.Generic;

public class RewardsPage : ModalPage
{
    public Ranks ranks;
    public Transform medalPrefab;
    public RectTransform medalContentPanel;
    public Transform companionItemPrefab;
    public RectTransform companionContentPanel;

    public Image achievementIcon;
    public Text achievementTitle;
    public Text achievementDesc;
    
    void Start()
	{
        MyWindow.title.text = "Rewards";
        PopulateMedals();
        PopulateCompanions();
    }

    void PopulateMedals()
    {
        var medals = AssetBundleManager.LoadAll<MedalData>("medals");
        List<MedalData> list = new List<MedalData>();
        list.AddRange(medals);
        // Sort the list by unlocked state
        list.Sort((a, b) => a.unlocked.CompareTo(b.unlocked));

        for (int i = 0; i < list.Count; i++)
        {
            MedalData medal = list[i];
            Transform obj = Instantiate(medalPrefab, medalContentPanel);
            // Each prefab copy needs children named medalIconImg, medalTitleTxt and medalDescTxt,
            // each with the matching component.
            Image icon = obj.transform.Find("medalIconImg").GetComponent<Image>();
            Text title = obj.transform.Find("medalTitleTxt").GetComponent<Text>();
            Text desc = obj.transform.Find("medalDescTxt").GetComponent<Text>();

            // Without an icon, the prefab's own sprite stays.
            if (medal.icon != null)
            {
                icon.sprite = medal.icon;
            }
            title.text = medal.title;
            desc.text = medal.unlocked ? medal.description : "???";
            obj.gameObject.SetActive(true);
        }
    }

    void PopulateCompanions()
    {

    }
    //Override this to react to modal button clicks
    public override void OnModalButtonClicked(Button button)
    {
        base.OnModalButtonClicked(button);
    }

}
