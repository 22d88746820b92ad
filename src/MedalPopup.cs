/*
 * Copies a medal's title, description and icon into the popup's UI.
 */
using UnityEngine;
using UnityEngine.UI;
using LORRITRO.Unlockables;

public class MedalPopup : MonoBehaviour {

    public Text titleTxt;
    public Text descTxt;
    public Image icon;

    public void SetMedal(MedalData medal) {
        titleTxt.text = medal.title;
        descTxt.text = medal.description;
        icon.sprite = medal.icon;
    }
}
