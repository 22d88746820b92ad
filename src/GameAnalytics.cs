/*
 * Static wrappers that send gameplay and interface events to Unity Analytics. OnLevelEnd reads the
 * run's totals from LORRITRO.CFG.CFG.Stats and sends them, then sends a second event with
 * performance and device details. Those stats must still hold the finished run when it is called.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class GameAnalytics {

    public static void OnLevelStart()
    {
        Analytics.CustomEvent("Level_Start", new Dictionary<string, object>() {
            { "load_time", 0 }
        });
    }

    public static void OnLevelEnd(string reason_ended)
    {
        Analytics.CustomEvent("Level_End", new Dictionary<string, object>() {
            { "reason_ended", reason_ended },
            { "total_tags", LORRITRO.CFG.CFG.Stats.data.TagsCollected },
            { "total_kills", LORRITRO.CFG.CFG.Stats.data.EnemiesKilled },
            { "total_barrels", LORRITRO.CFG.CFG.Stats.data.BarrelsExploded },
            { "total_holes", LORRITRO.CFG.CFG.Stats.data.HolesMade },
            { "total_bullets", LORRITRO.CFG.CFG.Stats.data.BulletsShot },
            { "abilities_used", LORRITRO.CFG.CFG.Stats.data.SpecialsUsed },
            { "total_floors", LORRITRO.CFG.CFG.Stats.MaxFloor},
            { "exp_earned", LORRITRO.CFG.CFG.Stats.ExpSum}
        });

        Analytics.CustomEvent("Level_Debug", new Dictionary<string, object>() {
            { "average_fps", LORRITRODebug.DebugManager.GetAverageFPS() },
            { "total_playtime",  Time.unscaledTime - GameManager.LevelStartTime },
            { "device_model", SystemInfo.deviceModel },
            { "social_login_status", SocialManager.IsLoggedIn}
        });
    }

    public static void OnEnemyKilled(string killed_by)
    {
    }

    public static void OnBarrelKilled(string killed_by)
    {
    }


    public static void OnItemCollected(string type_name, bool touched)
    {

    }

    public static void OnAbilityUsed(string ability_name)
    {
        Analytics.CustomEvent("Ability_Used", new Dictionary<string, object>() {
            { "ability_name", ability_name }
        });
    }

    public static void OnGUIVisited(string gui_name, float view_time)
    {
        Analytics.CustomEvent("GUI_Visited", new Dictionary<string, object>() {
            { "gui_name", gui_name },
            { "view_time",  view_time}
        });
    }

    public static void OnAdButtonClicked()
    {
        // Sent with no parameters at all, while OnDebugMenuVisited passes an empty dictionary.
        Analytics.CustomEvent("AdButton_Click");
    }

    public static void OnDebugMenuVisited()
    {
        Analytics.CustomEvent("Debug_Visited", new Dictionary<string, object>() {});
    }
}
