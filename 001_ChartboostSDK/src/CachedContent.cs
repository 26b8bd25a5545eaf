/// <summary>
/// What ContentCache holds under a key.
/// </summary>
public class CachedContent
{
	public readonly byte[] Data;

	public CachedContent(byte[] data)
	{
		Data = data;
	}
}
