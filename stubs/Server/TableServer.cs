// Stand-in of the game's servers, for running the client here: the table server. Messages end
// with "<EOF>". It speaks the protocol of GameTable/ClientServerProtocol.cs ({"command", "data"})
// and the older one of LocalNetworkController.cs ({"command", "val1", ...}), seats two players
// (a simple bot when nobody else comes), deals, checks the moves, scores the piles and credits
// the rewards to the accounts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Loaded8sServer {
	internal class TableServer {
		private const string Eof = "<EOF>";
		private const int TurnTime = 15000;
		private const int RematchTime = 15000;
		private const double BotWait = 4, AckWait = 5, LostWait = 30;
		private static readonly string[] DeckNames = { "red", "blue", "green", "black", "gold" };
		private static readonly string[] Hints = {
			"Drag the card onto a glowing pile. Each pile becomes a five-card poker hand.",
			"Tap the card to flip it. The hole pile takes cards face down only.",
			"A row pile holds three cards face up and two face down.",
			"The rows fill a line at a time: every row gets a card before the next line opens.",
			"When all piles are full, each pile meets the opponent's pile. Win the most piles!"
		};

		private class Ticket {
			public string token;
			public Account account;
			public string room;
			public bool bot;
			public int cost;
			public string location;
			public Seat seat;
		}

		private class Conn {
			public Socket socket;
			public bool old;
			public Seat seat;

			public void Send(string text) {
				try {
					byte[] bytes = Encoding.UTF8.GetBytes(text + Eof);
					lock(this) {
						socket.Send(bytes);
					}
				}
				catch(Exception) {
				}
			}
		}

		private class Seat {
			public Table table;
			public Ticket ticket;
			public Account account;
			public string[] bot;
			public string who;
			public Conn conn;
			public bool old;
			public DateTime lostAt;
			public bool rematch;
			public PlayerPiles piles = new PlayerPiles();
			public readonly List<KeyValuePair<string, string>> unacked = new List<KeyValuePair<string, string>>();

			public bool IsBot {
				get { return account == null; }
			}
		}

		private class Table {
			public string key;
			public string location;
			public int cost;
			public bool practice;
			public bool botOnly;
			public readonly Seat[] seats = new Seat[2];
			public string state = "waiting";
			public List<string> deck;
			public int turn;
			public int games;
			public string card;
			public bool[] options;
			public Action pending;
			public DateTime pendingAt;
			public bool pendingAcks;
		}

		private readonly GameData data;
		private readonly TcpListener listener;
		private readonly Dictionary<string, Ticket> tickets = new Dictionary<string, Ticket>();
		private readonly List<Table> tables = new List<Table>();
		private volatile bool running = true;
		/// <summary>The table's waits (bot moves, pauses, the rematch time) are multiplied by this.</summary>
		public double pace = 1;
		/// <summary>While set, every table connection is closed at once, as when the network is down.</summary>
		public volatile bool offline;

		public int Port { get; private set; }

		public TableServer(GameData d) {
			data = d;
			listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			new Thread(Accept) { IsBackground = true }.Start();
			new Thread(Tick) { IsBackground = true }.Start();
		}

		public void Stop() {
			running = false;
			listener.Stop();
			Drop();
		}

		/// <summary>Closes every table connection; the seats wait for a reconnect.</summary>
		public void Drop() {
			lock(data.sync) {
				foreach(Seat s in tables.SelectMany(t => t.seats).Where(s => s != null && s.conn != null)) {
					s.conn.socket.Close();
				}
			}
		}

		/// <summary>A game token for the table server. room null: matched by location and cost.</summary>
		public string NewTicket(Account a, string room, bool bot, int cost, string location) {
			Ticket t = new Ticket { token = data.NewToken(), account = a, room = room, bot = bot, cost = cost, location = location };
			tickets[t.token] = t;
			return t.token;
		}

		public bool FindActive(Account a, out string room, out string ticket) {
			Seat seat = tables.Where(t => t.state == "playing" || t.state == "ended")
				.SelectMany(t => t.seats).FirstOrDefault(s => s != null && s.account == a);
			room = seat != null ? seat.table.key : null;
			ticket = seat != null ? seat.ticket.token : null;
			return seat != null;
		}

		private void Accept() {
			while(running) {
				try {
					Socket socket = listener.AcceptSocket();
					if(offline) {
						socket.Close();
						continue;
					}
					new Thread(() => Read(new Conn { socket = socket })) { IsBackground = true }.Start();
				}
				catch(Exception) {
				}
			}
		}

		private void Read(Conn conn) {
			byte[] buffer = new byte[4096];
			StringBuilder text = new StringBuilder();
			try {
				int n;
				while((n = conn.socket.Receive(buffer)) > 0) {
					text.Append(Encoding.UTF8.GetString(buffer, 0, n));
					string all = text.ToString();
					int end = all.LastIndexOf(Eof, StringComparison.Ordinal);
					if(end < 0) {
						continue;
					}
					text.Clear().Append(all.Substring(end + Eof.Length));
					foreach(string message in all.Substring(0, end).Split(new[] { Eof }, StringSplitOptions.RemoveEmptyEntries)) {
						if(message.Trim().Length > 0) {
							lock(data.sync) {
								try {
									Handle(conn, message);
								}
								catch(Exception e) {
									Console.WriteLine("Table message failed: " + message + "\n" + e);
								}
							}
						}
					}
				}
			}
			catch(Exception) {
			}
			lock(data.sync) {
				if(conn.seat != null && conn.seat.conn == conn) {
					conn.seat.conn = null;
					conn.seat.lostAt = DateTime.UtcNow;
				}
			}
			conn.socket.Close();
		}

		private void Tick() {
			while(running) {
				Thread.Sleep(50);
				lock(data.sync) {
					DateTime now = DateTime.UtcNow;
					foreach(Table t in tables.ToList()) {
						if(t.state == "playing") {
							Seat lost = t.seats.FirstOrDefault(s => s != null && !s.IsBot && s.conn == null && (now - s.lostAt).TotalSeconds > LostWait * pace);
							if(lost != null) {
								Forfeit(lost);
								continue;
							}
						}
						if(t.pending != null && now >= t.pendingAt
							&& (!t.pendingAcks || (now - t.pendingAt).TotalSeconds > AckWait || t.seats.All(s => s == null || s.unacked.Count == 0))) {
							Action a = t.pending;
							t.pending = null;
							try {
								a();
							}
							catch(Exception e) {
								Console.WriteLine("Table step failed: " + e);
							}
						}
					}
				}
			}
		}

		private void Schedule(Table t, double seconds, bool waitForAcks, Action action) {
			t.pending = action;
			t.pendingAt = DateTime.UtcNow.AddSeconds(seconds * pace);
			t.pendingAcks = waitForAcks;
		}

		/// <summary>Sends a command in the seat's protocol and keeps it until the client echoes it.</summary>
		private static void Emit(Seat s, string command, JToken newData, JObject oldFields) {
			if(s == null || s.IsBot) {
				return;
			}
			JObject message = s.old ? (JObject)(oldFields ?? new JObject()).DeepClone() : new JObject { ["data"] = newData ?? JValue.CreateNull() };
			message.AddFirst(new JProperty("command", command));
			string text = message.ToString(Formatting.None);
			s.unacked.Add(new KeyValuePair<string, string>(command, text));
			if(s.conn != null) {
				s.conn.Send(text);
			}
		}

		private static Seat Other(Seat s) {
			return s.table.seats[0] == s ? s.table.seats[1] : s.table.seats[0];
		}

		private void Handle(Conn conn, string text) {
			JObject message = null;
			try {
				message = JObject.Parse(text);
			}
			catch(JsonException) {
			}
			Match m = Regex.Match(text, "\"command\"\\s*:\\s*\"?(\\w+)");
			string command = message != null && message["command"] != null ? message["command"].ToString() : m.Groups[1].Value;
			JToken payload = message != null ? message["data"] : null;
			bool old = message != null && message["data"] == null;
			Seat seat = conn.seat;

			switch(command) {
			case "Ping":
				conn.Send("{\"command\":\"Pong\",\"data\":null}");
				return;
			case "JoinGame":
			case "Reconnect": {
				string token = old ? (string)message["val1"] : FirstValue(payload, JTokenType.String);
				Ticket ticket;
				bool seated = token != null && tickets.TryGetValue(token, out ticket) && ticket.seat != null && ticket.seat.table.state != "closed";
				if(token == null || !tickets.TryGetValue(token, out ticket) || (command == "Reconnect" && !seated)) {
					conn.Send(old ? "{\"command\":\"RoomClosed\"}" : "{\"command\":\"RoomClosed\",\"data\":null}");
					return;
				}
				if(seated) {
					Attach(conn, ticket.seat, old);
				}
				else {
					JObject join = payload as JObject;
					int cost = join != null && join["cost"] != null ? (int)join["cost"] : ticket.cost;
					string location = join != null && join["location"] != null ? (string)join["location"] : ticket.location ?? "Casino";
					Join(conn, ticket, old, cost, location);
				}
				return;
			}
			}
			if(seat == null) {
				return;
			}
			switch(command) {
			case "AddedCard": {
				int pile = old ? int.Parse((string)message["val1"] ?? "-1") : int.Parse(FirstValue(payload, JTokenType.Integer) ?? "-1");
				bool revealed = old ? bool.Parse((string)message["val2"] ?? "false") : FirstValue(payload, JTokenType.Boolean) == "True";
				Move(seat, pile, revealed, false);
				break;
			}
			case "AcceptRematch":
				Rematch(seat);
				break;
			case "PlayerExited":
				Leave(seat);
				break;
			case "PlayerForfeit":
				Forfeit(seat);
				break;
			case "ClientError":
			case "InvalidInput":
			case "InvalidCardName":
				Console.WriteLine("Table client error: " + text);
				break;
			default:
				// The client echoes each command it has handled.
				int i = seat.unacked.FindIndex(u => u.Key == command);
				if(i >= 0) {
					seat.unacked.RemoveRange(0, i + 1);
				}
				break;
			}
		}

		private static string FirstValue(JToken payload, JTokenType type) {
			if(payload != null && payload.Type == type) {
				return payload.ToString();
			}
			JObject obj = payload as JObject;
			JProperty p = obj == null ? null : obj.Properties().FirstOrDefault(x => x.Value.Type == type);
			return p == null ? null : p.Value.ToString();
		}

		private void Attach(Conn conn, Seat seat, bool old) {
			if(seat.conn != null && seat.conn != conn) {
				seat.conn.seat = null;
				seat.conn.socket.Close();
			}
			conn.old = seat.old = old;
			conn.seat = seat;
			seat.conn = conn;
			foreach(var u in seat.unacked) {
				conn.Send(u.Value);
			}
		}

		private void Join(Conn conn, Ticket ticket, bool old, int cost, string location) {
			bool practice = location == "Practice";
			bool botOnly = ticket.bot || practice || location == "Tutorial";
			string key = ticket.room ?? location + "/" + cost;
			Table t = botOnly ? null : tables.FirstOrDefault(x => x.state == "waiting" && !x.botOnly && x.key == key && x.seats[1] == null);
			Seat seat = new Seat { ticket = ticket, account = ticket.account };
			ticket.seat = seat;
			if(t != null) {
				seat.table = t;
				seat.who = "PlayerTwo";
				t.seats[1] = seat;
				Attach(conn, seat, old);
				Start(t);
				return;
			}
			t = new Table { key = key, location = location, cost = cost, practice = practice, botOnly = botOnly };
			tables.Add(t);
			seat.table = t;
			seat.who = "PlayerOne";
			t.seats[0] = seat;
			Attach(conn, seat, old);
			Schedule(t, botOnly ? 0 : BotWait, false, () => {
				string[] bot = data.bots[data.random.Next(data.bots.Length)];
				t.seats[1] = new Seat { table = t, bot = bot, who = "PlayerTwo" };
				Start(t);
			});
		}

		private void Start(Table t) {
			t.state = "playing";
			t.deck = Cards.NewDeck(data.random);
			t.turn = t.games++ % 2;
			foreach(Seat s in t.seats) {
				s.piles = new PlayerPiles();
				s.rematch = false;
				if(!s.IsBot) {
					s.account.yonies -= Math.Min(t.cost, s.account.yonies);
				}
			}
			foreach(Seat s in t.seats) {
				Seat o = Other(s);
				string name = o.IsBot ? o.bot[0] : o.account.displayName;
				int level = o.IsBot ? int.Parse(o.bot[1]) : o.account.level;
				string avatar = o.IsBot ? o.bot[2] : o.account.avatar;
				int team = o.IsBot ? 0 : o.account.teamId;
				int yonies = o.IsBot ? 5000 : o.account.yonies;
				string deck = s.IsBot ? "red" : s.account.deck;
				Emit(s, "BeginGame", new JObject {
					["currentPlayer"] = s.who, ["turnTime"] = TurnTime, ["opponentLvl"] = level, ["opponentTeamId"] = team,
					["opponentDisplayName"] = name, ["opponentAvatar"] = avatar, ["deckColor"] = deck, ["opponentYonis"] = yonies
				}, new JObject {
					["val1"] = TurnTime.ToString(), ["val2"] = level, ["val3"] = s.who, ["val4"] = name,
					["val5"] = team.ToString(), ["val6"] = Array.IndexOf(DeckNames, deck) + 1, ["val7"] = avatar, ["val8"] = yonies
				});
			}
			Schedule(t, 0, true, () => Deal(t));
		}

		private void Deal(Table t) {
			Seat s = t.seats[t.turn];
			t.card = t.deck[0];
			t.deck.RemoveAt(0);
			t.options = s.piles.Options();
			foreach(Seat h in t.seats) {
				bool mine = h == s;
				Emit(h, "StartTurn", new JObject { ["currentPlayer"] = s.who }, new JObject { ["currentPlayer"] = s.who });
				JObject dealt = new JObject {
					["card"] = mine ? t.card : "00", ["options"] = new JArray(mine ? t.options : new bool[9]), ["pile"] = 0, ["revealed"] = false
				};
				int step = s.piles.Count;
				if(mine && t.practice && step < Hints.Length) {
					dealt["hint"] = new JObject { ["msg"] = Hints[step], ["t"] = step == 0 ? "top" : "bot" };
				}
				JObject oldDealt = new JObject { ["currentPlayer"] = s.who, ["val1"] = mine ? t.card : "00" };
				if(mine) {
					oldDealt["val2"] = new JArray(t.options);
				}
				Emit(h, "DealerCard", dealt, oldDealt);
			}
			if(s.IsBot) {
				Schedule(t, 1 + data.random.NextDouble(), true, () => Move(s, -1, false, true));
			}
			else {
				Schedule(t, TurnTime / 1000.0 + 3, false, () => Move(s, -1, false, true));
			}
		}

		/// <summary>Plays a move of the seat in turn; auto picks a random allowed one (bots, timeouts).</summary>
		private void Move(Seat s, int pile, bool revealed, bool auto) {
			Table t = s.table;
			if(t.state != "playing" || t.seats[t.turn] != s || t.card == null) {
				return;
			}
			if(auto) {
				List<KeyValuePair<int, bool>> moves = new List<KeyValuePair<int, bool>>();
				for(int p = 0; p < 5; p++) {
					foreach(bool face in new[] { true, false }) {
						if(PlayerPiles.Allows(t.options, p, face)) {
							moves.Add(new KeyValuePair<int, bool>(p, face));
						}
					}
				}
				KeyValuePair<int, bool> move = moves[data.random.Next(moves.Count)];
				pile = move.Key;
				revealed = move.Value;
			}
			else if(!PlayerPiles.Allows(t.options, pile, revealed)) {
				Emit(s, "InvalidMove", null, new JObject());
				return;
			}
			revealed = revealed && pile != 0;
			string card = t.card;
			t.card = null;
			s.piles.Place(pile, card, revealed);
			Seat o = Other(s);
			Emit(s, "PlayPlayerMove", new JObject { ["card"] = card, ["pile"] = pile, ["revealed"] = revealed },
				new JObject { ["val1"] = pile, ["val2"] = revealed });
			string shown = revealed ? card : "00";
			Emit(o, "PlayOpponentMove", new JObject { ["card"] = shown, ["pile"] = pile, ["revealed"] = revealed },
				new JObject { ["val1"] = shown, ["val2"] = pile });
			Schedule(t, 0.3, true, () => {
				foreach(Seat h in t.seats) {
					Emit(h, "EndTurn", null, new JObject { ["currentPlayer"] = s.who });
				}
				if(t.seats.All(x => x.piles.Full)) {
					Schedule(t, 0.3, true, () => Finish(t));
				}
				else {
					t.turn = 1 - t.turn;
					Schedule(t, 0.2, true, () => Deal(t));
				}
			});
		}

		/// <summary>Each pile goes to the better poker hand; the winner has more piles, then the better best hand.</summary>
		private void Finish(Table t) {
			List<int>[][] scores = t.seats.Select(s => s.piles.piles.Select(p => Cards.Score(p.Select(c => c.Key).ToList())).ToArray()).ToArray();
			List<int>[] won = { new List<int>(), new List<int>() };
			int[] best = new int[2];
			for(int i = 0; i < 2; i++) {
				for(int p = 0; p < 5; p++) {
					if(Cards.Compare(scores[i][p], scores[i][best[i]]) > 0) {
						best[i] = p;
					}
				}
			}
			for(int p = 0; p < 5; p++) {
				int c = Cards.Compare(scores[0][p], scores[1][p]);
				if(c != 0) {
					won[c > 0 ? 0 : 1].Add(p);
				}
			}
			int winner = won[0].Count != won[1].Count ? (won[0].Count > won[1].Count ? 0 : 1)
				: Math.Sign(Cards.Compare(scores[0][best[0]], scores[1][best[1]])) switch { 1 => 0, -1 => 1, _ => -1 };
			string winnerName = winner < 0 ? "None" : t.seats[winner].who;
			t.state = "ended";
			for(int i = 0; i < 2; i++) {
				Seat s = t.seats[i];
				if(s.IsBot) {
					continue;
				}
				Seat o = t.seats[1 - i];
				int yonies = winner == i ? 2 * t.cost : winner < 0 ? t.cost : 0;
				int xp = (winner == i ? 100 : winner < 0 ? 50 : 30) / (t.practice ? 5 : 1);
				int jp = t.practice ? 0 : won[i].Count;
				Reward(s.account, yonies, xp, jp);
				data.CountMatch(s.account, winner == i);
				List<string> bestCards = s.piles.piles[best[i]].Select(c => c.Key).ToList();
				string bestType = Cards.HandNames[scores[i][best[i]][0]];
				JArray opponentPiles = new JArray(o.piles.piles.Select(p => new JObject {
					["cards"] = new JArray(p.Select(c => new JObject { ["name"] = c.Key, ["revealed"] = c.Value }))
				}));
				int teamXp = s.account.teamId != 0 ? xp : -1;
				bool playAgain = s.account.yonies >= t.cost;
				Emit(s, "EndGame", new JObject {
					["jp"] = jp, ["xp"] = xp, ["yonis"] = new JObject { ["amount"] = yonies, ["bonus"] = 0 },
					["opponentPiles"] = opponentPiles, ["winner"] = winnerName,
					["bestHand"] = new JObject { ["type"] = bestType, ["cards"] = new JArray(bestCards) },
					["playAgain"] = playAgain, ["gameResult"] = new JObject { ["me"] = won[i].Count, ["opponent"] = won[1 - i].Count },
					["teamXp"] = teamXp, ["winPiles"] = new JObject { ["player"] = new JArray(won[i]), ["opponent"] = new JArray(won[1 - i]) },
					["rematchTime"] = RematchTime
				}, new JObject {
					["val1"] = winnerName, ["val2"] = opponentPiles, ["val3"] = Math.Abs(won[0].Count - won[1].Count), ["val4"] = jp,
					["val5"] = xp, ["val6"] = teamXp, ["val7"] = bestType, ["val8"] = new JArray(bestCards), ["val9"] = yonies,
					["val10"] = playAgain, ["val11"] = new JArray(won[i]), ["val12"] = 0
				});
				if(!s.old) {
					Emit(s, "UpdatePlayers", new JObject { ["opponentYonis"] = o.IsBot ? 5000 : o.account.yonies }, null);
				}
			}
			Schedule(t, RematchTime / 1000.0 + 1, false, () => Close(t, "GameOver"));
		}

		private void Reward(Account a, int yonies, int xp, int jp) {
			a.yonies += yonies;
			a.juicePoints += jp;
			data.AddExperience(a, xp);
		}

		private void Close(Table t, string command) {
			t.state = "closed";
			t.pending = null;
			tables.Remove(t);
			foreach(Seat s in t.seats) {
				if(s != null && command != null) {
					Emit(s, command, null, new JObject());
				}
			}
		}

		private void Rematch(Seat s) {
			Table t = s.table;
			if(t.state != "ended") {
				return;
			}
			s.rematch = true;
			Seat o = Other(s);
			if(o.IsBot || o.rematch) {
				Start(t);
			}
			else {
				Emit(s, "RematchPending", null, new JObject());
			}
		}

		/// <summary>Leaving outside active play; during play it is a forfeit.</summary>
		private void Leave(Seat s) {
			Table t = s.table;
			s.unacked.Clear();
			if(t.state == "playing") {
				Forfeit(s);
				return;
			}
			if(t.state == "closed") {
				return;
			}
			t.seats[Array.IndexOf(t.seats, s)] = null;
			Seat o = t.seats.FirstOrDefault(x => x != null);
			if(t.state == "waiting" || o == null || o.IsBot) {
				Close(t, null);
			}
			else {
				Close(t, null);
				Emit(o, "PlayerLeft", null, new JObject());
			}
		}

		/// <summary>The seat gives up the game: a real opponent wins it by technical loss.</summary>
		private void Forfeit(Seat s) {
			Table t = s.table;
			if(t.state != "playing") {
				Leave(s);
				return;
			}
			s.unacked.Clear();
			Seat o = Other(s);
			Close(t, null);
			if(o != null && !o.IsBot) {
				int yonies = 2 * t.cost, xp = t.practice ? 20 : 100, jp = t.practice ? 0 : 3;
				Reward(o.account, yonies, xp, jp);
				int teamXp = o.account.teamId != 0 ? xp : -1;
				Emit(o, "TechnicalLoss", new JObject { ["jp"] = jp, ["xp"] = xp, ["yonis"] = new JObject { ["amount"] = yonies, ["bonus"] = 0 } },
					new JObject { ["val1"] = o.who, ["val2"] = jp, ["val3"] = xp, ["val4"] = teamXp, ["val5"] = yonies });
			}
		}
	}
}
