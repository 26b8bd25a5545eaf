using UnityEngine;

/// <summary>
/// Dispatched to the car to notify when the car is grinding, to properly 
/// apply specific physics and collision settings
/// </summary>
public enum GrindState
{
    /// <summary>
    /// start is zero, so an unset GrindState reads as start.
    /// </summary>
    start,
    stop,
}
