/*
 * Checks the social login state once a second and shows loggedInText or loggedOutText.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SocialStatusLabel : MonoBehaviour {

    public string loggedInText;
    public string loggedOutText;

    public Text text;

    // Use this for initialization
    void Start () {
        StartCoroutine(UpdateText());
    }
	
    IEnumerator UpdateText() {
        // This loop runs until Unity stops the coroutine, which happens when the object is
        // disabled or destroyed.
        while (true) {
            if (SocialManager.IsLoggedIn) {
                text.text = loggedInText;
            }
            else {
                text.text = loggedOutText;
            }
            yield return new WaitForSeconds(1);
        }
    }
}
