/*
 * Card rank and suit enums whose underlying values are character codes, so casting a member to
 * char gives a single symbol.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Com.SelteTro.Loaded8s
{
    public enum CardRank {
        Two = '2',
        Three = '3',
        Four = '4',
        Five = '5',
        Six = '6',
        Seven = '7',
        Eight = '8',
        Nine = '9',
        /// <summary>
        /// Ten uses '0' so that every rank is still one character; Blank in CardSuit also uses '0'.
        /// </summary>
        Ten = '0',
        Jack = 'J',
        Queen = 'Q',
        King = 'K',
        Ace = 'A'
    }

    public enum CardSuit {
        Blank = '0',
        Heart = 'H',
        Club = 'C',
        Diamond = 'D',
        Spade = 'S',
		Loaded = 'L'
    }
}
