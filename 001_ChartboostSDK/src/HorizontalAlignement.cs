/// <summary>
/// Horizontal alignment options: left at 0 through none at 3.
/// </summary>
public enum HorizontalAlignement {
    left,
    center,
    right,
    none,
};
