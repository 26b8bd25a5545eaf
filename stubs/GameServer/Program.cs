// Stand-in for the game's server: plain JSON over HTTP on 127.0.0.1 only.
// Usage: GameServer [--port N (0 = a free one)] [--state FILE] [--seed FILE]; prints "listening <url>".
// Requests name their session with the header "Session-Token"; every answer carries "Server-Time"
// (ms since 1970 UTC) and, when the player's events changed, "Directives: REFRESH_REMOTE_GAME_STATE".
//   GET    /rest/version?version=V                  -> {Status: OK|UPDATE_REQUIRED}
//   POST   /rest/sessions {DeviceId, the signed-in FacebookId/Name, GameCenterId/Alias, GoogleId/Name}
//          -> {Status: OK|MULTIPLE_IDENTITIES, Token (holds the player's id), Identity, Identities}; the accounts of the
//          device and those linked to the social ids are the identities; social ids nobody has are linked to the chosen one
//          Identity = {ValnevexIdentity{ValnevexId, PublicId}, FacebookId, ..., Profile (PlayerProfile)}
//   PUT    /rest/sessions/me/identity {ValnevexId}   -> the same, switched to that account
//   DELETE /rest/sessions/me                         -> {}
//   GET|PUT /rest/localgamestates/me                 -> the GameStateLocal JSON ({} before the first PUT)
//   GET    /rest/profiles/<valnevexId>               -> that player's "PlayerProfile"
//   GET    /rest/remotegamestates/me                 -> {Mailbox{Messages}, Friends{Friends},
//          GameModeEvents{Events{modeId: event}}, FinishedGameModeEvents{Events{eventId: event}, PendingRewards}}
//   POST   /rest/remotegamestates/me/ops/<SyncOpType> {op params} -> the remote state after the op
//   PUT|GET /rest/replays/<id>                       -> the replay text
//   POST   /rest/transferlinks {FromValnevexId}      -> {} (that account's device and social links move here)
//   POST   /rest/analytics {event}                   -> {}
// HTTP 499: unknown session. Other errors: 4xx with {Error}. Sessions live in memory only.
// Seed (seed.json beside the program, or --seed): MinVersion; Events (permanent, repeating every
// DurationMinutes from EventAnchor, or once from StartsInSeconds to EndsInSeconds after the server's start;
// with seeded Group rivals and Rewards position ranges); Mail (given to each new player; ReadyInSeconds and
// ExpiresInSeconds after the server's start set ReadyDate and ExpirationDate); Players (Devices: the device
// ids linked to the account, so a device named by several accounts starts MULTIPLE_IDENTITIES, e.g.
// "shared-device"). The friends of a player are those linked to the social ids of its last updateFriendIds; their
// runs' replays, like a group's, carry the address they are served at.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;

public static class Program
{
	private const string REFRESH = "REFRESH_REMOTE_GAME_STATE";
	private static readonly string[] SocialKeys = { "FacebookId", "FacebookName", "GameCenterId", "GameCenterAlias", "GoogleId", "GoogleName" };

	private static readonly long _started = Now();
	private static JsonObject _seed;
	private static JsonObject _state;
	private static string _statePath;
	private static string _url;
	private static readonly Dictionary<string, JsonObject> _sessions = new Dictionary<string, JsonObject>();

	public static int Main(string[] args)
	{
		int port = 5080;
		string seedPath = Path.Combine(AppContext.BaseDirectory, "seed.json");
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--port") port = int.Parse(args[i + 1]);
			else if (args[i] == "--state") _statePath = args[i + 1];
			else if (args[i] == "--seed") seedPath = args[i + 1];
		}
		_seed = JsonNode.Parse(File.ReadAllText(seedPath)).AsObject();
		_state = _statePath != null && File.Exists(_statePath) ? JsonNode.Parse(File.ReadAllText(_statePath)).AsObject() : NewState();

