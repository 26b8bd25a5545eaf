/*
 * Sends HTTP requests through one shared client on background tasks and delivers each result on
 * Unity's main thread. Send starts a coroutine that polls the task every frame, retries failures
 * as HttpRetryOptions allows, then calls onDone once. Get builds on Send: it stores a successful
 * body in ContentCache under "http_" + url, and GetCached and HasCached read that same key back.
 * Network errors never throw to callers; they come back as StatusCode 0 with Error set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace Valnevex
{
	/// <summary>
	/// Sends HTTP requests on a background task and hands each answer to the game on the main thread,
	/// from a coroutine that polls the task every frame. GETs may be cached in the ContentCache.
	/// </summary>
	public class HttpClient : DontDestroyAutoSingleton<HttpClient>
	{
		/// <summary>
		/// One static instance serves every request, so the 15-second timeout and the disabled
		/// proxy apply to all calls.
		/// </summary>
		private static readonly System.Net.Http.HttpClient _http = new System.Net.Http.HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(15) };

		public void Get(string url, Action<HttpResponse> onSuccess, Action<HttpResponse> onError, HttpRetryOptions retry, HttpCachingOptions caching)
		{
			Send("GET", url, null, null, retry, response =>
			{
				if (!response.IsSuccess())
				{
					if (onError != null) onError(response);
					return;
				}
				if (caching != null)
				{
					// The cache is written only after a 2xx, before onSuccess runs, so a
					// successful callback can already read it through GetCached.
					ContentCache.Put(GetCacheKey(url), response.Body, null, caching.TimeToLiveSeconds);
				}
				if (onSuccess != null) onSuccess(response);
			});
		}

		public HttpResponse GetCached(string url)
		{
			CachedContent content = ContentCache.GetUnsafe(GetCacheKey(url));
			// A cache hit gets a synthetic status of 200 and only the body; the original status
			// and headers are not stored.
			return content == null ? null : new HttpResponse { StatusCode = 200, Body = content.Data };
		}

		public bool HasCached(string url)
		{
			return ContentCache.GetMetadata(GetCacheKey(url)) != null;
		}

		public void Send(string method, string url, string body, Dictionary<string, string> headers, HttpRetryOptions retry, Action<HttpResponse> onDone)
		{
			StartCoroutine(SendRoutine(method, url, body, headers, retry, onDone));
		}

		private IEnumerator SendRoutine(string method, string url, string body, Dictionary<string, string> headers, HttpRetryOptions retry, Action<HttpResponse> onDone)
		{
			// The loop is unbounded, but the exit test below ends it after at most MaxRetries + 1
			// sends; DEFAULT_RETRY (2, 1f) allows three sends one second apart.
			for (int attempt = 0; ; attempt++)
			{
				Task<HttpResponse> task = SendAsync(method, url, body, headers);
				while (!task.IsCompleted)
				{
					yield return null;
				}
				HttpResponse response = task.Result;
				// Only unreachable servers (0) and 5xx answers count as failures; a 4xx is
				// delivered at once without a retry.
				bool failed = response.StatusCode == 0 || response.StatusCode >= 500;
				if (!failed || retry == null || attempt >= retry.MaxRetries)
				{
					onDone(response);
					yield break;
				}
				yield return new WaitForSeconds(retry.DelaySeconds);
			}
		}

		private static async Task<HttpResponse> SendAsync(string method, string url, string body, Dictionary<string, string> headers)
		{
			var response = new HttpResponse();
			try
			{
				using (var request = new HttpRequestMessage(new HttpMethod(method), url))
				{
					if (body != null)
					{
						request.Content = new StringContent(body, Encoding.UTF8, "application/json");
					}
					if (headers != null)
					{
						foreach (KeyValuePair<string, string> header in headers)
						{
							request.Headers.TryAddWithoutValidation(header.Key, header.Value);
						}
					}
					// ConfigureAwait(false) lets the rest run on any thread, which is why the
					// result goes back through the coroutine and not straight to a callback.
					using (HttpResponseMessage answer = await _http.SendAsync(request).ConfigureAwait(false))
					{
						response.StatusCode = (int)answer.StatusCode;
						response.Body = await answer.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						foreach (KeyValuePair<string, IEnumerable<string>> header in answer.Headers)
						{
							response.Headers[header.Key] = string.Join(",", header.Value);
						}
					}
				}
			}
			catch (Exception e)
			{
				// A timeout or a DNS or socket error ends up here, so the caller gets status 0,
				// which the retry loop treats as a failure.
				response.StatusCode = 0;
				response.Error = e.Message;
			}
			return response;
		}

		private static string GetCacheKey(string url)
		{
			return "http_" + url;
		}
	}
}
