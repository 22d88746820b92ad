/*
 * Shows the player's best floor and, when fetched, a list of friends' scores as cards. Start fills
 * the best floor into the inspector text and asks the Highscores component for scores only when
 * not logged into Facebook. LoadScores then runs as the fetch callback to build the cards.
 */
using System.Collections.Generic;
using LORRITRO.CFG;
using UnityEngine;
using UnityEngine.UI;

public class HighscorePage : ModalPage
{
    public Highscores highscores;
    public ScoreCard scoreCardPrefab;
    public Transform scoreContainer;
    public Text highscoreTxt;
    List<ScoreCard> scoreCards = new List<ScoreCard>();
    public bool ForceLogin = false;

    void Start()
    {
        highscoreTxt.text = string.Format(highscoreTxt.text, CFG.Stats.MaxFloor);
        MyWindow.title.text = "Scores";
        // Scores are requested here only while not logged into Facebook; TryGetScores is public so
        // it can be triggered another way.
        if (!Facebook.Unity.FB.IsLoggedIn)
            TryGetScores();
    }

    public void TryGetScores()
    {
        Debug.Log("Loading scores!");
        highscores.FetchFriendScores(LoadScores);
    }

    void LoadScores()
    {
        // The callback may arrive after the page is destroyed, and Unity's null check on the
        // destroyed container then stops it.
        if (scoreContainer == null) return;
        var scores = highscores.GetScores();

        // Only a non-empty result hides the placeholder panel and clears earlier cards, so an
        // empty fetch leaves the current display unchanged.
        if (scores.Length > 0)
        {
            var bottomPanel = this.transform.Find("BottomPanel");
            var defaultPanel = bottomPanel.Find("defaultPanel");
            defaultPanel.gameObject.SetActive(false);
            foreach (Transform child in scoreContainer)
            {
                Destroy(child.gameObject);
            }
        }

        foreach (var item in scores)
        {
            ScoreCard s = Instantiate(scoreCardPrefab.gameObject, scoreContainer).GetComponent<ScoreCard>();

            s.SetScore(item);
            // Each card moves to the top as it is added, so the list shows the scores in reverse
            // array order, with the last score first.
            s.transform.SetAsFirstSibling();
            scoreCards.Add(s);
        }

        var scrollRect = scoreContainer.GetComponentInParent<ScrollRect>();
        // A vertical position of 1 scrolls the list to its top.
        scrollRect.normalizedPosition = new Vector2(0, 1.0f);
        scrollRect.verticalNormalizedPosition = 1;
    }


}
