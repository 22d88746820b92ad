/*
 * One leaderboard entry; neither platform here sets Date.
 */
using UnityEngine;

public class LBScore
{
    public long Score { get; set; }
    public System.DateTime Date { get; set; }
    public LBUser UserInfo { get; set; }
}
