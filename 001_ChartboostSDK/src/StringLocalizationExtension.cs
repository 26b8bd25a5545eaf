/// <summary>
/// Looks a key up in the string table in the language PersistenceManager holds; a key missing from
/// the table (or a table not yet loaded) shows as itself.
/// </summary>
public static class StringLocalizationExtension
{
    public static string Localize(this string key)
    {
        string text = Databases.StringDB == null ? null : Databases.StringDB.GetString(key, AutoSingleton<PersistenceManager>.Instance.Language);
        return text ?? key;
    }

    /// <summary>
    /// The localized text with the arguments formatted in.
    /// </summary>
    public static string Localize(this string key, params object[] args)
    {
        return string.Format(key.Localize(), args);
    }
}
