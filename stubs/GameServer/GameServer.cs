/*
 * Stand-in for the game's own server: the JSON API the client posts to (Online.API.*,
 * Community.CommunityLevelsAPI, Community.CommunityRatingsAPI). HttpListener on 127.0.0.1; every
 * call is a POST of a JSON object and every reply a JSON object: 200 on success, 401 for unknown
 * credentials or a Facebook token that is not the user's, 404 for nothing found, 409 for a stale
 * save version, 400 for a bad request. Accounts are reached through the Facebook stand-in, whose
 * token ("local-token-" + base64 of "<facebook id>\n<name>") is checked here without reaching
 * Facebook. Data lives in memory, or in <data-folder>/server.json when a folder is given. Also
 * answers GET /API/Picture/<id>: a blank 1x1 PNG, the players' profile picture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServerStandIn
{
	public class GameServer : IDisposable
	{
		public const string NeverSyncedBefore = "NEVER_SYNCED_BEFORE";

		class User
		{
			public string AuthToken { get; set; }
			public string FacebookId { get; set; }
			public string Name { get; set; }
			public string Data { get; set; }
			public string Version { get; set; }
			public List<string> Clients { get; set; } = new List<string>();
		}

		class Level
		{
			public string LevelId { get; set; }
			public string UserId { get; set; }
			public string Name { get; set; }
			public string Map { get; set; }
			public string Solution { get; set; }
			public string LevelInfoJson { get; set; }
			public long Created { get; set; }
			public int PlayCount { get; set; }
			public string ApprovalStatus { get; set; } = "UNAPPROVED";
			public Dictionary<string, double> Ratings { get; set; } = new Dictionary<string, double>();
			public Dictionary<string, double> Difficulties { get; set; } = new Dictionary<string, double>();
		}

		class State
		{
			public Dictionary<string, User> Users { get; set; } = new Dictionary<string, User>();
			public List<Level> Levels { get; set; } = new List<Level>();
			public int NextLevelId { get; set; } = 1;
		}

		class Reply : Exception
		{
			public int Status;
			public Reply(int status, string message) : base(message) { Status = status; }
		}

		static readonly byte[] blankPng = Convert.FromBase64String(
			"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR4nGP4//8/AwAI/AL+hc2rNAAAAABJRU5ErkJggg==");

		readonly HttpListener listener = new HttpListener();
		readonly string dataFile;
		readonly object gate = new object();
		readonly Random random = new Random();
		State state = new State();
		Thread thread;

		public int Port { get; private set; }
		public string Url { get { return "http://127.0.0.1:" + Port; } }

		public GameServer(int port, string dataFolder = null)
		{
			Port = port;
			if (dataFolder != null)
			{
				Directory.CreateDirectory(dataFolder);
				dataFile = Path.Combine(dataFolder, "server.json");
				if (File.Exists(dataFile))
					state = JsonSerializer.Deserialize<State>(File.ReadAllText(dataFile));
			}
			listener.Prefixes.Add(Url + "/");
		}

		public void Start()
		{
			listener.Start();
			thread = new Thread(serve) { IsBackground = true, Name = "GameServer" };
			thread.Start();
		}

		public void Dispose()
		{
			if (listener.IsListening)
				listener.Close();
		}

		void serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => handle(context));
			}
		}

		void handle(HttpListenerContext context)
		{
			HttpListenerResponse response = context.Response;
			try
			{
				string path = context.Request.Url.AbsolutePath;
				if (context.Request.HttpMethod == "GET" && path.StartsWith("/API/Picture/"))
				{
					response.ContentType = "image/png";
					response.OutputStream.Write(blankPng, 0, blankPng.Length);
					return;
				}
				int status = 200;
				JsonObject reply;
				try
				{
					JsonObject request;
					using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
					{
						string body = reader.ReadToEnd();
						request = (body.Trim().Length == 0 ? new JsonObject() : JsonNode.Parse(body)) as JsonObject;
					}
					if (request == null)
						throw new Reply(400, "The body is not a JSON object");
					lock (gate)
					{
						reply = call(path, request, "http://" + context.Request.Url.Authority);
					}
				}
				catch (Reply r)
				{
					status = r.Status;
					reply = new JsonObject { ["Error"] = r.Message };
				}
				catch (JsonException e)
				{
					status = 400;
					reply = new JsonObject { ["Error"] = e.Message };
				}
				byte[] bytes = Encoding.UTF8.GetBytes(reply.ToJsonString());
				response.StatusCode = status;
				response.ContentType = "application/json";
				response.OutputStream.Write(bytes, 0, bytes.Length);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("game server stand-in: " + e);
			}
			finally
			{
				try { response.Close(); } catch (Exception) { }
			}
		}

		JsonObject call(string path, JsonObject q, string baseUrl)
		{
			switch (path)
			{
				case "/API/Client/New":
					{
						User user = auth(q);
						string clientId = Guid.NewGuid().ToString("N");
						user.Clients.Add(clientId);
						save();
						return new JsonObject { ["ClientId"] = clientId };
					}
				case "/API/Client/Login":
					if (!auth(q).Clients.Contains(str(q, "ClientId")))
						throw new Reply(401, "Unknown client");
					return new JsonObject();

				case "/API/Facebook/Login":
					{
						string facebookId = str(q, "FacebookId");
						string name = facebookProfile(facebookId, str(q, "FacebookAccessToken"));
						string userId = userOfFacebook(facebookId);
						if (userId == null)
						{
							userId = newUser();
							state.Users[userId].FacebookId = facebookId;
						}
						state.Users[userId].Name = name;
						save();
						return new JsonObject { ["UserId"] = userId, ["AuthToken"] = state.Users[userId].AuthToken };
					}
				case "/API/Facebook/Register":
					{
						User user = auth(q);
						string facebookId = str(q, "FacebookId");
						string name = facebookProfile(facebookId, str(q, "FacebookAccessToken"));
						// A Facebook id belongs to one user: an earlier link moves here.
						foreach (User other in state.Users.Values)
							if (other.FacebookId == facebookId)
								other.FacebookId = null;
						user.FacebookId = facebookId;
						user.Name = name;
						save();
						return new JsonObject();
					}
				case "/API/Facebook/GetUserId":
					{
						string userId = userOfFacebook(str(q, "FacebookId"));
						if (userId == null)
							throw new Reply(404, "No user has this Facebook id");
						return new JsonObject { ["UserId"] = userId };
					}
				case "/API/Facebook/GetUserIdList":
					{
						auth(q);
						var ids = new JsonObject();
						foreach (string facebookId in strings(q, "FacebookIds"))
						{
							string userId = userOfFacebook(facebookId);
							if (userId != null)
								ids[facebookId] = userId;
						}
						return new JsonObject { ["UserIds"] = ids };
					}

				case "/API/UserData/New":
					{
						string userId = newUser();
						save();
						return new JsonObject { ["UserId"] = userId, ["AuthToken"] = state.Users[userId].AuthToken };
					}
				case "/API/UserData/SetData":
					{
						User user = auth(q);
						JsonObject data = q["UserData"] as JsonObject;
						if (data == null)
							throw new Reply(400, "UserData must be a JSON object");
						// A null version overwrites; else it must be the stored one (or the
						// never-synced marker while nothing is stored).
						string version = str(q, "Version");
						if (version != null && version != (user.Data == null ? NeverSyncedBefore : user.Version))
							throw new Reply(409, "Stale version");
						user.Data = data.ToJsonString();
						user.Version = Guid.NewGuid().ToString("N");
						save();
						return new JsonObject { ["Version"] = user.Version };
					}
				case "/API/UserData/GetData":
					{
						User user = auth(q);
						if (user.Data == null)
							throw new Reply(404, "No data stored");
						return new JsonObject { ["UserData"] = JsonNode.Parse(user.Data), ["Version"] = user.Version };
					}
				case "/API/UserData/GetFriendData":
					{
						auth(q);
						var data = new JsonObject();
						foreach (string userId in strings(q, "UserIds"))
						{
							User friend;
							if (state.Users.TryGetValue(userId, out friend) && friend.Data != null)
								data[userId] = JsonNode.Parse(friend.Data);
						}
						return new JsonObject { ["UserData"] = data };
					}

				case "/API/CommunityLevels/AddNew":
					{
						string userId = str(q, "UserId");
						auth(q);
						string name = str(q, "Name"), level = str(q, "Level"), solution = str(q, "Solution");
						if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(level) || solution == null)
							throw new Reply(400, "Name, Level and Solution are needed");
						var added = new Level {
							LevelId = (state.NextLevelId++).ToString(),
							UserId = userId,
							Name = name,
							Map = level,
							Solution = solution,
							LevelInfoJson = (q["LevelInfoJson"] as JsonObject ?? new JsonObject()).ToJsonString(),
							Created = DateTime.UtcNow.Ticks,
						};
						state.Levels.Add(added);
						save();
						return new JsonObject { ["LevelId"] = added.LevelId };
					}
				case "/API/CommunityLevels/GetLevels":
					{
						IEnumerable<Level> listed = state.Levels.Where(l => l.ApprovalStatus != "DISAPPROVED");
						switch (str(q, "ListType"))
						{
							case "NEWEST":
								listed = listed.OrderByDescending(l => l.Created);
								break;
							case "TOP_RATED":
								listed = listed.OrderByDescending(l => average(l.Ratings)).ThenByDescending(l => l.Created);
								break;
							case "TOP_DIFFICULTY":
								listed = listed.OrderByDescending(l => average(l.Difficulties)).ThenByDescending(l => l.Created);
								break;
							case "UNAPPROVED":
								listed = listed.Where(l => l.ApprovalStatus == "UNAPPROVED").OrderByDescending(l => l.Created);
								break;
							default:
								throw new Reply(400, "Unknown ListType");
						}
						return levels(listed.Take(50), baseUrl, false);
					}
				case "/API/CommunityLevels/GetLevelsRandom":
					{
						int count = (int)num(q, "Count");
						List<Level> all = state.Levels.Where(l => l.ApprovalStatus != "DISAPPROVED").ToList();
						return levels(all.OrderBy(l => random.Next()).Take(Math.Max(0, count)), baseUrl, false);
					}
				case "/API/CommunityLevels/GetLevelsSelf":
					{
						string userId = str(q, "UserId");
						auth(q);
						return levels(state.Levels.Where(l => l.UserId == userId).OrderByDescending(l => l.Created), baseUrl, true);
					}
				case "/API/CommunityLevels/GetLevelData":
					{
						Level level = levelById(str(q, "LevelId"));
						level.PlayCount++;
						save();
						return new JsonObject { ["Level"] = level.Map, ["Solution"] = level.Solution };
					}

				case "/API/CommunityRatings/Rate":
				case "/API/CommunityRatings/RateDifficulty":
					{
						string userId = str(q, "UserId");
						auth(q);
						Level level = levelById(str(q, "LevelId"));
						bool difficulty = path.EndsWith("Difficulty");
						double value = num(q, difficulty ? "Difficulty" : "Rating");
						if (!(value >= 0 && value <= 5))
							throw new Reply(400, "A rating is 0 to 5");
						(difficulty ? level.Difficulties : level.Ratings)[userId] = value;
						save();
						return new JsonObject();
					}
				case "/API/CommunityRatings/Get":
					{
						string userId = str(q, "UserId");
						Level level = levelById(str(q, "LevelId"));
						var reply = new JsonObject();
						double value;
						if (userId != null && level.Ratings.TryGetValue(userId, out value))
							reply["Rating"] = value;
						if (userId != null && level.Difficulties.TryGetValue(userId, out value))
							reply["Difficulty"] = value;
						return reply;
					}
			}
			throw new Reply(404, "No such call: " + path);
		}

		// ---- helpers ----

		static string str(JsonObject q, string key)
		{
			JsonNode node = q[key];
			if (node == null)
				return null;
			if (node is JsonValue && node.GetValueKind() == JsonValueKind.String)
				return node.GetValue<string>();
			throw new Reply(400, key + " must be a string");
		}

		static double num(JsonObject q, string key)
		{
			JsonNode node = q[key];
			if (node is JsonValue && node.GetValueKind() == JsonValueKind.Number)
				return node.GetValue<double>();
			throw new Reply(400, key + " must be a number");
		}

		static IEnumerable<string> strings(JsonObject q, string key)
		{
			JsonArray array = q[key] as JsonArray;
			if (array == null)
				throw new Reply(400, key + " must be a list");
			return array.Where(n => n is JsonValue && n.GetValueKind() == JsonValueKind.String).Select(n => n.GetValue<string>()).ToList();
		}

		User auth(JsonObject q)
		{
			User user;
			string userId = str(q, "UserId");
			if (userId == null || !state.Users.TryGetValue(userId, out user) || user.AuthToken != str(q, "AuthToken"))
				throw new Reply(401, "Unknown credentials");
			return user;
		}

		/// <summary>The name in the Facebook stand-in's token for this Facebook id; 401 if the token is not that user's.</summary>
		static string facebookProfile(string facebookId, string token)
		{
			const string prefix = "local-token-";
			if (!string.IsNullOrEmpty(facebookId) && token != null && token.StartsWith(prefix))
			{
				try
				{
					string[] parts = Encoding.UTF8.GetString(Convert.FromBase64String(token.Substring(prefix.Length))).Split('\n');
					if (parts.Length == 2 && parts[0] == facebookId)
						return parts[1];
				}
				catch (FormatException) { }
			}
			throw new Reply(401, "The Facebook token is not this user's");
		}

		string userOfFacebook(string facebookId)
		{
			if (string.IsNullOrEmpty(facebookId))
				return null;
			return state.Users.Where(u => u.Value.FacebookId == facebookId).Select(u => u.Key).FirstOrDefault();
		}

		string newUser()
		{
			string userId = Guid.NewGuid().ToString("N");
			state.Users[userId] = new User { AuthToken = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N") };
			return userId;
		}

		Level levelById(string levelId)
		{
			Level level = state.Levels.FirstOrDefault(l => l.LevelId == levelId);
			if (level == null)
				throw new Reply(404, "No such level");
			return level;
		}

		static double average(Dictionary<string, double> values)
		{
			return values.Count == 0 ? 0 : values.Values.Average();
		}

		JsonObject levels(IEnumerable<Level> listed, string baseUrl, bool withApproval)
		{
			var array = new JsonArray();
			foreach (Level l in listed)
			{
				User creator;
				state.Users.TryGetValue(l.UserId, out creator);
				var info = new JsonObject {
					["LevelId"] = l.LevelId,
					["Name"] = l.Name,
					["CreatorDisplayName"] = creator != null && creator.Name != null ? creator.Name : "Player",
					["CreatorPictureURL"] = baseUrl + "/API/Picture/" + l.UserId,
					["Stats_PlayCount"] = l.PlayCount,
					["AvgRating"] = average(l.Ratings),
					["AvgDifficulty"] = average(l.Difficulties),
					["LevelInfoJson"] = JsonNode.Parse(l.LevelInfoJson),
				};
				if (withApproval)
					info["ApprovalStatus"] = l.ApprovalStatus;
				array.Add(info);
			}
			return new JsonObject { ["Levels"] = array };
		}

		void save()
		{
			if (dataFile == null)
				return;
			File.WriteAllText(dataFile + ".tmp", JsonSerializer.Serialize(state));
			File.Move(dataFile + ".tmp", dataFile, true);
		}
	}
}
