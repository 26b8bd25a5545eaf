namespace Valnevex
{
	/// <summary>
	/// A successful GET is kept in the ContentCache for this many seconds.
	/// </summary>
	public class HttpCachingOptions
	{
		public readonly long TimeToLiveSeconds;

		public HttpCachingOptions(long timeToLiveSeconds)
		{
			TimeToLiveSeconds = timeToLiveSeconds;
		}
	}
}