		if (port == 0)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		_url = "http://127.0.0.1:" + port;
		var listener = new HttpListener();
		listener.Prefixes.Add(_url + "/");
		listener.Start();
		Console.WriteLine("listening " + _url + "/");
		Console.Out.Flush();

		while (true)
		{
			HttpListenerContext context = listener.GetContext();
			int status = 200;
			JsonNode answer;
			string raw = null;
			try
			{
				answer = Handle(context, ref raw);
			}
			catch (HttpError e)
			{
				status = e.Status;
				answer = new JsonObject { ["Error"] = e.Message };
			}
			catch (Exception e)
			{
				status = 400;
				answer = new JsonObject { ["Error"] = e.Message };
			}
			if (context.Request.HttpMethod != "GET" && _statePath != null)
			{
				File.WriteAllText(_statePath, _state.ToJsonString());
			}
			byte[] bytes = Encoding.UTF8.GetBytes(raw ?? (answer ?? new JsonObject()).ToJsonString());
			try
			{
				context.Response.StatusCode = status;
				context.Response.ContentType = "application/json";
				context.Response.AddHeader("Server-Time", Now().ToString());
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
			catch (HttpListenerException)
			{
				// The client has gone.
			}
		}
	}

	private sealed class HttpError : Exception
	{
		public readonly int Status;
		public HttpError(int status, string message) : base(message) { Status = status; }
	}

	private static JsonObject NewState()
	{
		var state = new JsonObject { ["Players"] = new JsonObject(), ["DeviceChoice"] = new JsonObject(), ["Replays"] = new JsonObject(), ["Analytics"] = new JsonArray() };
		foreach (JsonNode seeded in _seed["Players"].AsArray())
		{
			JsonObject player = seeded.DeepClone().AsObject();
			player["Mail"] = SeedMail();
			player["Devices"] ??= new JsonArray();
			player["Friends"] ??= new JsonArray();
			player["Registrations"] ??= new JsonObject();
			state["Players"][(string)player["ValnevexId"]] = player;
		}
		return state;
	}

	private static long Now()
	{
		return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
	}

	#region Requests

	private static JsonNode Handle(HttpListenerContext context, ref string raw)
	{
		HttpListenerRequest request = context.Request;
		string method = request.HttpMethod;
		string path = request.Url.AbsolutePath.TrimEnd('/');
		string text = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
		if (path.StartsWith("/rest/replays/"))
		{
			string id = path.Substring("/rest/replays/".Length);
			if (method == "PUT")
			{
				_state["Replays"][id] = text;
				return null;
			}
			raw = (string)_state["Replays"][id] ?? throw new HttpError(404, "no replay " + id);
			return null;
		}
		JsonObject body = text.Length > 0 ? JsonNode.Parse(text).AsObject() : new JsonObject();

		if (path == "/rest/version")
		{
			Version client, min;
			bool old = Version.TryParse(request.QueryString["version"], out client) && Version.TryParse((string)_seed["MinVersion"], out min) && client < min;
			return new JsonObject { ["Status"] = old ? "UPDATE_REQUIRED" : "OK" };
		}
		if (path == "/rest/sessions" && method == "POST")
		{
			return StartSession(body);
		}
		if (path == "/rest/analytics")
		{
			JsonObject known = FindSession(request);
			_state["Analytics"].AsArray().Add(new JsonObject { ["PlayerId"] = known == null ? null : known["PlayerId"]?.DeepClone(), ["Event"] = body });
			return null;
		}

		JsonObject session = FindSession(request);
		if (path == "/rest/sessions/me" && method == "DELETE")
		{
			if (session != null) _sessions.Remove(request.Headers["Session-Token"]);
			return null;
		}
		if (session == null)
		{
			throw new HttpError(499, "unknown session");
		}
		JsonObject player = Player((string)session["PlayerId"]);
		if (EventsChanged(player) && !path.StartsWith("/rest/remotegamestates"))
		{
			context.Response.AddHeader("Directives", REFRESH);
		}

		switch (method + " " + path)
		{
			case "PUT /rest/sessions/me/identity":
				return SelectIdentity(request.Headers["Session-Token"], session, (string)body["ValnevexId"]);
			case "GET /rest/localgamestates/me":
				return player["Local"]?.DeepClone() ?? new JsonObject();
			case "PUT /rest/localgamestates/me":
				player["Local"] = body;
				return null;
			case "GET /rest/remotegamestates/me":
				return RemoteState(player);
			case "POST /rest/transferlinks":
				TransferLinks(Player((string)body["FromValnevexId"]), player);
				return null;
		}
		if (method == "GET" && path.StartsWith("/rest/profiles/"))
		{
			return Player(path.Substring("/rest/profiles/".Length))["Local"]?["PlayerProfile"]?.DeepClone() ?? throw new HttpError(404, "no profile");
		}
		if (method == "POST" && path.StartsWith("/rest/remotegamestates/me/ops/"))
		{
			ApplyOp(player, path.Substring("/rest/remotegamestates/me/ops/".Length), body);
			return RemoteState(player);
		}
		throw new HttpError(404, "no route " + method + " " + path);
	}

