/// <summary>
/// The parsed config tables, filled by DatabaseManager.Initialize.
/// </summary>
public static class Databases
{
    /// <summary>
    /// Each field stays null until DatabaseManager.Initialize assigns it; all are public and
    /// writable, so each holds whatever was assigned last.
    /// </summary>
    public static AddOnDatabase AddOnDB;
    public static BodyDatabase BodyDB;
    public static CarLevelDatabase CarLevelDB;
    public static ColorDatabase ColorDB;
    public static CreditsDatabase CreditsDB;
    public static GameModeDatabase GameModeDB;
    public static GroundItemSequenceDatabase GroundItemSequenceDB;
    public static KeyValueDatabase KeyValueDB;
    public static LeaderboardsDatabase LeaderboardsDB;
    /// <summary>
    /// MissionDB holds a MissionsDatabase; it is the one field here whose name differs from its
    /// type's.
    /// </summary>
    public static MissionsDatabase MissionDB;
    public static PachinkoDatabase PachinkoDB;
    public static PlayerLevelDatabase PlayerLevelDB;
    public static ProductDatabase ProductDB;
    public static RewardDatabase RewardDB;
    public static ShopDatabase ShopDB;
    public static SpecialOfferDatabase SpecialOfferDB;
    public static StringDatabase StringDB;
}
