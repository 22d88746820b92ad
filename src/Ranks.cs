/*
 * Tracks the player's experience, level and rank against a list of ranks and an experience curve
 * that gives the points each level needs. GiveExp adds points and, when they reach nextLevel,
 * raises the level. OnLevelUp then advances the rank once the next rank's level is reached.
 * OnEnable sorts the ranks by level and fills each rank's expRequired from the curve, and Load
 * rebuilds the same state from saved values.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "Ranks")]
public class Ranks : ScriptableObject
{
    public const int MIN_LEVEL_EXP = 1000;

    [System.Serializable]
    public class RankData
    {
        public string name;
        public int level;
        public int expRequired;
        public Sprite badge;
        public GameObject companion;

        public Sprite CompanionSprite
        {
            get
            {
                return companion.GetComponentInChildren<SpriteRenderer>().sprite;
            }
        }
    }


    public List<RankData> ranks = new List<RankData>();

    public AnimationCurve experienceCurve;

    private void OnEnable()
    {
        ranks.Sort((RankData a, RankData b) => { return a.level.CompareTo(b.level); });
        CacheExpCurve();
        Debug.Log("Ranks sorted");
    }

    public void CacheExpCurve()
    {
        int minExp = 0;
        for(int i = 0; i < ranks.Count; i++)
        {
            // Running total of the curve before index i. Curve values 1000 and 1500 for levels 0
            // and 1 give ranks 0, 1 and 2 the requirements 0, 1000 and 2500. The curve is read by
            // list index, not by the rank's level field.
            ranks[i].expRequired = minExp;
            minExp += GetLvExp(i);
        }
    }

    [SerializeField]
    int experience;

    [SerializeField]
    int level;

    [SerializeField]
    int rank;

    [SerializeField]
    int nextLevel = MIN_LEVEL_EXP;

	public int RankID {

		get {
			return rank;
		}
	}

    public RankData Rank
    {

        get {
            return ranks[RankID];
        }
    }

    public int Level
    {
        get {
            return level;
        }
    }

    public int Exp
    {
        get { return experience; }
        set { experience = value; }
    }

    public int NextLevel
    {
        get { return nextLevel; }
    }

	public float ExpProgress{ 
		// experience resets to zero on each level-up while nextLevel keeps growing, so this is a
		// share of a running threshold. The setter truncates: NextLevel 2500 and 0.5 give 1250.
		get{ return (float)Exp / NextLevel; }
		set {
			experience = (int)(NextLevel * value);
		}
	}

    public static string RankTitle
    {
        get
        {
            return GameManager.inst.Ranks.Rank.name;
        }
    }

    public int GetLvExp(int lv)
    { 

        return (int)experienceCurve.Evaluate(lv);
    }

    public bool GiveExp(int exp)
    {
        experience += exp;

        if (experience >= nextLevel)
        {
            // Only one level is gained per call, and points beyond the threshold are discarded.
            // With nextLevel 1000, gaining 1200 moves to level 1, adds GetLvExp(1) to nextLevel
            // and sets experience to 0.
            nextLevel += GetLvExp(++level);
            experience = 0;

            OnLevelUp(level);
            return true;
        }
        return false;
    }

    public bool GiveExp(int exp, ref int rankOut)
    {
        // Adds the points and bumps rankOut on reaching the threshold, but leaves level, nextLevel
        // and rank untouched.
        experience += exp;

        if (experience >= nextLevel)
        {
            rankOut++;

            return true;
        }
        return false;
    }

    void OnLevelUp(int newLevel)
    {
        // At the last rank a level-up changes nothing more, and a single level-up advances at most
        // one rank.
        if (rank >= ranks.Count - 1)
            return;

        var nextRank = ranks[rank + 1];

        if(newLevel >= nextRank.level)
        {
            rank++;
            OnRankUp();
        }

    }

    void OnRankUp()
    {


    }

    [ContextMenu("Reset Level")]
    public void ResetLevel()
    {
        rank = 0;
        level = 0;
        experience = 0;
        nextLevel = (int)experienceCurve.Evaluate(0);
    }


    /// <summary>
    /// Level is set equal to the saved rank, and nextLevel is rebuilt from the curve as GiveExp
    /// builds it up to that level.
    /// </summary>
    internal void Load(int exp, int rank)
    {
        experience = exp;
        level = rank;
        this.rank = rank;

        // With curve values 1000, 1500 and 2000 for levels 0 to 2, a saved rank of 2 gives
        // nextLevel 4500.
        nextLevel = 0;
        for (int lv = 0; lv <= level; lv++)
            nextLevel += GetLvExp(lv);
    }
}