	private static JsonObject FindSession(HttpListenerRequest request)
	{
		string token = request.Headers["Session-Token"];
		return token != null && _sessions.ContainsKey(token) ? _sessions[token] : null;
	}

	#endregion

	#region Players and sessions

	private static JsonObject Player(string id)
	{
		return _state["Players"][id ?? string.Empty]?.AsObject() ?? throw new HttpError(404, "no player " + id);
	}

	private static IEnumerable<JsonObject> Players()
	{
		return _state["Players"].AsObject().Select(p => p.Value.AsObject());
	}

	private static JsonObject NewPlayer()
	{
		string id = Guid.NewGuid().ToString("N");
		var player = new JsonObject
		{
			["ValnevexId"] = id,
			["PublicId"] = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant(),
			["Devices"] = new JsonArray(),
			["Mail"] = SeedMail(),
			["Friends"] = new JsonArray(),
			["Registrations"] = new JsonObject(),
		};
		_state["Players"][id] = player;
		return player;
	}

	private static JsonObject SeedMail()
	{
		var mail = new JsonObject();
		foreach (JsonNode message in _seed["Mail"].AsArray())
		{
			JsonObject copy = message.DeepClone().AsObject();
			if (copy["ReadyInSeconds"] != null) copy["ReadyDate"] = _started + (long)copy["ReadyInSeconds"] * 1000;
			if (copy["ExpiresInSeconds"] != null) copy["ExpirationDate"] = _started + (long)copy["ExpiresInSeconds"] * 1000;
			mail[(string)message["UID"]] = copy;
		}
		return mail;
	}

	private static JsonObject StartSession(JsonObject body)
	{
		string device = (string)body["DeviceId"] ?? string.Empty;
		var social = Enumerable.Range(0, SocialKeys.Length / 2).Select(i => SocialKeys[2 * i]).Where(k => body[k] != null).ToList();
		Func<JsonObject, bool> onDevice = p => HasDevice(p, device);
		var candidates = Players().Where(p => onDevice(p) || social.Any(k => (string)p[k] == (string)body[k])).ToList();
		string chosen = (string)_state["DeviceChoice"][device];
		JsonObject current = candidates.FirstOrDefault(p => (string)p["ValnevexId"] == chosen) ?? candidates.FirstOrDefault(onDevice);
		if (current == null)
		{
			current = NewPlayer();
			current["Devices"].AsArray().Add(device);
			candidates.Add(current);
		}
		foreach (string key in social.Where(k => !Players().Any(p => (string)p[k] == (string)body[k])))
		{
			string nameKey = SocialKeys[Array.IndexOf(SocialKeys, key) + 1];
			current[key] = (string)body[key];
			current[nameKey] = (string)body[nameKey];
		}
		return NewSession(device, current, candidates.Select(p => (string)p["ValnevexId"]).ToList());
	}

