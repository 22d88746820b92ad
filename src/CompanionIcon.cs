/*
 * Drives one companion entry in a selection list. SetCompanion takes a companion prefab, shows its
 * name and sprite, and unlocks the equip button only when every IRequirement on the prefab passes.
 * The icon's GameObject name is the key stored in GameManager.Settings.selectedCompanion. Clicking
 * toggles that setting, then broadcasts UpdateActiveColor to all sibling icons so every entry
 * shows the new selection.
 */
using LORRITRO.Unlockables;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CompanionIcon : MonoBehaviour {

    public Image bgImage;
    public Image previewImg;
    public Text nameTxt;
    public Text equipTxt;
    public Button equipBtn;

    public Color activeColor;
    public Color inactiveColor;
    public Color activeTxtColor;
    public Color inactiveTxtColor;
    public Color inactiveBgColor;

    public GameObject glow;

    GameObject myCompanion;

    /// <summary>
    /// Call this once after instantiating the icon: it assigns myCompanion, which UpdateActiveColor
    /// needs, and adds a click listener on each call.
    /// </summary>
    public void SetCompanion(GameObject companion) {
        myCompanion = companion;
        gameObject.name = companion.name;
        SpriteRenderer r = companion.GetComponentInChildren<SpriteRenderer>();
        if(r != null) {
            bool isUnlocked = CheckUnlocked(companion);
            nameTxt.text = isUnlocked ? gameObject.name : "???";
            previewImg.sprite = r.sprite;
            equipBtn = GetComponentInChildren<Button>();
            equipBtn.onClick.AddListener(OnSelectButton);
            equipBtn.interactable = isUnlocked;
            equipTxt.text = isUnlocked ? equipTxt.text : "Locked";
            UpdateActiveColor();
        }
        else {
            // A companion with no sprite gets no icon at all.
            Destroy(gameObject);
        }
    }

    bool CheckUnlocked(GameObject companion) {
        IRequirement[] reqs = companion.GetComponents<IRequirement>();
        // All() is true for an empty array, so a companion with no requirements counts as
        // unlocked.
        return reqs.All(r => r.Check());
    }

    void UpdateActiveColor() {
        bool isUnlocked = CheckUnlocked(myCompanion);
        bool isActive = GameManager.Settings.selectedCompanion == gameObject.name;

        // These assignments are layered, so later ones win: locked shows black, then active shows
        // activeColor, otherwise interactable icons show inactiveColor.
        previewImg.color = (equipBtn.interactable) ? inactiveColor : Color.black;
        previewImg.color = (isActive) ? activeColor : previewImg.color;
        previewImg.color = isUnlocked ? previewImg.color : Color.black;

        equipTxt.color = isActive ? activeTxtColor : inactiveTxtColor;
        equipTxt.color = isUnlocked ? equipTxt.color : Color.black;

        equipTxt.text = isActive ? "UNEQUIP" : (isUnlocked ? "EQUIP" : "LOCKED");
        bgImage.color = isActive ? Color.white : inactiveBgColor;

        if(glow != null) {
            glow.SetActive(isActive);
        }
    }

    void OnSelectButton() { 
        if(GameManager.Settings.selectedCompanion != gameObject.name) {
            GameManager.Settings.selectedCompanion = gameObject.name;
        }
        else {
            // Clicking the equipped companion unequips it by clearing the setting to an empty
            // string.
            GameManager.Settings.selectedCompanion = string.Empty;
        }
        Debug.Log("Select companion: " + gameObject.name);
        // Every icon under the same parent refreshes, so the one that was equipped before loses
        // its highlight.
        transform.parent.BroadcastMessage("UpdateActiveColor");
        CustomEvent.InvokeEvent("CompanionChanged");
    }
}
