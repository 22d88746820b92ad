/*
 * A player's ID, display name and a picture that may load later.
 */
using UnityEngine;

public class LBUser
{
    public string ID { get; set; }
    public string Name { get; set; }
    public Texture2D Picture { get; set; }
}
