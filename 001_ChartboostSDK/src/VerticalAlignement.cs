/// <summary>
/// Vertical alignment options: top at 0 through none at 3.
/// </summary>
public enum VerticalAlignement {
    top,
    middle,
    bottom,
    none,
};
