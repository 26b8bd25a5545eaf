/// <summary>
/// String helpers: Trunc cuts to maxLength characters, UppercaseFirst capitalizes the first
/// character; both return null unchanged.
/// </summary>
public static class StringUtil
{
	public static string Trunc(this string s, int maxLength)
	{
		return s != null && s.Length > maxLength ? s.Substring(0, maxLength) : s;
	}

	public static string UppercaseFirst(string s)
	{
		return string.IsNullOrEmpty(s) ? s : char.ToUpperInvariant(s[0]) + s.Substring(1);
	}
}