	private static JsonObject SelectIdentity(string token, JsonObject session, string id)
	{
		List<string> candidates = session["Candidates"].AsArray().Select(c => (string)c).ToList();
		if (!candidates.Contains(id))
		{
			throw new HttpError(400, "not an identity of this session: " + id);
		}
		_sessions.Remove(token);
		string device = (string)session["DeviceId"];
		_state["DeviceChoice"][device] = id;
		foreach (string candidate in candidates)
		{
			Player(candidate)["Devices"].AsArray().RemoveAll(d => (string)d == device);
		}
		Player(id)["Devices"].AsArray().Add(device);
		JsonObject start = NewSession(device, Player(id), candidates);
		start["Status"] = "OK";
		return start;
	}

	private static bool HasDevice(JsonObject player, string device)
	{
		return player["Devices"].AsArray().Any(d => (string)d == device);
	}

	private static JsonObject NewSession(string device, JsonObject player, List<string> candidates)
	{
		string id = (string)player["ValnevexId"];
		string token = id + ":" + Guid.NewGuid().ToString("N");
		_sessions[token] = new JsonObject { ["PlayerId"] = id, ["DeviceId"] = device, ["Candidates"] = new JsonArray(candidates.Select(c => (JsonNode)c).ToArray()) };
		return new JsonObject
		{
			["Status"] = candidates.Count > 1 ? "MULTIPLE_IDENTITIES" : "OK",
			["Token"] = token,
			["Identity"] = Identity(player),
			["Identities"] = new JsonArray(candidates.Select(c => (JsonNode)Identity(Player(c))).ToArray()),
		};
	}

	private static JsonObject Identity(JsonObject player)
	{
		var identity = new JsonObject
		{
			["ValnevexIdentity"] = new JsonObject { ["ValnevexId"] = (string)player["ValnevexId"], ["PublicId"] = (string)player["PublicId"] },
			["Profile"] = player["Local"]?["PlayerProfile"]?.DeepClone(),
		};
		foreach (string key in SocialKeys)
		{
			identity[key] = (string)player[key];
		}
		return WithoutNulls(identity);
	}

	private static JsonObject WithoutNulls(JsonObject o)
	{
		foreach (string key in o.Where(p => p.Value == null).Select(p => p.Key).ToList())
		{
			o.Remove(key);
		}
		return o;
	}

	private static void TransferLinks(JsonObject from, JsonObject to)
	{
		foreach (JsonNode device in from["Devices"].AsArray().ToList())
		{
			from["Devices"].AsArray().Remove(device);
			if (!HasDevice(to, (string)device)) to["Devices"].AsArray().Add(device);
		}
		foreach (string key in SocialKeys)
		{
			if (from[key] != null)
			{
				to[key] = (string)from[key];
				from.Remove(key);
			}
		}
	}

	#endregion

	#region Remote state

	private static JsonObject Friend(JsonObject player)
	{
		JsonNode leaderboards = player["Local"]?["Leaderboards"]?.DeepClone();
		foreach (JsonNode entry in leaderboards?["Entries"]?.AsObject().SelectMany(m => m.Value.AsObject().Select(b => b.Value)) ?? Enumerable.Empty<JsonNode>())
		{
			WithReplayUrl(entry["GameInfoBestEver"]?["Replay"]);
			WithReplayUrl(entry["GameInfoLatestEvent"]?["Replay"]);
		}
		return WithoutNulls(new JsonObject
		{
			["ValnevexID"] = (string)player["ValnevexId"],
			["FacebookID"] = (string)player["FacebookId"],
			["GameCenterID"] = (string)player["GameCenterId"],
			["GoogleID"] = (string)player["GoogleId"],
			["DisplayName"] = (string)player["FacebookName"] ?? (string)player["GameCenterAlias"] ?? (string)player["GoogleName"],
			["Leaderboards"] = leaderboards,
		});
	}

	/// <summary>
	/// A replay stored here by its id gets the address it is served at.
	/// </summary>
	private static void WithReplayUrl(JsonNode replay)
	{
		if (replay is JsonObject && (string)replay["Id"] is string id && id.Length > 0 && string.IsNullOrEmpty((string)replay["URL"]))
		{
			replay["URL"] = _url + "/rest/replays/" + id;
		}
	}

