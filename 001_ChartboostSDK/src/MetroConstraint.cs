/// <summary>
/// Sizing constraint choice: None at 0, the default, or Square at 1.
/// </summary>
public enum MetroConstraint {
    None,
    Square
};
