using UnityEngine;

/// <summary>
/// What the game asks about the device it runs on.
/// </summary>
public static class Device
{
    public static bool IsConnectedToInternet()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    /// <summary>
    /// Fixed steps a second.
    /// </summary>
    public static int GetFixedUpdateRate()
    {
        return Mathf.RoundToInt(1f / Time.fixedDeltaTime);
    }
}
