// Stand-in of the game's servers, for running the client here: the HTTP API that
// NetworkController calls (a form POST with version, token and the call's fields), answering
// {"result": bool, "data": ...} from the in-memory data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Loaded8sServer {
	internal class ApiHandler {
		private readonly GameData data;
		private readonly TableServer tables;
		private readonly string apiUrl;

		private class ApiError : Exception {
			public readonly int code;

			public ApiError(int c, string msg) : base(msg) {
				code = c;
			}
		}

		public ApiHandler(GameData d, TableServer t, string url) {
			data = d;
			tables = t;
			apiUrl = url;
		}

		public void Handle(HttpListenerContext context) {
			string reply;
			try {
				Dictionary<string, string> form = ReadForm(context.Request);
				string path = context.Request.Url.AbsolutePath.Trim('/');
				lock(data.sync) {
					JToken result = Answer(path, form);
					reply = new JObject { ["result"] = true, ["data"] = result }.ToString(Formatting.None);
				}
			}
			catch(ApiError e) {
				reply = new JObject { ["result"] = false, ["data"] = new JObject { ["code"] = e.code, ["msg"] = e.Message } }.ToString(Formatting.None);
			}
			catch(Exception e) {
				reply = new JObject { ["result"] = false, ["data"] = new JObject { ["code"] = 1, ["msg"] = e.Message } }.ToString(Formatting.None);
			}
			byte[] bytes = Encoding.UTF8.GetBytes(reply);
			context.Response.ContentType = "application/json";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.OutputStream.Close();
		}

		/// <summary>Reads a url-encoded or multipart form, and the query string.</summary>
		private static Dictionary<string, string> ReadForm(HttpListenerRequest request) {
			Dictionary<string, string> form = new Dictionary<string, string>();
			string body;
			using(StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8)) {
				body = reader.ReadToEnd().Trim('\0');
			}
			string type = request.ContentType ?? string.Empty;
			int b = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
			if(type.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase) && b >= 0) {
				string boundary = "--" + type.Substring(b + 9).Trim('"');
				foreach(string part in body.Split(new[] { boundary }, StringSplitOptions.RemoveEmptyEntries)) {
					Match m = Regex.Match(part, "name=\"([^\"]*)\"[^\\r\\n]*\\r?\\n(?:[^\\r\\n]+\\r?\\n)*\\r?\\n(.*?)\\r?\\n?$", RegexOptions.Singleline);
					if(m.Success) {
						form[m.Groups[1].Value] = m.Groups[2].Value;
					}
				}
			}
			else {
				AddPairs(form, body);
			}
			AddPairs(form, request.Url.Query.TrimStart('?'));
			return form;
		}

		private static void AddPairs(Dictionary<string, string> form, string text) {
			foreach(string pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)) {
				int eq = pair.IndexOf('=');
				string key = Uri.UnescapeDataString((eq < 0 ? pair : pair.Substring(0, eq)).Replace('+', ' '));
				form[key] = eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
			}
		}

		private static string Field(Dictionary<string, string> form, string name) {
			string value;
			if(!form.TryGetValue(name, out value) || value.Length == 0) {
				throw new ApiError(1, "Missing parameter " + name);
			}
			return value;
		}

		private static int IntField(Dictionary<string, string> form, string name) {
			int value;
			if(!int.TryParse(Field(form, name), out value)) {
				throw new ApiError(1, "Parameter " + name + " is not a number");
			}
			return value;
		}

		/// <summary>The account of the session token; 350 (session expired) when there is none.</summary>
		private Account Session(Dictionary<string, string> form) {
			string token;
			Account a;
			if(!form.TryGetValue("token", out token) || !data.sessions.TryGetValue(token, out a)) {
				throw new ApiError(350, "Session expired");
			}
			return a;
		}

		private JObject Login(Account a) {
			JObject profile = data.Profile(a);
			profile["token"] = data.StartSession(a);
			return profile;
		}

		private Account SignIn(string key, string displayName, bool tutorial = true) {
			Account a;
			if(!data.signIns.TryGetValue(key, out a)) {
				a = data.NewAccount(displayName);
				a.tutorial = tutorial;
				data.signIns[key] = a;
			}
			return a;
		}

		private JToken Answer(string path, Dictionary<string, string> form) {
			switch(path) {
			case "":
				return new JObject();
			case "GetInitData":
				return data.InitData(apiUrl);
			// Public, as the init data: the client asks for it from the loading scene, before sign-in.
			case "GetTournament":
				return Tournament();
			case "RegisterUser":
				return RegisterUser(form);
			case "AuthenticateUser": {
				string user = Field(form, "loginUserName"), password = Field(form, "loginPassword");
				Account a = data.accounts.FirstOrDefault(x => x.userName != null
					&& string.Equals(x.userName, user, StringComparison.OrdinalIgnoreCase) && x.password == password);
				if(a == null) {
					throw new ApiError(30, "Wrong username or password");
				}
				return Login(a);
			}
			case "AuthenticateGuest":
				// The client keeps guests out of the store, the tutorial's first step: they start past it.
				return Login(SignIn("guest:" + Field(form, "deviceId"), "Guest" + (data.accounts.Count + 1), false));
			case "AuthenticateFacebook":
				return Login(SignIn("facebook:" + Field(form, "accessToken"), "Player" + (data.accounts.Count + 1)));
			case "AuthenticateGameCenter":
				return Login(SignIn("gamecenter:" + Field(form, "playerId"), Field(form, "displayName")));
			case "AuthenticateGooglePlus": {
				string key = "google:" + Field(form, "userId");
				if(!data.signIns.ContainsKey(key) && !form.ContainsKey("authCode")) {
					throw new ApiError(8003, "Unknown player, the authorization code is needed");
				}
				return Login(SignIn(key, "Player" + (data.accounts.Count + 1)));
			}
			case "ForgotPassword": {
				string email = Field(form, "email");
				if(!data.accounts.Any(x => string.Equals(x.email, email, StringComparison.OrdinalIgnoreCase))) {
					throw new ApiError(2, "No user found");
				}
				int pin = data.random.Next(1000, 10000);
				data.pins[email.ToLowerInvariant()] = new KeyValuePair<int, DateTime>(pin, DateTime.UtcNow.AddMinutes(10));
				// The PIN goes to the account's e-mail, never back to the requester: here the mail is
				// a line on the console.
				Console.WriteLine("Mail to " + email + ": your password PIN is " + pin);
				return new JObject();
			}
			case "ChangePassword":
				return ChangePassword(form);
			case "VerifyReceipt":
				Session(form);
				throw new ApiError(1, "Receipt refused: no store takes money here");
			}

			Account me = Session(form);
			switch(path) {
			case "GetUserData":
				return data.Profile(me);
			case "ResetLevelUp":
				me.levelUp = false;
				return data.Profile(me);
			case "Tutorial": {
				string type = Field(form, "type");
				if(type == "game") {
					me.tutorial = false;
				}
				me.subTutorial[type] = false;
				return data.Profile(me);
			}
			case "ChangeFlag":
				me.flags[Field(form, "flag")] = Field(form, "value") == "true";
				return data.Profile(me);
			case "UpdateCity": {
				string city = Field(form, "city");
				if(!data.cities.Any(c => c.id == city)) {
					throw new ApiError(1, "Unknown city " + city);
				}
				me.currentCity = city;
				return data.Profile(me);
			}
			case "UpdateLocation":
				me.currentLocation = Field(form, "location");
				if(Field(form, "casino") == "True") {
					me.lastCasino = me.currentLocation;
				}
				return data.Profile(me);
			case "PurchaseTicket":
				return PurchaseTicket(me, form);
			case "ReceiveBonus": {
				if(!me.EligibleForBonus) {
					throw new ApiError(1, "Bonus already received today");
				}
				int bonus = 200 + 20 * me.level;
				me.yonies += bonus;
				me.lastBonus = DateTime.UtcNow;
				JObject profile = data.Profile(me);
				profile["bonusYonies"] = bonus;
				return profile;
			}
			case "GetRandoms":
				return GetRandoms(me, IntField(form, "maxPlayers"));
			case "Purchase":
				return Purchase(me, Field(form, "id"));
			case "PurchaseCard":
				return PurchaseCard(me, Field(form, "deckId"));
			case "PurchaseAvatar":
				return PurchaseAvatar(me, Field(form, "id"));
			case "GetCardMasks":
				return new JObject { ["cards"] = data.InitData(apiUrl)["cards"] };
			case "GetTeams":
				return new JObject {
					["teams"] = new JArray(data.teams.Select(t => new JObject {
						["teamId"] = t.Key, ["imageLink"] = string.Empty, ["points"] = data.TeamPoints(t.Key),
						["displayName"] = t.Value, ["members"] = (long)data.accounts.Count(a => a.teamId == t.Key)
					}))
				};
			case "GetTeam": {
				int teamId = IntField(form, "teamId");
				List<Account> members = data.accounts.Where(a => a.teamId == teamId)
					.OrderByDescending(a => a.teamExperienceContribution).Take(10).ToList();
				return new JObject {
					["topMembers"] = new JArray(members.Select((a, i) => new JObject {
						["name"] = a.displayName, ["rank"] = i + 1, ["avatar"] = a.avatar, ["points"] = a.teamExperienceContribution
					}))
				};
			}
			case "RegisterToTeam":
				return RegisterToTeam(me, IntField(form, "teamId"));
			case "GetServer":
				return new JObject { ["ip"] = "127.0.0.1", ["port"] = tables.Port, ["token"] = tables.NewTicket(me, null, false, 0, null) };
			case "CreateRoom":
			case "JoinRoom": {
				string room = Field(form, "photonRoomId");
				bool bot = path == "CreateRoom" && Field(form, "isBot") == "True";
				string ticket = tables.NewTicket(me, room, bot, IntField(form, "roomYonies"), Field(form, "location"));
				return Room(me, room, ticket);
			}
			case "Reconnect": {
				string room, ticket;
				if(!tables.FindActive(me, out room, out ticket)) {
					throw new ApiError(1, "No game to reconnect to");
				}
				return Room(me, room, ticket);
			}
			}
			throw new ApiError(1, "Unknown path " + path);
		}

		private JObject Room(Account me, string room, string ticket) {
			JObject profile = data.Profile(me);
			profile["id"] = room;
			profile["ip"] = "127.0.0.1";
			profile["port"] = tables.Port;
			profile["gameToken"] = ticket;
			return profile;
		}

		private JObject RegisterUser(Dictionary<string, string> form) {
			string user = Field(form, "userName"), password = Field(form, "password");
			string displayName = Field(form, "displayName"), email = Field(form, "email");
			if(!Regex.IsMatch(user, GameData.UsernameRegex)) {
				throw new ApiError(321, "Invalid username");
			}
			if(!Regex.IsMatch(password, GameData.PasswordRegex)) {
				throw new ApiError(320, "Invalid password");
			}
			if(!Regex.IsMatch(email, GameData.EmailRegex)) {
				throw new ApiError(322, "Invalid email");
			}
			if(data.accounts.Any(a => string.Equals(a.userName, user, StringComparison.OrdinalIgnoreCase))) {
				throw new ApiError(323, "Username already exists");
			}
			if(data.accounts.Any(a => string.Equals(a.email, email, StringComparison.OrdinalIgnoreCase))) {
				throw new ApiError(324, "Email already in use");
			}
			Account account = data.NewAccount(displayName);
			account.userName = user;
			account.password = password;
			account.email = email;
			return Login(account);
		}

		private JObject ChangePassword(Dictionary<string, string> form) {
			string email = Field(form, "email").ToLowerInvariant(), password = Field(form, "password");
			int pin = IntField(form, "pin");
			KeyValuePair<int, DateTime> expected;
			if(!data.pins.TryGetValue(email, out expected) || expected.Key != pin) {
				throw new ApiError(340, "Invalid pin");
			}
			if(expected.Value < DateTime.UtcNow) {
				data.pins.Remove(email);
				throw new ApiError(341, "Pin expired");
			}
			if(!Regex.IsMatch(password, GameData.PasswordRegex)) {
				throw new ApiError(320, "Invalid password");
			}
			Account account = data.accounts.FirstOrDefault(a => string.Equals(a.email, email, StringComparison.OrdinalIgnoreCase));
			if(account == null) {
				throw new ApiError(2, "No user found");
			}
			account.password = password;
			data.pins.Remove(email);
			return new JObject();
		}

		private JObject PurchaseTicket(Account me, Dictionary<string, string> form) {
			string destination = Field(form, "destination");
			int ticket = IntField(form, "ticket");
			CityInfo from = data.cities.First(c => c.id == me.currentCity);
			CityInfo to = data.cities.FirstOrDefault(c => c.id == destination);
			if(to == null || !from.flights.ContainsKey(destination)) {
				throw new ApiError(1, "No flight from " + me.currentCity + " to " + destination);
			}
			if(me.level < to.unlockedLevel) {
				throw new ApiError(4, "Level " + to.unlockedLevel + " is needed");
			}
			// A higher ticket class costs one more fare each.
			int cost = from.flights[destination] * (1 + Math.Max(0, ticket));
			if(me.yonies < cost) {
				throw new ApiError(3, "Not enough yonies");
			}
			me.yonies -= cost;
			me.currentCity = destination;
			me.currentLocation = "City";
			return data.Profile(me);
		}

		private JObject GetRandoms(Account me, int max) {
			JArray players = new JArray();
			foreach(Account a in data.accounts.Where(a => a != me).OrderBy(a => data.random.Next())) {
				players.Add(new JObject { ["level"] = a.level, ["displayName"] = a.displayName, ["avatar"] = a.avatar });
			}
			foreach(string[] bot in data.bots.OrderBy(b => data.random.Next())) {
				players.Add(new JObject { ["level"] = int.Parse(bot[1]), ["displayName"] = bot[0], ["avatar"] = bot[2] });
			}
			return new JObject { ["players"] = new JArray(players.Take(Math.Max(0, max))) };
		}

		private void Pay(Account me, ItemInfo item) {
			bool jp = item.type == GameData.JP_STORE || item.type == GameData.AVATARS;
			if((jp ? me.juicePoints : me.yonies) < item.cost) {
				throw new ApiError(3, jp ? "Not enough juice points" : "Not enough yonies");
			}
			if(jp) {
				me.juicePoints -= item.cost;
			}
			else {
				me.yonies -= item.cost;
			}
			long count;
			me.purchases.TryGetValue(item.id, out count);
			me.purchases[item.id] = count + 1;
		}

		private ItemInfo Item(string id, params int[] types) {
			ItemInfo item = data.items.FirstOrDefault(i => i.id == id && types.Contains(i.type));
			if(item == null) {
				throw new ApiError(1, "Unknown item " + id);
			}
			return item;
		}

		private JObject Purchase(Account me, string id) {
			if(id == "jp25") {
				if(me.jp25Claimed) {
					throw new ApiError(43, "Already received");
				}
				me.jp25Claimed = true;
				me.juicePoints += 25;
				return data.Profile(me);
			}
			Pay(me, Item(id, GameData.BOTTLE, GameData.SPECIAL, GameData.HIDING, GameData.STARTER, GameData.JP_STORE));
			return data.Profile(me);
		}

		private JObject PurchaseCard(Account me, string deckId) {
			ItemInfo deck = Item(deckId, GameData.CARDS);
			if(!me.purchases.ContainsKey(deckId)) {
				Pay(me, deck);
			}
			me.deck = deckId;
			return data.Profile(me);
		}

		/// <summary>Buys an avatar, or only selects it when it is owned already.</summary>
		private JObject PurchaseAvatar(Account me, string id) {
			ItemInfo avatar = Item(id, GameData.AVATARS);
			if(!me.purchases.ContainsKey(id)) {
				Pay(me, avatar);
			}
			me.avatar = id;
			return data.Profile(me);
		}

		private JObject RegisterToTeam(Account me, int teamId) {
			if(!data.teams.ContainsKey(teamId)) {
				throw new ApiError(1, "Unknown team " + teamId);
			}
			if(me.teamId != teamId) {
				if(me.juicePoints < GameData.TeamJoinCost) {
					throw new ApiError(3, "Not enough juice points");
				}
				me.juicePoints -= GameData.TeamJoinCost;
				me.teamId = teamId;
				me.teamExperienceContribution = 0;
			}
			return data.Profile(me);
		}

		/// <summary>One daily tournament of all teams, in phase 0 until the end of the day (UTC); the
		/// teams are spread over the quarters of the 32-slot bracket (indexes 0, 8, 16, 24).</summary>
		private JObject Tournament() {
			DateTime now = DateTime.UtcNow;
			JObject teams = new JObject();
			int slot = 0;
			foreach(int id in data.teams.Keys) {
				teams["t" + id] = new JObject { ["BracketIndex"] = 8 * slot++, ["Phases"] = new JObject { ["p0"] = (int)data.TeamPoints(id) } };
			}
			JArray active = new JArray(data.teams.Keys.ToArray());
			return new JObject {
				["TournamentId"] = now.ToString("yyyyMMdd"),
				["CurrentPhase"] = 0,
				["CountdownEnd"] = Math.Floor((now.Date.AddDays(1) - now).TotalSeconds),
				["ActiveTeams"] = active,
				["PhasedActiveTeams"] = new JObject { ["p0"] = active.DeepClone() },
				["Teams"] = teams,
				["City"] = "NewYork",
				["TournamentName"] = "Daily Cup"
			};
		}
	}
}
