/*
 * Builds each config table, has it parse the Resources text asset that its config name points to,
 * and stores it in the matching static field of Databases for other code to read.
 */
using UnityEngine;

/// <summary>
/// Parses every config table from the Resources text named by its GetConfigName().
/// </summary>
public class DatabaseManager : AutoSingleton<DatabaseManager>
{
    /// <summary>
    /// Must run before anything reads Databases, whose fields are null until then; tables are
    /// parsed in this order, so one that throws leaves every later field unset.
    /// </summary>
    public void Initialize()
    {
        Databases.KeyValueDB = Parse(new KeyValueDatabase());
        Databases.StringDB = Parse(new StringDatabase());
        Databases.LeaderboardsDB = Parse(new LeaderboardsDatabase());
        Databases.ColorDB = Parse(new ColorDatabase());
        Databases.BodyDB = Parse(new BodyDatabase());
        Databases.AddOnDB = Parse(new AddOnDatabase());
        Databases.CarLevelDB = Parse(new CarLevelDatabase());
        Databases.PlayerLevelDB = Parse(new PlayerLevelDatabase());
        Databases.GameModeDB = Parse(new GameModeDatabase());
        Databases.GroundItemSequenceDB = Parse(new GroundItemSequenceDatabase());
        Databases.MissionDB = Parse(new MissionsDatabase());
        Databases.PachinkoDB = Parse(new PachinkoDatabase());
        Databases.ShopDB = Parse(new ShopDatabase());
        Databases.ProductDB = Parse(new ProductDatabase());
        Databases.RewardDB = Parse(new RewardDatabase());
        Databases.SpecialOfferDB = Parse(new SpecialOfferDatabase());
        Databases.CreditsDB = Parse(new CreditsDatabase());
    }

    /// <summary>
    /// Generic so that each call returns the exact database type it was given, ready to assign to a
    /// typed field.
    /// </summary>
    private static T Parse<T>(T database) where T : IDatabase
    {
        // Resources.Load returns null when no asset has that name, so a missing config throws here
        // on reading its text.
        database.ParseConfig(Resources.Load<TextAsset>(database.GetConfigName()).text);
        return database;
    }
}
