/*
 * Describes one biome: which props may spawn, picked by weight, and which platforms have hand-set
 * horizontal offsets by elevation. RefreshGraph sorts the props and UpdateProbabilityGraph turns
 * their weights into running totals, which GetRandom relies on, so one of them must run after
 * propData changes. OnEnable indexes authoredPlatforms by relative elevation, and GetNextOffset
 * checks that index before falling back to a random offset.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


[CreateAssetMenu(menuName = "PropLibrary")]
public class BiomeData : ScriptableObject {

    [System.Serializable]
	public class AuthoredPlatform
	{
		public int relativeElevation;

		[Range(-1,1)]
		public float offset;

	}

    [System.Serializable]
    public class PropData
    {
        public string name;
        public PlatformProp prop;
		public float probability;
        /// <summary>
        /// Running total of the weights of all entries before this one, written by
        /// UpdateProbabilityGraph.
        /// </summary>
        public float CumulativeProbability;
    }


    public string Message;
    public bool enabled;
    /// <summary>
    /// The data of the probabilities of certain props generating.
    /// </summary>
    public List<PropData> propData;

    public PlatformSheet platformData;

    public float maxProbability;

	public int maxPropsPerPlatform = 10;

    public int startElevation;

    public AuthoredPlatform[] authoredPlatforms;

	private Dictionary<int,AuthoredPlatform> authoredPlatformLookup = new Dictionary<int, AuthoredPlatform>();

	private System.Random random = new System.Random();

    private void OnEnable()
    {
		if (authoredPlatforms != null)
		for(int i = 0; i < authoredPlatforms.Length; i++)
		{
			var platform = authoredPlatforms [i];

			// On a duplicate elevation the first entry is kept and the later one is only logged.
			if (!authoredPlatformLookup.ContainsKey(platform.relativeElevation) )
				authoredPlatformLookup.Add (platform.relativeElevation, platform);
			else
				Debug.LogError ("The biome already contains an authored platform at elevation: " + platform.relativeElevation + "!");
		}
    }

    /// <summary>
    /// Gets a random PropData
    /// </summary>
    /// <returns>The random.</returns>
    public PropData GetRandom()
    {
		// The roll falls in [0, maxProbability), and each entry owns the span from its cumulative
		// value up to that value plus its own weight. Weights 5, 3 and 2 give spans 0-5, 5-8 and
		// 8-10, so a roll of 6 returns the second entry.
		var max = random.NextDouble() * maxProbability;

        for(int i = 0; i < propData.Count; i++)
        {
            var prop = propData[i];
            if(max < prop.CumulativeProbability + prop.probability)
            {

                return prop;
            }

        }

        // Reached when the list is empty or maxProbability is larger than the totals stored in the
        // entries.
        return null;
    }

    public void RefreshGraph()
    {
        // Heaviest weight first, so common props are found early in GetRandom's linear scan.
        propData.Sort((PropData a, PropData b) => { return b.probability.CompareTo(a.probability); });
        UpdateProbabilityGraph();
    }

    public void UpdateProbabilityGraph()
    {
        float probabilityDelta = 0;

        for(int i = 0; i < propData.Count; i++)
        {
            var prop = propData[i];

            prop.CumulativeProbability = probabilityDelta;

            probabilityDelta += prop.probability;
        }

        maxProbability = probabilityDelta;
    }


	public float GetNextOffset(int elevation)
	{
		if(authoredPlatformLookup.ContainsKey(elevation - startElevation)){
			return authoredPlatformLookup[elevation - startElevation].offset;
		}

		// With no authored platform at this elevation, a random offset in the same -1 to 1 range
		// is used.
		return UnityEngine.Random.Range(-1f, 1f);
	}


}
