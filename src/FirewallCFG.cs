using UnityEngine;

/// <summary>
/// Tuning asset for the advancing fire wall; values come from the Inspector, only the two durations
/// have defaults.
/// </summary>
[CreateAssetMenu(fileName = "FirewallCFG", menuName = "LorriTro/FirewallCFG", order = 0)]
public class FirewallCFG : ScriptableObject
{

    // The movement speed of the firewall
    public float speed;
    // To help smooth out speed transitions
    [Tooltip("Acceleration in units/s/s")]
    public float accelSpeed;
    // The maximum speed allowed for the firewall
    public float maxSpeed;
    // The maximum distance away from the player the firewall can be
    public float maxDistance;

    /// <summary>
    /// Timers
    /// </summary>
    [Header("Timers")]
    // As the user has just spawned in the firewall should not spawn in immediately
    public float startingGracePeriod;
    // Nor before the player has descended this many floors
    public int graceFloors;
    // How long the firewalls effect occurs for
    public float ImpactEffectDuration = 3;
    // How long the firewalls altered effect occurs for
    public float FreezeEffectDuration = 3;
}
