using System;
using UnityEngine;

/// <summary>
/// One entry of the score server's list; name and image are filled in later from Facebook.
/// </summary>
[Serializable]
public class Score
{
    public string user_id;
    public int score;
    public string name;
    public Texture2D image;
}

/// <summary>
/// The score server's answer to a posted or deleted score.
/// </summary>
[Serializable]
public class SendScoreResult
{
    public bool success;
}
