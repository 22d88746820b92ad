/*
 * Contract shared by FBPlatform and GCPlatform for sign-in, scores and pictures, with every result
 * returned through an Action callback instead of a return value.
 */
using UnityEngine;
using System;

public interface ISocialImplementation {
    bool IsLoggedIn { get; }

    LBUser LocalUser { get; set; }
    LBScore LocalScore { get; set; }

    void Init();
    void SignIn(bool silent, Action<bool> callback);
    void SignOut(Action<bool> callback);
    void ReportScore(int score, string board, Action<bool> callback);
    void FetchScores(string boardID, Action<LBScore[]> callback);

    void FetchPicture(string userID, Action<Texture> callback);
}
