global using SessionStart = Valnevex.RestKit.Generated.Services.BackendSessionApi.SessionStart;

using System;
using System.Collections;
using System.Collections.Generic;

namespace Valnevex.RestKit.Generated.Services.BackendSessionApi
{
	/// <summary>
	/// The server's answer to a session start: the token, the session's identity and, when the device
	/// is linked to several accounts, all of them with Status MULTIPLE_IDENTITIES.
	/// </summary>
	public class SessionStart
	{
		public readonly StartSessionStatusEnum Status;
		public readonly string Token;
		public readonly Identity Identity;
		public readonly List<Identity> Identities = new List<Identity>();

		public SessionStart(Hashtable data)
		{
			Status = (StartSessionStatusEnum)Enum.Parse(typeof(StartSessionStatusEnum), (string)data["Status"]);
			Token = (string)data["Token"];
			Identity = new Identity((Hashtable)data["Identity"]);
			foreach (Hashtable identity in (ArrayList)data["Identities"])
			{
				Identities.Add(new Identity(identity));
			}
		}
	}
}
