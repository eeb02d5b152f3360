// Stand-in of the game's servers, for running the client here: the cards of the table, the
// placement rules the client shows (SinglePlayerController.DeterminAllowedPiles) and a plain
// poker-hand scoring of the piles.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Loaded8sServer {
	internal static class Cards {
		public static readonly string[] HandNames = {
			"HighCard", "Pair", "TwoPair", "ThreeOfaKind", "Straight", "Flush", "FullHouse",
			"FourOfaKind", "StraightFlush", "RoyalFlush", "Loaded8s"
		};

		/// <summary>52 cards named rank then suit ("0H" is the ten of hearts) and four loaded eights.</summary>
		public static List<string> NewDeck(Random random) {
			List<string> deck = new List<string>();
			foreach(char rank in "234567890JQKA") {
				foreach(char suit in "HCDS") {
					deck.Add(rank.ToString() + suit);
				}
			}
			deck.AddRange(new[] { "8L", "8L", "8L", "8L" });
			return deck.OrderBy(c => random.Next()).ToList();
		}

		private static int RankValue(char rank) {
			int index = "234567890JQKA".IndexOf(rank);
			return index < 0 ? 14 : index + 2;
		}

		/// <summary>Hand type (index in HandNames) followed by the ranks that break ties.</summary>
		public static List<int> Score(List<string> cards) {
			List<int> ranks = cards.Select(c => RankValue(c[0])).ToList();
			List<IGrouping<int, int>> groups = ranks.GroupBy(r => r).OrderByDescending(g => g.Count()).ThenByDescending(g => g.Key).ToList();
			List<int> distinct = ranks.Distinct().OrderBy(r => r).ToList();
			bool five = cards.Count == 5;
			bool flush = five && cards.Where(c => c[1] != 'L').Select(c => c[1]).Distinct().Count() <= 1;
			bool wheel = five && distinct.SequenceEqual(new[] { 2, 3, 4, 5, 14 });
			bool straight = five && distinct.Count == 5 && (distinct[4] - distinct[0] == 4 || wheel);
			int type;
			if(groups[0].Count() == 5) {
				type = 10;
			}
			else if(straight && flush) {
				type = distinct[4] == 14 && !wheel ? 9 : 8;
			}
			else if(groups[0].Count() == 4) {
				type = 7;
			}
			else if(groups[0].Count() == 3 && groups.Count > 1 && groups[1].Count() == 2) {
				type = 6;
			}
			else if(flush) {
				type = 5;
			}
			else if(straight) {
				type = 4;
			}
			else if(groups[0].Count() == 3) {
				type = 3;
			}
			else if(groups[0].Count() == 2 && groups.Count > 1 && groups[1].Count() == 2) {
				type = 2;
			}
			else {
				type = groups[0].Count() == 2 ? 1 : 0;
			}
			List<int> score = new List<int> { type };
			score.AddRange(groups.Select(g => wheel && g.Key == 14 ? 1 : g.Key));
			return score;
		}

		public static int Compare(List<int> a, List<int> b) {
			for(int i = 0; i < Math.Min(a.Count, b.Count); i++) {
				if(a[i] != b[i]) {
					return a[i].CompareTo(b[i]);
				}
			}
			return a.Count.CompareTo(b.Count);
		}
	}

	/// <summary>One player's five piles: pile 0 is the hole pile (face down), 1 to 4 the rows.</summary>
	internal class PlayerPiles {
		public readonly List<KeyValuePair<string, bool>>[] piles = Enumerable.Range(0, 5).Select(i => new List<KeyValuePair<string, bool>>()).ToArray();
		private int line;
		private int cardsInLine;
		private int holeAllowance = 2;

		public int Count {
			get { return piles.Sum(p => p.Count); }
		}

		public bool Full {
			get { return Count == 25; }
		}

		/// <summary>
		/// Each pile holds five cards. The hole pile takes two cards a line; a row pile takes a card
		/// while it holds no more than the line count, at most three face up and two face down. Every
		/// four row cards open the next line. When nothing else fits, the hole pile takes the rest.
		/// </summary>
		private bool[] Allowed(bool revealed) {
			bool[] allowed = new bool[5];
			for(int p = 0; p < 5; p++) {
				List<KeyValuePair<string, bool>> pile = piles[p];
				if(pile.Count >= 5) {
					continue;
				}
				if(p == 0) {
					allowed[p] = holeAllowance > 0;
				}
				else if(pile.Count <= line) {
					allowed[p] = revealed ? pile.Count(c => c.Value) < 3 : pile.Count(c => !c.Value) < 2;
				}
			}
			return allowed;
		}

		/// <summary>The nine placement options: hole pile, rows 1-4 face up, rows 1-4 face down.</summary>
		public bool[] Options() {
			bool[] up = Allowed(true), down = Allowed(false);
			bool[] options = new bool[9];
			options[0] = up[0];
			for(int p = 1; p < 5; p++) {
				options[p] = up[p];
				options[p + 4] = down[p];
			}
			if(!options.Any(o => o) && piles[0].Count < 5) {
				options[0] = true;
			}
			return options;
		}

		public static bool Allows(bool[] options, int pile, bool revealed) {
			if(pile == 0) {
				return options[0];
			}
			return pile > 0 && pile < 5 && (revealed ? options[pile] : options[pile + 4]);
		}

		public void Place(int pile, string card, bool revealed) {
			piles[pile].Add(new KeyValuePair<string, bool>(card, pile != 0 && revealed));
			if(pile == 0) {
				holeAllowance--;
			}
			else if(++cardsInLine >= 4) {
				line++;
				holeAllowance = 2;
				cardsInLine = 0;
			}
		}
	}
}
