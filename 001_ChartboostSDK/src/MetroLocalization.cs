/// <summary>
/// The toolkit's access to the string tables.
/// </summary>
public static class MetroLocalization
{
	public static string GetLocalizedString(string key)
	{
		return key.Localize();
	}
}
