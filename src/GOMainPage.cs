/*
 * Runs the game-over screen. It animates the score and experience counting up, feeds the counted
 * experience into the player's rank as it goes, and reacts to a new best or a rank-up. Awake may
 * swap the taunt list for a remote one. Start turns the inspector texts into format templates,
 * lays out medals and starts both tallies. The shared stopTally flag decides whether experience is
 * still being handed out. GameManager.inst.expGiven records how much has been given, so the same
 * experience is never given twice.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LORRITRO.CFG;
using UnityEngine.Events;

public class GOMainPage : ModalPage
{
    /// <summary>
    /// Default taunts; one is picked at random for the headline.
    /// </summary>
    public string[] randomWords = new string[]{"TOAST.", "CHARRED.", "SCORCHED.", "BURNT.", "BAKED.", "COOKED.", "SEARED.", "ROASTED.", "IGNITED.", "TORCHED.", "BLAZED.", "SINGED.", "BBQed.", "MELTED.", "TOAST.", "TOO SLOW!", "YOU TRIED." };

    public Text txtRandomWord;
    public Text txtScore, txtExp, lvText;
    public Slider expSlider;
    public RectTransform newBest, newRank;
    public Button moreScoresBtn;
    public RectTransform medalPrefab, medalContainer;
    public float scoreTallyTime = 1.5f;
    public PopupManager popupManager;
    private string scoreFormat;
    private string expFormat = "{0}";
    public int scoreEarned = 128;
    public int expEarned = 128;
    public float soundTallyFrequency = 20;
    bool stopTally = false;
    private string lvFormat;

    protected override void Awake()
    {
        base.Awake();

        // A non-empty remote "taunts" string is split on ';' and replaces the defaults. Every
        // piece, including an empty one between doubled separators, becomes a possible taunt.
        var taunts = RemoteSettings.GetString("taunts");
        if (taunts.Length > 0)
        {
            var split = taunts.Split(';');
            if (split.Length > 0)
            {
                randomWords = split;
            }
        }
    }

    void Start()
    {
        Debug.Log("MainStart",this);
        // Overrides the OK label; OnModalButtonClicked treats any label other than "RankUp!" as a
        // retry.
        MyWindow.OKButton.GetComponentInChildren<Text>().text = "AGAIN!";

        var showad = GetComponentInChildren<ShowAdButton>();
        showad.rewardAction.AddListener(() =>
        {
            GameManager.Retry();
            MyWindow.Hide();
        });

        // The texts as set in the inspector are kept as format strings, so later updates fill
        // their placeholders instead of replacing the surrounding wording.
        scoreFormat = txtScore.text;

        expFormat = txtExp.text;
        // Random.Range with integers excludes the upper bound, so any index of the array can come
        // up.
        txtRandomWord.text = randomWords[UnityEngine.Random.Range(0, randomWords.Length)];
        txtExp.text = string.Format(expFormat, 0);
        txtScore.text = string.Format(scoreFormat, 0);
        moreScoresBtn.onClick.AddListener(()=> OnModalButtonClicked(moreScoresBtn));
        newBest.gameObject.SetActive(false);
        newRank.gameObject.SetActive(false);

        expSlider.value = CFG.Rank.ExpProgress;
        lvFormat = lvText.text;
        lvText.text = string.Format(lvFormat, GameManager.inst.Ranks.Rank.level, GameManager.inst.Ranks.Rank.name);

        LoadMedals();
        OnGameOver();
    }

    void OnGameOver()
    {
        Debug.Log(" Score: "+GameManager.Score+" EXP: " + CFG.Stats.ExpSum,this);

        expEarned = CFG.Stats.ExpSum;
        scoreEarned = GameManager.Score;
        // When the rank has already received at least this run's total, stopTally makes both
        // tallies jump to their final values without giving experience again.
        stopTally = GameManager.inst.expGiven >= expEarned;
        StartTally();
    }

    public void StartTally()
    {
        StartCoroutine(ScoreTally(scoreTallyTime, () =>
        {
            // A new best is flagged when the stored maximum equals this run's score.
            newBest.gameObject.SetActive(CFG.Stats.MaxFloor == GameManager.Score);
        }));

        // Captured before the tally gives experience, so the callback can tell whether the player
        // changed level.
        var startRank = GameManager.inst.Ranks.Level;

        StartCoroutine(ExpTally(scoreTallyTime, () =>
        {
            var ranked = (startRank != GameManager.inst.Ranks.Level);
            newRank.gameObject.SetActive(ranked);
            lvText.text = string.Format(lvFormat, GameManager.inst.Ranks.Rank.level, GameManager.inst.Ranks.Rank.name);
            if (ranked)
            {
                popupManager.ShowNewRank();
                GameManager.SFX.PlayOneShot(CFG.Sounds.GUINewRank);
            }

            // The score is submitted only on a new best and only when this tally itself handed out
            // the experience.
            if (newBest.gameObject.activeSelf && !stopTally)
            {
                Highscores.SendScore(CFG.Stats.MaxFloor);
                if (GameSaveData.inst.SHARE_SCORE_POPUP)
                    popupManager.ShowSharePage();
            }

            // Saving happens after the rank has been updated by the tally.
            GameSaveData.inst.Save();
        }));
    }

    public void UpdateGUI()
    {
        // Shows final values with no animation and stops any running tally; the rank is given at
        // once the experience the tally has not given yet.
        stopTally = true;
        expEarned = CFG.Stats.ExpSum;
        GiveExpUpTo(expEarned);
        scoreEarned = GameManager.Score;
        txtScore.text = string.Format("{0}", GameManager.Score);
        txtExp.text = string.Format("{0}", expEarned);
        expSlider.value = GameManager.inst.Ranks.ExpProgress;
    }

    /// <summary>
    /// Counts the shown score from 0 up to scoreEarned over duration seconds of unscaled time, so
    /// it also runs while the game is paused. A click jumps to the end. With stopTally already set,
    /// t starts at duration and one pass shows the final score. A score of 0 skips straight to the
    /// callback. A tick plays every duration / soundTallyFrequency seconds: 1.5 / 20 gives one
    /// every 0.075 s, about 20 in total.
    /// </summary>
    IEnumerator ScoreTally(float duration, UnityAction callback)
    {
        if (scoreEarned > 0)
        {
            float t = ((stopTally) ? (duration) : (0));
            float nextSoundTime = duration / soundTallyFrequency;
            do
            {
                t += Time.unscaledDeltaTime;


                if (Input.GetMouseButtonDown(0)) { t = duration; }
                // Lerp clamps t / duration to 1, so overshooting in the last frame still shows
                // exactly scoreEarned.
                float tempScore = Mathf.Lerp(0, scoreEarned, (t / duration));
                txtScore.text = string.Format(scoreFormat, (int)tempScore);

                if (t >= nextSoundTime)
                {
                    nextSoundTime += duration / soundTallyFrequency;
                    GameManager.SFX.PlayOneShot(CFG.Sounds.GUIPointTally);
                }
                yield return new WaitForEndOfFrame();
            } while (t < duration);
        }

        if (callback != null)
        {
            callback();
        }
    }

    IEnumerator ExpTally(float duration, UnityAction callback)
    {

        if (expEarned > 0)
        {
            float t = 0;

            float nextSoundTime = duration / soundTallyFrequency;

            do
            {
                // Checked every frame, so a call to UpdateGUI mid-tally finishes this loop on its
                // next pass.
                if (stopTally) { t = duration; }

                t += Time.unscaledDeltaTime;

                if (Input.GetMouseButtonDown(0)) { t = duration; }


                float tempExp = Mathf.Lerp(0, expEarned, (t / duration));
                txtExp.text = string.Format(expFormat, (int)tempExp);

                if (!stopTally)
                {
                    // The rank receives the exp shown so far.
                    GiveExpUpTo((int)tempExp);
                }
                expSlider.value = GameManager.inst.Ranks.ExpProgress;

                if (t >= nextSoundTime)
                {
                    nextSoundTime += duration / soundTallyFrequency;
                    GameManager.SFX.PlayOneShot(CFG.Sounds.GUIExpTally);
                }

                yield return new WaitForEndOfFrame();
            } while (t < duration);
        }

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Gives the rank what it has not been given yet of total; expGiven tracks the total to guard
    /// against giving it twice.
    /// </summary>
    void GiveExpUpTo(int total)
    {
        // A total at or below what was already given changes nothing, so repeated or smaller calls
        // are harmless.
        if (total > GameManager.inst.expGiven)
        {
            GameManager.inst.Ranks.GiveExp(total - GameManager.inst.expGiven);
            GameManager.inst.expGiven = total;
        }
    }

    void LoadMedals()
    {
        foreach (Transform child in medalContainer)
        {
            // Destroy takes effect at the end of the frame, so old medals still exist alongside
            // the new ones until then.
            Destroy(child.gameObject);
        }
        for (int i = 0; i < 10; i++)
        {
            Instantiate(medalPrefab, medalContainer);
        }
    }

    public override void OnModalButtonClicked(Button button)
    {
        GameManager.SFX.PlayOneShot(CFG.Sounds.GUIButtonPress);
        switch (button.name)
        {
            case "HomeButton":
                {
                    // Home loads build index 0; OK loads index 1 unless its label reads "RankUp!".
                    SceneManager.LoadSceneAsync(0);
                }
                break;
            case "OKButton":
                {
                    var s = MyWindow.OKButton.GetComponentInChildren<Text>().text;
                    if (s != "RankUp!")
                    {
                        SceneManager.LoadSceneAsync(1);
                    }
                }
                break;
        }
    }
}
