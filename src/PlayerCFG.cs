using UnityEngine;

[CreateAssetMenu(fileName = "PlayerCFG", menuName = "LorriTro/PlayerCFG", order = 0)]
public class PlayerCFG : ScriptableObject
{
    // The players forward movement speed
    #region Movement
    public float speed;
    // To help smooth out speed transitions
    public float accelSpeed;
    // The maximum speed allowed for the player
    public float maxSpeed;
    // The amount of gravity applied to the player
    public float Gravity;
    // The amount of force to apply the player based off input direction
    public float MovePhysForce;
    // How high the player can jump
    public float JumpForce;
    /// <summary>
    /// Used by code outside this file; no default, so it reads 0 until set in the asset.
    /// </summary>
    public float PlatformBreakHeight;
    #endregion

    #region Weapon
    // Seconds between shots while firing
    public float FireDelay;
    // The push a shot gives the character it hits
    public float KnockbackForce;
    // The push back the shooter gets from each shot
    public float recoilForce;
    #endregion
    /// <summary>
    /// To lower the tick rate and make the game more retro
    /// </summary>

    // Gets and applies the fixed time scale to the game
    public float fixedTimeScale = .02f;

    #region Animation
    // The players running animation speed scale
    [Header("Animation")]
    public float runAnimSpeed = 3.5f;
    #endregion
}
