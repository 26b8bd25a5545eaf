// Preferences about how the garage may be ordered automatically
public enum CarProfileOrdering {
    /// <summary>
    /// Shared names do not share numbers: Level is 1 here and 7 in CarProfileComparerType.
    /// </summary>
    Speed,
    Level,
    Rating,
    SellValue,
    Category
}
