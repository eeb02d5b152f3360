/*
 * Scores the cards in a Pile as a poker hand and reports when a pile reaches a better hand than
 * before. Each card's rank and suit are read from the first two characters of its name into
 * CardData. The cards are then sorted by rank, and one pass gathers suit agreement, sequence and
 * per-rank counts. Five-card straights and flushes are checked first, then pairs and sets.
 * Per-pile bests live in pilesData, filled in Start and cleared by ResetPiles; an improvement
 * updates lastHand and raises onPileHandChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Com.SelteTro.Loaded8s.GameTable;

namespace Com.SelteTro.Loaded8s.GameTable
{
    public class HandEvaluator : MonoBehaviour
    {
        public enum Rank
        {
            /// <summary>
            /// Values run consecutively from Two = 1 to Ace = 13, which ComesAfter relies on; None
            /// selects all cards in GetCards.
            /// </summary>
            None = 0,
            Two = 1,
            Three = 2,
            Four = 3,
            Five = 4,
            Six = 5,
            Seven = 6,
            Eight = 7,
            Nine = 8,
            Ten = 9,
            Jack = 10,
            Queen = 11,
            King = 12,
            Ace = 13
        };

        public enum Suit
        {
            Hearts = 0,
            Clubs = 1,
            Diamonds = 2,
            Spades = 3,
            /// <summary>
            /// Loaded matches any suit in SameSuit.
            /// </summary>
            Loaded = 4
        }

        [Serializable]
        public class Hand
        {
            public PokerHandType type;
            public int pile;
            public List<Card> involvedCards;

            public Hand(PokerHandType t, int p, List<Card> ic)
            {
                type = t;
                pile = p;
                involvedCards = ic;
            }
        }

        private class PileData
        {
            /// <summary>
            /// The best hand reported so far for this pile; it starts at HighCard, so only better
            /// hands are reported.
            /// </summary>
            public PokerHandType lastHandInPile;
            public int index;

            public PileData(int i)
            {
                index = i;
                lastHandInPile = PokerHandType.HighCard;
            }
        }

        /**
         * Full representation of a card in terms of its rank and suit, along
         * with the actual Card it is representing.
         */
        [Serializable]
        public class CardData : IComparable<CardData>
        {
            public Rank rank;
            public Suit suit;

            public Card card;

            public CardData(Card c)
            {
                card = c;
                // Names need at least two characters. Digits map by offset, so '2' - '1' = 1 = Two
                // and '9' gives 8 = Nine. '0' means Ten, and any character not listed, not just
                // 'A', becomes Ace.
                char rankChar = card.name[0];
                if (rankChar >= '2' && rankChar <= '9')
                {
                    rank = (Rank)(rankChar - '1');
                }
                else if (rankChar == '0')
                {
                    rank = Rank.Ten;
                }
                else if (rankChar == 'J')
                {
                    rank = Rank.Jack;
                }
                else if (rankChar == 'Q')
                {
                    rank = Rank.Queen;
                }
                else if (rankChar == 'K')
                {
                    rank = Rank.King;
                }
                else
                {
                    rank = Rank.Ace;
                }

                // Any second character other than H, C, D or S gives Loaded, so 8L is a Loaded
                // Eight and 00 a Loaded Ten.
                char suitChar = card.name[1];
                if (suitChar == 'H')
                {
                    suit = Suit.Hearts;
                }
                else if (suitChar == 'C')
                {
                    suit = Suit.Clubs;
                }
                else if (suitChar == 'D')
                {
                    suit = Suit.Diamonds;
                }
                else if (suitChar == 'S')
                {
                    suit = Suit.Spades;
                }
                else
                {
                    suit = Suit.Loaded;
                }
            }

            public int CompareTo(CardData other)
            {
                // Orders by rank only; List.Sort is not stable, so cards of equal rank may come
                // out in any order.
                return (rank.CompareTo(other.rank));
            }
        }

        private Dictionary<Pile, PileData> pilesData;
        public Pile[] piles;

        public Hand lastHand;
        public Pile lastEvaluatedPile;
        public PileHandChanged onPileHandChanged;

        [Header("Testing")]
        public CardsController cards;
        public List<CardData> testData;

        // Use this for initialization
        void Start()
        {
            pilesData = new Dictionary<Pile, PileData>();
            for (int i = 0; i < piles.Length; i++)
            {
                Pile p = piles[i];
                // Placing a card only records lastEvaluatedPile; scoring waits for EvaluatePile.
                p.onCardPlaced += PileStateChagned;
                // Dictionary.Add throws if the same Pile is listed twice in piles.
                pilesData.Add(p, new PileData(i));
            }

            lastHand = null;
        }

        [ContextMenu("TestData")]
        private void CreateCardsData()
        {
            List<Card> cardsList = cards.GetAllCards();
            testData = new List<CardData>();
            foreach (Card card in cardsList)
            {
                testData.Add(new CardData(card));
            }
        }

        public bool EvaluatePile(int pile)
        {
            // Indexes piles by position and returns true only when that pile's hand improved.
            return Evaluate(piles[pile]);
        }

        public void ResetPiles()
        {
            foreach (PileData pile in pilesData.Values)
            {
                // Clears every pile's best so earlier hands can be reported again.
                pile.lastHandInPile = PokerHandType.HighCard;
            }
        }

        private void PileStateChagned(Card card, Pile pile)
        {
            lastEvaluatedPile = pile;
        }

        private bool Evaluate(Pile pile)
        {
            PileData pileData = pilesData[pile];
            /**
             * First, sort out the cards by rank, and figure out how many of each rank we have.
             */
            List<CardData> sortedCards = new List<CardData>();
            foreach (Card card in pile.cardsInPile)
            {
                sortedCards.Add(new CardData(card));
            }
            sortedCards.Sort();
            // With fewer than two cards no hand can form, so lastHand is set but no event is
            // raised.
            if (sortedCards.Count < 2)
            {
                lastHand = new Hand(PokerHandType.HighCard, pilesData[pile].index, pile.cardsInPile);
                return false;
            }
            if (sortedCards[0].rank == Rank.Two && sortedCards[sortedCards.Count - 1].rank == Rank.Ace)
            {
                //If we have a 2 at the start, and an ace at the end, we have to shift the ace to the
                //front to account for the fact that they're treated as otherwise disjoint values.
                CardData ace = sortedCards[sortedCards.Count - 1];
                // For example, 2,3,4,5,A becomes A,2,3,4,5.
                sortedCards.Remove(ace);
                sortedCards.Insert(0, ace);
            }

            bool allSameSuit = true;
            bool allInSequence = true;
            // last walks one card behind curr, and rankCounts starts with the first card.
            CardData last = sortedCards[0];

            Dictionary<Rank, int> rankCounts = new Dictionary<Rank, int>();
            rankCounts.Add(last.rank, 1);

            CardData loadedSuitTempCard = null;

            for (int i = 1; i < sortedCards.Count; i++)
            {
                CardData curr = sortedCards[i];

                /**
                 * If one of the cards has a Loaded suit, it can match any suit, so always
                 * says that two adjacent cards share a suit if one of the cards has a
                 * loaded suit.
                 */
                if (loadedSuitTempCard != null)
                {
                    if (!SameSuit(loadedSuitTempCard.suit, curr.suit))
                    {
                        allSameSuit = false;
                    }
                    // A second loaded card in a row keeps the card to compare with.
                    if (curr.suit != Suit.Loaded) loadedSuitTempCard = null;
                }
                else if (curr.suit == Suit.Loaded)
                {
                    // The Loaded card is skipped for suit and the previous card is kept, so the
                    // next card is compared across it: with 7H, 8L, 9H the check is 7H against 9H.
                    loadedSuitTempCard = last;
                }
                else if (!SameSuit(curr.suit, last.suit))
                {
                    allSameSuit = false;
                }

                // Any repeated rank or gap breaks the sequence, for example 4 then 4, or 4 then 6.
                if (!ComesAfter(last.rank, curr.rank))
                {
                    allInSequence = false;
                }

                last = curr;
                if (rankCounts.ContainsKey(last.rank))
                {
                    rankCounts[last.rank]++;
                }
                else
                {
                    rankCounts.Add(last.rank, 1);
                }
            }

            /**
             * Next, we need to figure out what kind of hand we have by checking against various
             * conditions.
             */
            PokerHandType handType = PokerHandType.HighCard;
            List<Card> involvedCards = new List<Card>();

            /**
             * The Straight, Flush, and Straight Flush all depend on the principle that there
             * are five and only five cards in the pile.
             */
            if (sortedCards.Count == 5)
            {
                // Only reached with exactly five cards, so four suited cards are never a flush.
                if (allInSequence)
                {
                    if (allSameSuit)
                    {
                        // Royal needs an Ace as the last card, so A,2,3,4,5 after the shift ends
                        // on Five and scores as a straight flush.
                        if (sortedCards[sortedCards.Count - 1].rank == Rank.Ace)
                        {
                            handType = PokerHandType.RoyalFlush;
                            involvedCards = GetCards(sortedCards);
                        }
                        else
                        {
                            handType = PokerHandType.StraightFlush;
                            involvedCards = GetCards(sortedCards);
                        }
                    }
                    else
                    {
                        handType = PokerHandType.Straight;
                        involvedCards = GetCards(sortedCards);
                    }
                }
                else
                {
                    if (allSameSuit)
                    {
                        handType = PokerHandType.Flush;
                        involvedCards = GetCards(sortedCards);
                    }
                }
            }

            // Pair-type hands are only looked for when no five-card hand was found.
            if (handType == PokerHandType.HighCard)
            {
                /**
                 * If none of the all-or-nothing hands have been selected, we'll instead look at the
                 * types of paired hands available.
                 *
                 * iterate through the dictionarie's values and keys.
                 */
                foreach (KeyValuePair<Rank, int> rank in rankCounts)
                {
                    // Counts combine whatever order the dictionary yields. 8,8,8,K,K reaches
                    // FullHouse whether the three or the pair is seen first, and involvedCards
                    // collects the cards of each counted rank.
                    if (rank.Value == 2)
                    {
                        if (handType == PokerHandType.Pair)
                        {
                            handType = PokerHandType.TwoPair;
                        }
                        else if (handType == PokerHandType.ThreeOfaKind)
                        {
                            handType = PokerHandType.FullHouse;
                        }
                        else
                        {
                            handType = PokerHandType.Pair;
                        }
                        involvedCards.AddRange(GetCards(sortedCards, rank.Key));
                    }
                    else if (rank.Value == 3)
                    {
                        if (handType == PokerHandType.HighCard)
                        {
                            handType = PokerHandType.ThreeOfaKind;
                        }
                        else if (handType == PokerHandType.Pair)
                        {
                            handType = PokerHandType.FullHouse;
                        }
                        involvedCards.AddRange(GetCards(sortedCards, rank.Key));
                    }
                    else if (rank.Value == 4)
                    {
                        // Four or five of one rank replaces whatever was found before.
                        handType = PokerHandType.FourOfaKind;
                        involvedCards.AddRange(GetCards(sortedCards, rank.Key));
                    }
                    else if (rank.Value == 5)
                    {
                        handType = PokerHandType.Loaded8s;
                        involvedCards.AddRange(GetCards(sortedCards, rank.Key));
                    }
                }
            }

            /**
             * If we have a higher hand value than anything we've seen yet for this pile,
             * note this new hand value and return that it's replaceable.
             */
            if (handType > pileData.lastHandInPile)
            {
                // Reached only when handType beats the pile's best in PokerHandType's numeric
                // order, so that order defines which hand is better.
                lastHand = new Hand(handType, pileData.index, involvedCards);
                pileData.lastHandInPile = handType;
                // Invoked without a null check, so a listener must be attached before any pile
                // improves.
                onPileHandChanged(handType, pileData.index, involvedCards);
                return true;
            }
            return false;
        }

        private bool ComesAfter(Rank first, Rank second)
        {
            // Ace to Two wraps, so the shifted A,2 counts as consecutive; otherwise ranks must
            // differ by exactly one.
            if (first == Rank.Ace && second == Rank.Two)
            {
                return true;
            }
            return (int)first + 1 == (int)second;
        }

        private bool SameSuit(Suit first, Suit second)
        {
            if (first == Suit.Loaded || second == Suit.Loaded)
            {
                return true;
            }
            return first == second;
        }

        private List<Card> GetCards(List<CardData> pileData, Rank rank = Rank.None)
        {
            List<Card> involvedCards = new List<Card>();
            foreach (CardData data in pileData)
            {
                // Rank.None selects every card, and cards come back in sorted order.
                if (rank == Rank.None || data.rank == rank)
                {
                    involvedCards.Add(data.card);
                }
            }
            return involvedCards;
        }
    }
}
