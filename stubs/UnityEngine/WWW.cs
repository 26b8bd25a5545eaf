// Stand-in for the Unity engine: WWW and WWWForm over System.Net.Http (a WWW is a yield instruction done when the
// response or the error has come).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
        readonly Dictionary<string, string> _headers = new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };

        public void AddField(string name, string value) { _fields.Add(new KeyValuePair<string, string>(name, value)); }
        public void AddField(string name, int value) { AddField(name, value.ToString()); }
        /// <summary>
        /// Ignores fileName and mimeType and sends the bytes as a Base64 text field in the
        /// URL-encoded body; Unity instead switches the form to multipart/form-data with a file
        /// part.
        /// </summary>
        public void AddBinaryData(string name, byte[] contents, string fileName = null, string mimeType = null) { AddField(name, Convert.ToBase64String(contents)); }
        public Dictionary<string, string> headers { get { return _headers; } }

        public byte[] data
        {
            get
            {
                List<string> parts = new List<string>();
                foreach (KeyValuePair<string, string> f in _fields)
                {
                    parts.Add(Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? ""));
                }
                return Encoding.UTF8.GetBytes(string.Join("&", parts));
            }
        }
    }

    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient _client = new HttpClient();
        readonly Task _task;
        byte[] _bytes = new byte[0];
        Texture2D _texture;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
            }
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> h in headers)
                {
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                    {
                        request.Content.Headers.Remove(h.Key);
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
            }
            _task = Send(request);
        }

        async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await _client.SendAsync(request).ConfigureAwait(false))
                {
                    _bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    Dictionary<string, string> h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (KeyValuePair<string, IEnumerable<string>> p in response.Headers)
                    {
                        h[p.Key.ToUpperInvariant()] = string.Join(",", p.Value);
                    }
                    foreach (KeyValuePair<string, IEnumerable<string>> p in response.Content.Headers)
                    {
                        h[p.Key.ToUpperInvariant()] = string.Join(",", p.Value);
                    }
                    h["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    responseHeaders = h;
                    if (!response.IsSuccessStatusCode)
                    {
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
        }

        public string url { get; private set; }
        public bool isDone { get { return _task.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }
        /// <summary>
        /// Reports only 0 until done and 1 after, while Unity reports partial progress during the
        /// transfer.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public float uploadProgress { get { return isDone ? 1f : 0f; } }
        public string error { get; private set; }
        public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();
        public byte[] bytes { get { return isDone ? _bytes : new byte[0]; } }
        public string text { get { return isDone ? Encoding.UTF8.GetString(_bytes) : ""; } }
        public int bytesDownloaded { get { return bytes.Length; } }

        public Texture2D texture
        {
            get
            {
                if (_texture == null)
                {
                    _texture = new Texture2D(2, 2);
                    _texture.LoadImage(bytes);
                }
                return _texture;
            }
        }

        public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }
        /// <summary>
        /// Does nothing, while Unity's Dispose aborts a running request; here the send keeps
        /// running in the background.
        /// </summary>
        public void Dispose() { }
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s); }
    }
}
