namespace Valnevex
{
	/// <summary>
	/// How often a request that could not reach the server, or got a 5xx answer, is sent again.
	/// </summary>
	public class HttpRetryOptions
	{
		public static readonly HttpRetryOptions DEFAULT_RETRY = new HttpRetryOptions(2, 1f);

		public readonly int MaxRetries;
		public readonly float DelaySeconds;

		public HttpRetryOptions(int maxRetries, float delaySeconds)
		{
			MaxRetries = maxRetries;
			DelaySeconds = delaySeconds;
		}
	}
}
