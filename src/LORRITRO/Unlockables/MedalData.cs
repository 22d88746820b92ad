using System;
using UnityEngine;

namespace LORRITRO.Unlockables
{
    /// <summary>
    /// A medal: each goal counts a game event, and once every goal is met the medal unlocks and
    /// shows the achievement popup.
    /// </summary>
    [CreateAssetMenu(fileName = "MedalData", menuName = "LorriTro/MedalData", order = 0)]
    public class MedalData : ScriptableObject
    {
        public string title;
        public string description;
        public Sprite icon;
        public bool unlocked;
        public Var[] vars;

        /// <summary>
        /// Hooks the goals of every medal in the "medals" bundle to their events; run once the
        /// bundles are loaded.
        /// </summary>
        public static void Init()
        {
            foreach (var medal in AssetBundleManager.LoadAll<MedalData>("medals"))
            {
                foreach (var goal in medal.vars)
                {
                    CustomEvent.AddListener(goal.eventName, () => medal.Count(goal));
                }
            }
        }

        /// <summary>
        /// Zeroes the counts of the per-round goals, and of the persistant ones too when asked.
        /// </summary>
        public static void ResetAllVars(bool persistant)
        {
            foreach (var medal in AssetBundleManager.LoadAll<MedalData>("medals"))
            {
                foreach (var goal in medal.vars)
                {
                    if (persistant || !goal.persistant)
                        goal.count = 0;
                }
            }
        }

        void Count(Var goal)
        {
            if (unlocked)
                return;
            goal.count++;
            foreach (var v in vars)
            {
                if (v.count < v.goal)
                    return;
            }
            unlocked = true;
            PopupManager.inst.ShowAchievement(this);
        }
    }

    /// <summary>
    /// One goal of a medal: how many times the named CustomEvent must happen. A goal that is not
    /// persistant counts within one round only.
    /// </summary>
    [Serializable]
    public class Var
    {
        public string eventName;
        public int goal;
        public int count;
        public bool persistant;
    }
}
