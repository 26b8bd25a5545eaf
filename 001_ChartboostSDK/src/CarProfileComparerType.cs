/// <summary>
/// Eleven comparison keys, Speed at 0 through Unknow at 10.
/// </summary>
public enum CarProfileComparerType { 
    Speed,
    Rank,
    Rating,
    SellValue,
    Boost,
    Spin,
    Category,
    Level,
    Combo,
    Gas,
    Unknow
}
