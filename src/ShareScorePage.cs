/*
 * Share page that fills in templated labels and posts the player's score as a Facebook link. Start
 * saves the original text of each Text whose name ends in "{}", then RefreshTexts formats from
 * those saved templates. The score-popup preference flag is toggled here. The message field
 * appears only when the logged-in platform has publish_actions granted.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using Facebook.Unity;

public class ShareScorePage : ModalPage
{
    public InputField postMsg;
    public Text postStatus;
    public string ShareLinkURL = "https://www.studio.example/games/last-line-of-retreat/?score={s}&title={t}&desc={d}";
    public string PhotoURL = "https://www.studio.example/games/last-line-of-retreat/1510543535-last_line_of_retreat.png";
    public string ShareTitle = "Score {s}";
    public string ShareDescription = "Checkout my score of {s} on Last Line Of Retreat!";

    /// <summary>
    /// Keys are Text object names, so two such Texts with the same name make Add throw in Start.
    /// </summary>
    Dictionary<string, string> textsMap = new Dictionary<string, string>();
    private void Start()
    {
        Text[] allTexts = GetComponentsInChildren<Text>();
        foreach (Text aText in allTexts)
        {
            if (aText.name.EndsWith("{}"))
            {
                textsMap.Add(aText.name, aText.text);
            }
        }
        RefreshTexts();
    }
    public void RefreshTexts()
    {
        Text[] allTexts = GetComponentsInChildren<Text>();
        foreach (Text aText in allTexts)
        {
            if (aText.name.EndsWith("{}"))
            {
                // Formatting always uses the saved template, so placeholders survive repeated
                // refreshes. {0} becomes "NEW" and {1} becomes "off" when SHARE_SCORE_POPUP is
                // true, "on" otherwise.
                aText.text = string.Format(textsMap[aText.name], "NEW", GameSaveData.inst.SHARE_SCORE_POPUP ? "off" : "on");
            }
        }
        // Only a FBPlatform has publish permissions; on any other platform the field stays hidden.
        var fbSM = SocialManager.platform as FBPlatform;
        if (SocialManager.IsLoggedIn && fbSM != null && fbSM.perms.ContainsKey("publish_actions")
            && fbSM.perms["publish_actions"])
        {
            // The field is only ever switched on here, never hidden again.
            postMsg.gameObject.SetActive(true);
        }
    }

    public void ToggleScorePopup()
    {
        GameSaveData.inst.SHARE_SCORE_POPUP = !GameSaveData.inst.SHARE_SCORE_POPUP;
        RefreshTexts();
    }


    public void FBShareScoreButton()
    {
        if (SocialManager.IsLoggedIn)
        {
            // With a score of 120, "Score {s}" becomes "Score 120".
            var title = ShareTitle.Replace("{s}", GameManager.Score + string.Empty);
            var desc = ShareDescription.Replace("{s}", GameManager.Score + string.Empty);
            // Title and description go in before {s}, so the score placeholders inside them are
            // already filled. They are inserted without URL encoding.
            var shareUrl = ShareLinkURL
                .Replace("{t}", title)
                .Replace("{d}", desc)
                .Replace("{s}", GameManager.Score + string.Empty)
                .Replace("{n}", SocialManager.IsLoggedIn ? SocialManager.platform.LocalUser.Name : string.Empty);
            
            FB.ShareLink(new Uri(shareUrl),string.Empty,string.Empty,new Uri(PhotoURL),r=> {
                Debug.Log(r.RawResult);
                postStatus.gameObject.SetActive(true);
                // An error, or a result whose "posted" value is false, shows the failure message;
                // the result dictionary must contain "posted".
                if (r.Error != null || ! (bool)r.ResultDictionary["posted"])
                {
                    postStatus.text = "There was an error posting to your wall!";
                }
                else if (!(bool)r.ResultDictionary["posted"])
                {
                    postStatus.gameObject.SetActive(false);
                }
                
            });
        }
    }
}
