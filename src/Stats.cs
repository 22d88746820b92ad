/*
 * A ScriptableObject holding player stats: best floor, a running average floor, deaths, per-run
 * counters and the experience weights. AddListeners resets the run counters on CFG.Stats and ties
 * each game event to a counter. ExpSum turns the counters into experience. Reset blends the
 * finished run into AvgFloor and clears the counters.
 */
using UnityEngine;
using LORRITRO.CFG;

[CreateAssetMenu]
public class Stats : ScriptableObject {

    public int MaxFloor;
    public int AvgFloor;
    public int Deaths;

    public StatsData data;

    public ExpValues expValues;

    [System.Serializable]
    public class ExpValues {
        public int perFloor = 10;
        public int perEnemy = 25;
        public int perHole = 5;
        public int perBarrel = 15;
        public int perTag = 5;
        public int perSpecial = 20;
    }

    /// <summary>
    /// Each counter is multiplied by its weight. With the default weights, 3 floors and 2 enemies
    /// give 3*10 + 2*25 = 80.
    /// </summary>
    public int ExpSum {
        get {
            return (data.Floors * expValues.perFloor) + 
                (data.EnemiesKilled * expValues.perEnemy) + 
                (data.HolesMade * expValues.perHole) +
                (data.BarrelsExploded * expValues.perBarrel) +
                (data.TagsCollected * expValues.perTag) + 
                (data.SpecialsUsed * expValues.perSpecial);
        }
    }

    [System.Serializable]
    public class StatsData {
        public int Floors;
        public int EnemiesKilled;
        public int HolesMade;
        public int BarrelsExploded;
        public int TagsCollected;
        public int SpecialsUsed;
        /// <summary>
        /// BulletsShot and BulletsHit do not count toward ExpSum.
        /// </summary>
        public int BulletsShot;
        public int BulletsHit;
    }

    public static void AddListeners() {
        // The lambdas capture this instance, so they keep updating it even if CFG.Stats later
        // refers to another object.
        Stats s = CFG.Stats;
        s.data = new StatsData();
        CustomEvent.AddListener("OnFloorDescent", () => { ++s.data.Floors; });
        CustomEvent.AddListener("OnAbilityUsed", () => { ++s.data.SpecialsUsed; });
        CustomEvent.AddListener("OnBarrelExploded", () => { ++s.data.BarrelsExploded; });
        CustomEvent.AddListener("OnEnemyDeath", () => { ++s.data.EnemiesKilled; });
        CustomEvent.AddListener("OnHoleMade", () => { ++s.data.HolesMade; });
        CustomEvent.AddListener("OnTagCollected", () => { ++s.data.TagsCollected; });
        // Deaths sits outside data, so Reset keeps it.
        CustomEvent.AddListener("OnGameOver", () => { ++s.Deaths; });
    }

    public bool SetHighscore(int newScore) {
        // The update happens only on a strictly higher score, and the result tells whether it
        // happened.
        if(newScore > MaxFloor) {
            MaxFloor = newScore;
            return true;
        }
        return false;
    }

    public static Stats GetNewStats(Stats oldStats) {
        int savedMaxFloor = (oldStats != null ? oldStats.MaxFloor : 0);
        // Clones the CFG.Stats asset, keeping only the old MaxFloor, or 0 when oldStats is null.
        Stats s = GameObject.Instantiate<Stats>(CFG.Stats);
        s.MaxFloor = savedMaxFloor;
        return s;
    }

    public static void Reset() {
        Stats s = CFG.Stats;
        // The average moves halfway toward the latest run and is truncated. Example: AvgFloor 10
        // and 5 floors give 7.5, which becomes 7.
        s.AvgFloor = (int)((s.AvgFloor + s.data.Floors) / 2f);
        s.data = new StatsData();
    }
}
