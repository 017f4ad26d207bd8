using UnityEngine;

/// <summary>
/// Defines preset configurations for different galaxy types.
/// </summary>
public enum GalaxyPreset
{
    /// <summary>
    /// Listed first, so default and unassigned values of this enum are None.
    /// </summary>
    None,
    MilkyWay,
    Whirlpool,
    DwarfGalaxy,
    BlackHole
}
