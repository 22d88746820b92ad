/*
 * Builds the companion list each time the object is enabled. It loads every companion prefab from
 * the "companions" asset bundle, sorts them, and creates one CompanionIcon child per prefab.
 */
using LORRITRO.Unlockables;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CompanionSelect : MonoBehaviour {

    public GameObject iconPrefab;

    private void OnEnable() {
        GameObject[] companionPrefabs = AssetBundleManager.LoadAll<GameObject>("companions");
        List<GameObject> prefabs = new List<GameObject>();
        prefabs.AddRange(companionPrefabs);
        prefabs.Sort((a, b) => {
            // bool.CompareTo ranks true above false, so comparing b against a puts unlocked
            // companions first. Ties are sorted by name, A to Z.
            int res = CheckUnlocked(b).CompareTo(CheckUnlocked(a));
            if(res == 0) {
                return a.name.CompareTo(b.name);
            }
            return res;
        });
        for(int i=0; i<prefabs.Count; i++) {
            CompanionIcon c = Instantiate(iconPrefab, transform).GetComponent<CompanionIcon>();
            c.SetCompanion(prefabs[i]);
        }
    }

    bool CheckUnlocked(GameObject companion) {
        IRequirement[] reqs = companion.GetComponents<IRequirement>();
        return reqs.All(r => r.Check());
    }
}
