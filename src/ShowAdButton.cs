/*
 * Shows a rewarded video ad when the button is clicked. Start starts the Unity Advertisement
 * service when it is supported and hooks the click. Update enables the button only while
 * GameManager.CanRetry is true. HandleShowResult decides from the ad result whether to invoke
 * rewardAction.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Events;

[RequireComponent(typeof(Button))]
public class ShowAdButton : MonoBehaviour {

    const string gameID = "YOUR_UNITY_ADS_GAME_ID";
    string placementID = "video";
    public UnityEvent rewardAction;
    Button button;

    public bool allowSkips = true;

    // Use this for initialization
    void Start () {
        if (Advertisement.isSupported) {
            // The second argument turns on test mode.
            Advertisement.Initialize(gameID, true);
        }

        button = GetComponent<Button>();
        button.onClick.AddListener(ShowAd);
    }
	
	// Update is called once per frame
	void Update () {
        // This is checked every frame, so the button follows CanRetry with no event needed.
        button.interactable = GameManager.CanRetry;
    }

    void ShowAd() {
        GameAnalytics.OnAdButtonClicked();
        ShowOptions options = new ShowOptions();
        options.resultCallback = HandleShowResult;

        Advertisement.Show(placementID, options);
    }

    void HandleShowResult(ShowResult result) {
        // A finished ad always rewards. A skipped ad rewards only when allowSkips is true. A
        // failed ad never rewards.
        if (result == ShowResult.Finished) {
            Debug.Log("Video completed - Offer a reward to the player");
            rewardAction?.Invoke();

        } else if (result == ShowResult.Skipped) {
            if (allowSkips) {
                rewardAction?.Invoke();
            }
            Debug.LogWarning("Video was skipped - Do NOT reward the player");

        } else if (result == ShowResult.Failed) {
            Debug.LogError("Video failed to show");
        }
    }
}
