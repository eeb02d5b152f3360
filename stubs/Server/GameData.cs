// Stand-in of the game's servers, for running the client here: the accounts and the game data,
// held in memory. The values (items, cities, teams, levels) are plain invented game data.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Loaded8sServer {
	internal class Account {
		public string id;
		public string userName;
		public string password;
		public string email;
		public string displayName;
		public int level = 1;
		public int experience;
		public int yonies = 1000;
		public int juicePoints;
		public Dictionary<string, long> purchases = new Dictionary<string, long> { { "a1m", 1 }, { "a1f", 1 }, { "red", 1 } };
		public bool tutorial = true;
		public Dictionary<string, bool> subTutorial = new Dictionary<string, bool> {
			{ "apartment", true }, { "shop", true }, { "city", true }, { "casino", true }, { "game", true }
		};
		public string currentCity = "NewYork";
		public string currentLocation = "City";
		public string lastCasino = "BannanaKabanna";
		public int teamId;
		public long teamExperienceContribution;
		public string avatar = "a1m";
		public string deck = "red";
		public bool levelUp;
		public DateTime lastBonus = DateTime.MinValue;
		public Dictionary<string, bool> flags = new Dictionary<string, bool>();
		public bool jp25Claimed;
		// Achievement counts by key (the client's AchievementsKey names), and the current win streak.
		public Dictionary<string, int> achievementCounts = new Dictionary<string, int>();
		public int winStreak;

		public bool EligibleForBonus {
			get { return lastBonus.Date != DateTime.UtcNow.Date; }
		}
	}

	internal class ItemInfo {
		public string id;
		public int cost;
		public string description;
		public int type;
		public bool bestOffer;
		public double realCost = -1.99;
	}

	internal class CityInfo {
		public string id;
		public string name;
		public string shortName;
		public int unlockedLevel;
		public string defaultCasino;
		public Dictionary<string, int> flights = new Dictionary<string, int>();
		public Dictionary<string, int> trains = new Dictionary<string, int>();
	}

	/// <summary>
	/// All state of the stand-in. Every reader and writer holds the lock of the instance.
	/// </summary>
	internal class GameData {
		// Store types of the items, as the store controllers of the scenes filter them.
		public const int BOTTLE = 0, SPECIAL = 1, HIDING = 2, CARDS = 3, AVATARS = 4, STARTER = 5, YONIES_PACKS = 6, JP_STORE = 7, GRANTS = 8;

		public const string UsernameRegex = "^[A-Za-z0-9_]{3,16}$";
		public const string PasswordRegex = "^.{6,32}$";
		public const string EmailRegex = "^[^@\\s]+@[^@\\s]+\\.[^@\\s]+$";
		public const int TeamJoinCost = 25;

		public readonly object sync = new object();
		public readonly List<Account> accounts = new List<Account>();
		public readonly Dictionary<string, Account> sessions = new Dictionary<string, Account>();
		// Sign-in keys: "guest:", "facebook:", "google:", "gamecenter:" followed by the id or token.
		public readonly Dictionary<string, Account> signIns = new Dictionary<string, Account>();
		public readonly Dictionary<string, KeyValuePair<int, DateTime>> pins = new Dictionary<string, KeyValuePair<int, DateTime>>();
		public readonly Random random = new Random();

		public readonly List<ItemInfo> items = new List<ItemInfo>();
		public readonly List<CityInfo> cities = new List<CityInfo>();
		public readonly Dictionary<int, string> teams = new Dictionary<int, string> {
			{ 1, "Sharks" }, { 2, "Eagles" }, { 3, "Wolves" }, { 4, "Tigers" }
		};
		public readonly Dictionary<int, long> teamBasePoints = new Dictionary<int, long> {
			{ 1, 5200 }, { 2, 4700 }, { 3, 3900 }, { 4, 3100 }
		};
		// Made-up players: the crowd of GetRandoms, the bots at the tables and the top player when
		// no account has played yet.
		public readonly string[][] bots = {
			new[] { "Lucky Lou", "12", "a2m" }, new[] { "Vera Vegas", "9", "a2f" }, new[] { "Big Sal", "15", "a3m" },
			new[] { "Queenie", "7", "a3f" }, new[] { "Ace Malone", "20", "a1m" }, new[] { "Dot Diamond", "5", "a1f" }
		};

		// The achievements: key, name, description and the count needed for each star.
		public static readonly object[][] Achievements = {
			new object[] { "WinGames", "Winner", "Win games", new[] { 1, 10, 50 } },
			new object[] { "WinInARow", "On a roll", "Win games in a row", new[] { 3, 5, 10 } }
		};

		public GameData() {
			string[] deckNames = { "red", "blue", "green", "black", "gold" };
			AddItems(BOTTLE, "bottle_beer:100", "bottle_wine:250", "bottle_whiskey:500", "bottle_champagne:1000");
			AddItems(SPECIAL, "special_cigar:150", "special_watch:600", "special_ring:1200", "special_car:5000");
			AddItems(HIDING, "hiding_sleeve:200", "hiding_hat:400", "hiding_boot:800", "hiding_coat:1500");
			AddItems(CARDS, "red:0", "blue:300", "green:600", "black:1000", "gold:2000");
			AddItems(AVATARS, "a1m:0", "a1f:0", "a2m:20", "a2f:20", "a3m:50", "a3f:50");
			AddItems(STARTER, "starter_beer:50", "starter_cigar:80", "starter_hat:100", "starter_wine:150");
			AddItems(YONIES_PACKS, "standard_400:0", "standard_1000:0", "standard_2500:0", "standard_7000:0",
				"standard_15000:0", "standard_25000:0", "standard_60000:0", "standard_140000:0");
			AddItems(JP_STORE, "jp_suit:10", "jp_shades:25", "jp_chain:50", "jp_yacht:200");
			AddItems(GRANTS, "jp25:0");
			double[] realCosts = { 0.99, 1.99, 4.99, 9.99, 19.99, 29.99, 49.99, 99.99 };
			List<ItemInfo> packs = items.Where(i => i.type == YONIES_PACKS).ToList();
			for(int i = 0; i < packs.Count; i++) {
				packs[i].realCost = realCosts[i];
			}
			packs[3].bestOffer = true;

			AddCity("NewYork", "New York", "NY", 1, "BannanaKabanna", "Miami:300,LosAngeles:600,Princeton:150,SanJose:700", "Princeton:50");
			AddCity("Princeton", "Princeton", "PR", 1, "The8Princeton", "NewYork:150", "NewYork:50");
			AddCity("Miami", "Miami", "MI", 3, "Winwin", "NewYork:300,LosAngeles:500", "");
			AddCity("LosAngeles", "Los Angeles", "LA", 5, "DicePalace", "NewYork:600,Miami:500,SanJose:250", "");
			AddCity("SanJose", "San Jose", "SJ", 8, "The8", "LosAngeles:250,NewYork:700", "");

			// Two players who have played before (password "secret1"), for trying the game past its
			// tutorial: one a won match short of the next level, one at the level where the club house calls.
			Seed("player", "Pat", 5, MaxExp(5) - 100, 0, 5000);
			Seed("veteran", "Vic", 15, 0, 30, 20000);
		}

		private void Seed(string userName, string displayName, int level, int experience, int juicePoints, int yonies) {
			Account a = NewAccount(displayName);
			a.userName = userName;
			a.password = "secret1";
			a.email = userName + "@loaded8s.example";
			a.level = level;
			a.experience = experience;
			a.juicePoints = juicePoints;
			a.yonies = yonies;
			a.tutorial = false;
			a.subTutorial["game"] = false;
		}

		private void AddItems(int type, params string[] idCosts) {
			foreach(string idCost in idCosts) {
				string[] parts = idCost.Split(':');
				items.Add(new ItemInfo { id = parts[0], cost = int.Parse(parts[1]), type = type, description = parts[0].Replace('_', ' ') });
			}
		}

		private void AddCity(string id, string name, string shortName, int level, string casino, string flights, string trains) {
			CityInfo city = new CityInfo { id = id, name = name, shortName = shortName, unlockedLevel = level, defaultCasino = casino };
			foreach(string f in flights.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) {
				city.flights[f.Split(':')[0]] = int.Parse(f.Split(':')[1]);
			}
			foreach(string t in trains.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) {
				city.trains[t.Split(':')[0]] = int.Parse(t.Split(':')[1]);
			}
			cities.Add(city);
		}

		/// <summary>Experience needed to finish a level.</summary>
		public static int MaxExp(int level) {
			return 100 + 50 * level;
		}

		public string NewToken() {
			return Guid.NewGuid().ToString("N");
		}

		public Account NewAccount(string displayName) {
			Account a = new Account { id = (accounts.Count + 1).ToString(), displayName = displayName };
			accounts.Add(a);
			return a;
		}

		public string StartSession(Account a) {
			string token = NewToken();
			sessions[token] = a;
			return token;
		}

		public long TeamPoints(int teamId) {
			return teamBasePoints[teamId] + accounts.Where(a => a.teamId == teamId).Sum(a => a.teamExperienceContribution);
		}

		/// <summary>Adds experience, raising the level (and the levelUp flag) at each level's end.</summary>
		public void AddExperience(Account a, int xp) {
			a.experience += xp;
			while(a.experience >= MaxExp(a.level) && a.level < 100) {
				a.experience -= MaxExp(a.level);
				a.level++;
				a.levelUp = true;
			}
			if(a.teamId != 0) {
				a.teamExperienceContribution += xp;
			}
		}

		/// <summary>Counts a match toward the achievements.</summary>
		public void CountMatch(Account a, bool won) {
			a.winStreak = won ? a.winStreak + 1 : 0;
			int count;
			a.achievementCounts.TryGetValue("WinGames", out count);
			a.achievementCounts["WinGames"] = count + (won ? 1 : 0);
			a.achievementCounts.TryGetValue("WinInARow", out count);
			a.achievementCounts["WinInARow"] = Math.Max(count, a.winStreak);
		}

		/// <summary>The player's standing in each achievement with a star reached: the last star
		/// reached (0 is the first), "Achieved" once all are, and the count.</summary>
		private static JObject AchievementStatuses(Account a) {
			JObject statuses = new JObject();
			foreach(object[] def in Achievements) {
				int count;
				a.achievementCounts.TryGetValue((string)def[0], out count);
				int[] goals = (int[])def[3];
				int reached = goals.Count(g => count >= g);
				if(reached > 0) {
					string[] stars = { "One", "Two", "Three" };
					statuses[(string)def[0]] = new JObject {
						["state"] = reached == goals.Length ? "Achieved" : "Progress", ["star"] = stars[reached - 1], ["progress"] = count
					};
				}
			}
			return statuses;
		}

		/// <summary>The profile with the keys that PlayerData.UpdateData reads.</summary>
		public JObject Profile(Account a) {
			List<Account> ranked = accounts.OrderByDescending(x => x.level).ThenByDescending(x => x.experience).ToList();
			return new JObject {
				["displayName"] = a.displayName,
				["level"] = a.level,
				["experience"] = a.experience,
				["yonies"] = a.yonies,
				["juicePoints"] = a.juicePoints,
				["purchases"] = JObject.FromObject(a.purchases),
				["tutorial"] = a.tutorial,
				["subTutorial"] = JObject.FromObject(a.subTutorial),
				["currentCity"] = a.currentCity,
				["currentLocation"] = a.currentLocation,
				["lastCasino"] = a.lastCasino,
				["teamId"] = a.teamId,
				["teamExperienceContribution"] = a.teamExperienceContribution,
				["rank"] = ranked.IndexOf(a) + 1,
				["avatar"] = a.avatar,
				["levelUp"] = a.levelUp,
				["eligableForBonus"] = a.EligibleForBonus,
				["flags"] = JObject.FromObject(a.flags),
				["achievements"] = AchievementStatuses(a)
			};
		}

		public JObject InitData(string apiUrl) {
			JArray expData = new JArray();
			for(int lvl = 0; lvl <= 100; lvl++) {
				expData.Add(new JObject { ["lvl"] = lvl, ["exp"] = MaxExp(lvl) });
			}
			JArray itemList = new JArray();
			JObject cards = new JObject();
			for(int i = 0; i < items.Count; i++) {
				ItemInfo it = items[i];
				itemList.Add(new JObject {
					["id"] = it.id, ["cost"] = it.cost, ["description"] = it.description, ["iconName"] = it.id,
					["order"] = i, ["type"] = it.type, ["bestOffer"] = it.bestOffer, ["realCost"] = it.realCost
				});
				if(it.type == CARDS) {
					cards[it.id] = it.id;
				}
			}
			JArray cityList = new JArray();
			foreach(CityInfo c in cities) {
				JObject flights = new JObject();
				foreach(var f in c.flights) {
					flights[f.Key] = new JObject { ["Cost"] = f.Value };
				}
				JObject trains = new JObject();
				foreach(var t in c.trains) {
					trains[t.Key] = new JObject { ["Cost"] = t.Value };
				}
				cityList.Add(new JObject {
					["Id"] = c.id, ["Name"] = c.name, ["ShortName"] = c.shortName, ["UnlockedLevel"] = c.unlockedLevel,
					["Flights"] = flights, ["TrainRides"] = trains, ["Casinos"] = new JArray(), ["Bars"] = new JArray(),
					["DefaultCasino"] = c.defaultCasino, ["OnBuild"] = false
				});
			}
			int topTeam = teams.Keys.OrderByDescending(TeamPoints).First();
			Account best = accounts.OrderByDescending(a => a.level).ThenByDescending(a => a.experience).FirstOrDefault();
			JObject topPlayer = best != null
				? new JObject { ["name"] = best.displayName, ["avatar"] = best.avatar, ["points"] = (long)best.teamExperienceContribution }
				: new JObject { ["name"] = bots[4][0], ["avatar"] = bots[4][2], ["points"] = 0L };
			return new JObject {
				["expData"] = expData,
				["cards"] = cards,
				["items"] = itemList,
				["usernameRegex"] = UsernameRegex,
				["passwordRegex"] = PasswordRegex,
				["emailRegex"] = EmailRegex,
				["topTeam"] = topTeam,
				["topPlayer"] = topPlayer,
				["minimalVersion"] = "2.0.0",
				["cities"] = cityList,
				["achievements"] = new JArray(Achievements.Select(d => new JObject {
					["key"] = (string)d[0], ["name"] = (string)d[1], ["description"] = (string)d[2], ["goals"] = new JArray((int[])d[3])
				})),
				["appleLink"] = apiUrl + "store/apple",
				["googleLink"] = apiUrl + "store/google"
			};
		}
	}
}
