/// <summary>
/// Five stretch modes, none at 0 as the default through fullRatio at 4.
/// </summary>
public enum MetroStretch {
    none,
    height,
    width,
    full,
    fullRatio,
};
