// Stand-in for the game's servers, on a port of this machine (any host name is taken, so a proxy setting
// can point the game's own addresses at it). It keeps everything in memory and says on its output what it did.
//   /editor/  the level server: publish, getRandomChecked, getRandomUnchecked, markAsChecked, markAsBanned,
//             rateAsChecked, rateAsBanned, rate
//   /api/     the game API: auth/device, friends/sync, lastLevel, progress/save, progress/load
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

public class GameServer
{
	class Level { public string id, json; public bool isChecked, banned; }

	class Account { public string uid, progress, description; public Dictionary<string, Dictionary<int, int>> scores = new Dictionary<string, Dictionary<int, int>>(); }

	readonly HttpListener listener = new HttpListener();
	readonly List<Level> levels = new List<Level>();
	readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
	readonly Dictionary<string, Account> tokens = new Dictionary<string, Account>();
	readonly Random random = new Random();

	public static void Main(string[] args)
	{
		var port = args.Length > 0 ? int.Parse(args[0]) : 8089;
		new GameServer().Start(port);
		Console.WriteLine("Game servers' stand-in on http://127.0.0.1:" + port + "/");
		Thread.Sleep(Timeout.Infinite);
	}

	public void Start(int port)
	{
		listener.Prefixes.Add("http://*:" + port + "/");
		listener.Start();
		new Thread(() =>
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (HttpListenerException) { return; }
				lock (this) Answer(context);
			}
		}) { IsBackground = true }.Start();
	}

	public void Stop() { listener.Close(); }

	void Answer(HttpListenerContext context)
	{
		var request = context.Request;
		var body = new StreamReader(request.InputStream).ReadToEnd();
		string answer;
		try
		{
			answer = request.Url.AbsolutePath.StartsWith("/editor/") ? LevelServer(request.QueryString, body)
				: request.Url.AbsolutePath.StartsWith("/api/") ? Api(request.Url.AbsolutePath.Substring(5), JsonNode.Parse(body).AsObject()).ToJsonString()
				: null;
		}
		catch (Exception e) { answer = new JsonObject { ["error"] = e.Message }.ToJsonString(); }
		context.Response.StatusCode = answer == null ? 404 : 200;
		var bytes = Encoding.UTF8.GetBytes(answer ?? "Not found");
		context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		context.Response.Close();
	}

	string LevelServer(System.Collections.Specialized.NameValueCollection query, string body)
	{
		var action = query["action"];
		var account = query["account"];
		var level = levels.FirstOrDefault(l => l.id == query["uid"]);
		switch (action)
		{
			case "publish":
				var json = JsonNode.Parse(WebUtility.UrlDecode(body.Substring(body.IndexOf("level=") + 6)));
				var published = new Level { id = "L" + (levels.Count + 1) };
				json["id"] = published.id;
				published.json = json.ToJsonString();
				levels.Add(published);
				Console.WriteLine("Level server: stored level " + published.id + " from " + account);
				return published.id;
			case "getRandomChecked":
			case "getRandomUnchecked":
				var candidates = levels.Where(l => !l.banned && l.isChecked == (action == "getRandomChecked")).ToList();
				var served = candidates.Count == 0 ? null : candidates[random.Next(candidates.Count)];
				Console.WriteLine("Level server: " + action + " for " + account + ": " + (served == null ? "none" : served.id));
				return served == null ? string.Empty : served.json;
			case "markAsChecked":
			case "markAsBanned":
			case "rateAsChecked":
			case "rateAsBanned":
			case "rate":
				if (level == null)
					throw new ArgumentException("UnknownLevel");
				if (action == "markAsChecked") level.isChecked = true;
				if (action == "markAsBanned") level.banned = true;
				Console.WriteLine("Level server: " + action + " " + level.id + " by " + account + (action == "rate" ? " rating " + query["rating"] : ""));
				return "OK";
			default:
				throw new ArgumentException("UnknownAction");
		}
	}

	JsonObject Api(string action, JsonObject request)
	{
		if (action == "auth/device")
		{
			var deviceId = (string)request["deviceId"];
			if (string.IsNullOrEmpty(deviceId))
				throw new ArgumentException("InvalidArguments");
			if (!accounts.ContainsKey(deviceId))
				accounts[deviceId] = new Account { uid = deviceId };
			var token = Guid.NewGuid().ToString("N");
			tokens[token] = accounts[deviceId];
			Console.WriteLine("Game API: signed in " + deviceId + " (" + request["platform"] + ")");
			return new JsonObject { ["loginToken"] = token, ["uid"] = deviceId };
		}
		if (!tokens.TryGetValue((string)request["loginToken"] ?? string.Empty, out var account))
			throw new ArgumentException("AuthenticationException");
		switch (action)
		{
			case "friends/sync":
				var known = request["items"].AsArray().Select(f => (string)f["uid"]).Where(accounts.ContainsKey).Select(uid => accounts[uid]);
				var friends = new JsonArray(known.Select(f => (JsonNode)new JsonObject { ["uid"] = f.uid, ["name"] = f.uid, ["campaigns"] = Scores(f) }).ToArray());
				Console.WriteLine("Game API: friends of " + account.uid + ": " + friends.Count);
				return new JsonObject { ["friends"] = friends };
			case "lastLevel":
				var campaign = (string)request["campaign"];
				if (!account.scores.ContainsKey(campaign)) account.scores[campaign] = new Dictionary<int, int>();
				var index = (int)request["index"];
				account.scores[campaign][index] = Math.Max(account.scores[campaign].GetValueOrDefault(index), (int)request["scores"]);
				Console.WriteLine("Game API: " + account.uid + " scored " + request["scores"] + " in " + campaign + " #" + index);
				return new JsonObject();
			case "progress/save":
				account.progress = (string)request["progress"];
				account.description = (string)request["description"];
				Console.WriteLine("Game API: saved progress of " + account.uid + ": " + account.description);
				return new JsonObject();
			case "progress/load":
				return new JsonObject { ["progress"] = account.progress, ["description"] = account.description };
			default:
				throw new ArgumentException("UnknownAction");
		}
	}

	static JsonObject Scores(Account account)
	{
		var levels = new JsonObject();
		foreach (var c in account.scores)
		{
			var scores = new JsonObject();
			foreach (var s in c.Value) scores[s.Key.ToString()] = s.Value;
			levels[c.Key] = new JsonObject { ["levelScores"] = scores, ["lastLevel"] = c.Value.Keys.Max() };
		}
		return new JsonObject { ["levels"] = levels };
	}
}
