/*
 * Fills a leaderboard row from a Score. If the name is empty or the avatar image is missing, it
 * asks Highscores to fetch the player's profile info into that same Score. The row then refreshes
 * itself in PictureCallback.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreCard : MonoBehaviour {

    public Text nameText;
    public Text scoreText;
    public Text rankText;

    public Image avatarImg;
    public Image rankImg;

    Score myScore;

    public void SetScore(Score score) {
        myScore = score;
        scoreText.text = "" + score.score;
        // An empty name shows as "Undefined", both here and after the fetch.
        nameText.text = (score.name == string.Empty) ? "Undefined" : score.name;
        if(score.name == string.Empty || score.image == null) {
            Highscores.inst.FetchFacebookInfo(score.user_id, myScore, PictureCallback);
        }
    }

    void PictureCallback() {
        // These null checks let a callback that arrives after the UI is gone, or with fields
        // unassigned, do nothing instead of throwing.
        if(nameText != null) {
            nameText.text = (myScore.name == string.Empty) ? "Undefined" : myScore.name;
        }
        if(myScore.image == null || avatarImg == null) {
            return;
        }
        // The sprite uses the whole downloaded texture with a centred pivot.
        avatarImg.sprite = Sprite.Create(myScore.image, new Rect(0, 0, myScore.image.width, myScore.image.height), new Vector2(0.5f, 0.5f));
    }
}
