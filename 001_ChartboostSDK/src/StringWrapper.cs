using System.Text;

public static class StringWrapper
{
	/// <summary>
	/// Breaks the text into lines of at most width characters at the separator (longer words
	/// stay whole); existing line breaks are kept.
	/// </summary>
	public static string WrapString(string text, int width, string separator)
	{
		if (string.IsNullOrEmpty(text))
		{
			return text;
		}
		var result = new StringBuilder();
		foreach (string paragraph in text.Split('\n'))
		{
			if (result.Length > 0)
			{
				result.Append('\n');
			}
			int lineLength = 0;
			foreach (string word in paragraph.Split(new[] { separator }, System.StringSplitOptions.None))
			{
				if (lineLength > 0 && lineLength + separator.Length + word.Length > width)
				{
					result.Append('\n');
					lineLength = 0;
				}
				else if (lineLength > 0)
				{
					result.Append(separator);
					lineLength += separator.Length;
				}
				result.Append(word);
				lineLength += word.Length;
			}
		}
		return result.ToString();
	}
}