	private static JsonObject RemoteState(JsonObject player)
	{
		var friends = new JsonObject();
		foreach (JsonNode id in player["Friends"].AsArray())
		{
			friends[(string)id] = Friend(Player((string)id));
		}
		var events = new JsonObject();
		foreach (JsonObject e in _seed["Events"].AsArray().Select(e => e.AsObject()))
		{
			JsonObject current = Instance(e);
			current["Group"] = current["EndTime"] == null ? null : Group(e, (string)current["EventID"], player);
			events[(string)e["GameModeID"]] = current;
		}
		var finished = new JsonObject();
		var pending = new JsonObject();
		foreach (var registration in player["Registrations"].AsObject().Where(r => (long)r.Value["EndTime"] < Now()))
		{
			JsonObject e = _seed["Events"].AsArray().First(s => (string)s["GameModeID"] == (string)registration.Value["GameModeID"]).AsObject();
			JsonObject done = Instance(e, (long)registration.Value["StartTime"]);
			JsonObject group = Group(e, registration.Key, player);
			done["Group"] = group;
			finished[registration.Key] = done;
			int position = (int)group["Players"][(string)player["ValnevexId"]]["Position"];
			JsonNode reward = group["Rewards"].AsArray().FirstOrDefault(r => (int)r["StartPosition"] <= position && (((int?)r["EndPosition"] ?? -1) < 0 || position <= (int)r["EndPosition"]));
			if (reward != null && (bool?)registration.Value["Consumed"] != true)
			{
				pending[registration.Key] = new JsonObject { ["Title"] = (string)e["RewardTitle"], ["Message"] = (string)e["RewardMessage"], ["Reward"] = (string)reward["RewardRecipe"] };
			}
		}
		return new JsonObject
		{
			["Mailbox"] = new JsonObject { ["Messages"] = player["Mail"].DeepClone() },
			["Friends"] = new JsonObject { ["Friends"] = friends },
			["GameModeEvents"] = new JsonObject { ["Events"] = events },
			["FinishedGameModeEvents"] = new JsonObject { ["Events"] = finished, ["PendingRewards"] = pending },
		};
	}

	/// <summary>
	/// A seeded event with DurationMinutes repeats back to back from EventAnchor; its instance k is
	/// "EventID-k". One with StartsInSeconds runs once; without either it is one permanent event.
	/// </summary>
	private static JsonObject Instance(JsonObject e, long at = -1)
	{
		var instance = new JsonObject { ["GameModeID"] = (string)e["GameModeID"], ["EventID"] = (string)e["EventID"] ?? string.Empty, ["Seed"] = (int?)e["Seed"] ?? 0, ["StartTime"] = 0 };
		long? minutes = (long?)e["DurationMinutes"];
		if (e["StartsInSeconds"] != null)
		{
			instance["StartTime"] = _started + (long)e["StartsInSeconds"] * 1000;
			instance["EndTime"] = _started + (long)e["EndsInSeconds"] * 1000;
		}
		else if (minutes != null)
		{
			long period = minutes.Value * 60000;
			long anchor = DateTimeOffset.Parse((string)_seed["EventAnchor"]).ToUnixTimeMilliseconds();
			long k = ((at < 0 ? Now() : at) - anchor) / period;
			instance["EventID"] = (string)instance["EventID"] + "-" + k;
			instance["Seed"] = (int)instance["Seed"] + (int)k;
			instance["StartTime"] = anchor + k * period;
			instance["EndTime"] = anchor + (k + 1) * period;
		}
		return instance;
	}

