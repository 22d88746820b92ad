using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A marker of another player's best run: one is made at level start for each score Highscores
/// holds, as many floors down as that score, labelled with the player's name.
/// </summary>
public class PlayerGhost : MonoBehaviour
{
    public Text label;

    public static void CreateGhosts()
    {
        var prefab = Resources.Load<PlayerGhost>("PlayerGhost");
        foreach (Score s in Highscores.inst.GetScores())
        {
            var ghost = Instantiate(prefab, Vector3.down * s.score * GameManager.inst.descentHeight, Quaternion.identity);
            // Names come from Facebook and may not be fetched yet.
            ghost.label.text = string.IsNullOrEmpty(s.name) ? s.user_id : s.name;
        }
    }
}
