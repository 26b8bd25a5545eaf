/// <summary>
/// Wraps text to width characters, breaking only at spaces.
/// </summary>
public static class StringWrappingExtension
{
	public static string Wrap(this string text, int width)
	{
		return StringWrapper.WrapString(text, width, " ");
	}
}