	/// <summary>
	/// The seeded rivals of the event and every player registered to this instance, ranked by score.
	/// </summary>
	private static JsonObject Group(JsonObject e, string eventId, JsonObject player)
	{
		var entries = e["Group"]?.AsArray().Select(p => p.DeepClone().AsObject()).ToList() ?? new List<JsonObject>();
		foreach (JsonObject p in Players().Where(p => p["Registrations"][eventId] != null))
		{
			JsonObject entry = Friend(p);
			entry["GameRunInfo"] = p["Registrations"][eventId]["GameRunInfo"]?.DeepClone();
			entries.Add(entry);
		}
		var players = new JsonObject();
		int position = 1;
		foreach (JsonObject entry in entries.OrderByDescending(p => (double?)p["GameRunInfo"]?["Score"] ?? 0))
		{
			entry["Position"] = position++;
			players[(string)entry["ValnevexID"]] = entry;
		}
		return new JsonObject { ["IsPlayerRegistered"] = player["Registrations"][eventId] != null, ["Players"] = players, ["Rewards"] = e["Rewards"]?.DeepClone() ?? new JsonArray(), ["MaxGroupSize"] = (int?)e["MaxGroupSize"] ?? 0 };
	}

	/// <summary>
	/// True once each time the player's current or finished events differ from what was last seen.
	/// </summary>
	private static bool EventsChanged(JsonObject player)
	{
		string seen = string.Join(",", _seed["Events"].AsArray().Select(e => (string)Instance(e.AsObject())["EventID"])
			.Concat(player["Registrations"].AsObject().Where(r => (long)r.Value["EndTime"] < Now()).Select(r => r.Key)));
		bool changed = player["SeenEvents"] != null && (string)player["SeenEvents"] != seen;
		player["SeenEvents"] = seen;
		return changed;
	}

	private static void ApplyOp(JsonObject player, string op, JsonObject body)
	{
		JsonObject mail = player["Mail"].AsObject();
		string messageId = (string)body["MessageId"];
		switch (op)
		{
			case "updateFriendIds":
				var ids = body["FacebookIds"].AsArray().Concat(body["GameCenterIds"].AsArray()).Select(i => (string)i).ToList();
				player["Friends"] = new JsonArray(Players().Where(p => p != player && (ids.Contains((string)p["FacebookId"]) || ids.Contains((string)p["GameCenterId"])))
					.Select(p => (JsonNode)(string)p["ValnevexId"]).ToArray());
				break;
			case "registerToGameModeEvent":
				string eventId = (string)body["EventId"];
				JsonObject current = _seed["Events"].AsArray().Select(e => Instance(e.AsObject())).FirstOrDefault(i => (string)i["EventID"] == eventId && i["EndTime"] != null)
					?? throw new HttpError(409, "no running event " + eventId);
				player["Registrations"][eventId] ??= new JsonObject { ["GameModeID"] = (string)current["GameModeID"], ["StartTime"] = (long)current["StartTime"], ["EndTime"] = (long)current["EndTime"] };
				break;
			case "updateGameModeEventScore":
				JsonObject run = body["GameRunInfo"].AsObject();
				JsonObject registration = player["Registrations"][(string)run["EventId"] ?? string.Empty]?.AsObject();
				if (registration != null && ((double?)registration["GameRunInfo"]?["Score"] ?? double.MinValue) < ((double?)run["Score"] ?? 0))
				{
					WithReplayUrl(run["Replay"]);
					registration["GameRunInfo"] = run.DeepClone();
				}
				break;
			case "consumePendingEventReward":
				JsonNode finished = player["Registrations"][(string)body["EventId"]];
				if (finished != null) finished["Consumed"] = true;
				break;
			case "consumeMailAction":
				if (mail[messageId] != null) mail[messageId]["IsRedeemed"] = true;
				break;
			case "readMail":
				if (mail[messageId] != null) mail[messageId]["IsRead"] = true;
				break;
			case "deleteMail":
				foreach (JsonNode id in body["MessageIds"].AsArray())
				{
					mail.Remove((string)id);
				}
				break;
			case "enableNotifications":
				player["Notifications"] = body.DeepClone();
				break;
			default:
				throw new HttpError(404, "no op " + op);
		}
	}

	#endregion
}
