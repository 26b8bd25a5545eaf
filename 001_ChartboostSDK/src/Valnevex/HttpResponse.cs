using System.Collections.Generic;
using System.Text;

namespace Valnevex
{
	/// <summary>
	/// An HTTP answer. StatusCode 0 means the server could not be reached; Error then says why.
	/// </summary>
	public class HttpResponse
	{
		public int StatusCode;
		public byte[] Body;
		public string Error;
		public readonly Dictionary<string, string> Headers = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);

		public bool IsSuccess()
		{
			return StatusCode >= 200 && StatusCode < 300;
		}

		public string GetStringBody()
		{
			return Body == null ? null : Encoding.UTF8.GetString(Body);
		}
	}
}
