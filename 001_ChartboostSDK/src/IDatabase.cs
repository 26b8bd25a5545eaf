/// <summary>
/// Interface for SQLite database.  All tables must implement IDatabase.
/// </summary>
public interface IDatabase
{
    /// <summary>
    /// The filename of the config file parsed by this database.
    /// </summary>
    string GetConfigName();

    /// <summary>
    /// Parse the given config and
    /// </summary>
    void ParseConfig(string config);
}
