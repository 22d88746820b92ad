using System;
using UnityEngine;

/// <summary>
/// One of the "Persistant Objects": picks the social backend, Game Center on iOS and Facebook
/// elsewhere, initialises it when it starts, and passes sign-in and scores on to it.
/// </summary>
public class SocialManager : MonoBehaviour
{
    public static SocialManager inst;
    public static ISocialImplementation platform;
    public static string leaderboardID = GPGSIds.leaderboard_scores;

    public static bool IsLoggedIn { get { return platform.IsLoggedIn; } }

    void Awake()
    {
        inst = this;
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            platform = new GCPlatform();
        else
            platform = new FBPlatform();
    }

    void Start()
    {
        platform.Init();
    }

    public static void SignIn(bool silent, Action<bool> callback)
    {
        platform.SignIn(silent, callback);
    }

    public static void SignOut(Action<bool> callback)
    {
        platform.SignOut(callback);
    }

    public static void SendScore(int score, string board)
    {
        platform.ReportScore(score, board, null);
    }
}
