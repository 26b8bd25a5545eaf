/// <summary>
/// Nine anchor positions, Center at 0 through BottomRight at 8.
/// </summary>
public enum MetroAlign {
    Center,
    Left,
    Right,
    Bottom,
    Top,
    TopLeft,
    TopRight,
    BottomLeft,
    BottomRight
};
