/// <summary>
/// Layout axis choice: vertical at 0, the default, or horizontal at 1.
/// </summary>
public enum Direction {
    vertical,
    horizontal,
};
