/*
 * Implements the social interface over Unity's Social API. Init runs a sign-in; on success
 * _ProcessAuthentication stores LocalUser, loads achievements and then reports the
 * achievement_fresh_meat ID at full progress. FetchScores works in two stages: it loads the
 * board's scores, then loads profiles for those user IDs and pairs each profile with its score.
 * SignOut only reports false, and FetchPicture never calls its callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

/// <summary>
/// ID constants used by GCPlatform; achievement_fresh_meat is reported after each successful
/// authentication.
/// </summary>
public static class GPGSIds {
    public const string achievement_fresh_meat = "YOUR_ACHIEVEMENT_ID";
    public const string leaderboard_scores = "YOUR_LEADERBOARD_ID";
}

public class GCPlatform : ISocialImplementation {

    public bool IsLoggedIn {
        get { return Social.localUser.authenticated; }
    }

    public LBUser LocalUser { get; set; }

    public LBScore LocalScore { get; set; }

    public void Init() {
        // Sign-in at startup with no callback; LocalUser is filled if it succeeds.
        SignIn(true, null);
    }

    /// <summary>
    /// silent is ignored; the result goes to _ProcessAuthentication, then to callback.
    /// </summary>
    public void SignIn(bool silent, Action<bool> callback) {
        Social.localUser.Authenticate(success => {
            _ProcessAuthentication(success);
            // _ProcessAuthentication sets LocalUser synchronously, so it is already filled when
            // callback(true) runs.
            if (callback != null) callback(success);
        });
    }

    public void SignOut(Action<bool> callback) {
        // Nothing is signed out; callers always receive false.
        if (callback != null) callback(false);
        Debug.LogError("Cannot logout of GameCenter?!");
    }

    public void ReportScore(int score, string board, Action<bool> callback) {
        Debug.Log("Reporting score " + score + " on leaderboard " + board);
        Social.ReportScore(score, board, success => {
            Debug.Log(success ? "Reported score successfully" : "Failed to report score");
            if (callback != null) callback(success);
        });
    }

    public void FetchScores(string boardID, Action<LBScore[]> callback) {
        Social.LoadScores(boardID, r => {
            // IDs are collected in score order, duplicates included.
            List<string> userIDs = new List<string>();
            for (int i = 0; i < r.Length; i++) {
                userIDs.Add(r[i].userID);
            }
            // LoadUsers may return fewer users, in any order: one entry per user returned, with
            // that user's score.
            Social.LoadUsers(userIDs.ToArray(), users => {
                LBScore[] scores = new LBScore[users.Length];
                for (int i = 0; i < users.Length; i++) {
                    scores[i] = new LBScore() {
                        Score = Array.Find(r, s => s.userID == users[i].id).value,
                        UserInfo = new LBUser() {
                            ID = users[i].id,
                            Name = users[i].userName
                        }
                    };
                }
                if (callback != null) callback(scores);
            });
        });
    }

    /// <summary>
    /// The body is empty, so callback never runs.
    /// </summary>
    public void FetchPicture(string userID, Action<Texture> callback) {
    }

    // Called whenever the user is logged in to gamecenter
    void _ProcessAuthentication(bool success) {
        // On failure LocalUser keeps whatever value it had before.
        if(success) {
            Debug.Log("Authenticated, checking achievements");
            LocalUser = new LBUser() {
                ID = Social.localUser.id,
                Name = Social.localUser.userName
            };

            // Request loaded achievements, and register a callback for processing them
            Social.LoadAchievements(_ProcessLoadedAchievements);
        } else {
            Debug.Log("Failed to authenticate");
        }
    }

    // Processes the loaded achievement/s
    void _ProcessLoadedAchievements(IAchievement[] achievements) {
        // The count is only logged; progress is reported below whatever it is.
        if (achievements.Length == 0) {
            Debug.Log("Error: no achievements found");
        } else {
            Debug.Log("Got " + achievements.Length + " achievements");
        }

        // 100.0 marks the achievement complete; this runs on every successful authentication.
        Social.ReportProgress(GPGSIds.achievement_fresh_meat, 100.0, result => {
            if (result) {
                Debug.Log("Successfully reported achievement progress");
            } else {
                Debug.Log("Failed to report achievement");
            }
        });
    }
}
