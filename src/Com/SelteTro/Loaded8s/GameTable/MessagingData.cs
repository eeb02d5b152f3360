/*
 * Plain data classes for game messages: moves with their pile and option flags, connection info,
 * new-game details about the opponent, profile changes, and end-of-game results. EndGameData
 * extends ProfileChangesData, so its copy constructor carries over only jp, xp and yonis. Every
 * other field keeps its default, and teamXp stays at -1. NewGameData extends WhichPlayerData,
 * which adds the current player.
 */
using Com.SelteTro.Loaded8s.Practice;
using UnityEngine;

namespace Com.SelteTro.Loaded8s.GameTable
{
    public class StartTurnData : MoveData
    {
        public Hint hint;

        public class Hint
        {
            public string msg;
            public HintType t;
        }
    }

    public class MoveData
    {
        public string card;
        public bool[] options;
        public int pile;

        public bool revealed;
    }

    public class ConnectionData
    {
        public string token;

        public int cost; // (Yonies)
        
        public GameLocation location;
    }

    public class NewGameData : WhichPlayerData
    {
        public int turnTime; // (milliseconds)

        public int opponentLvl; // (level)
        public int opponentTeamId; // Team id number
        public string opponentDisplayName; // Display name
        public string opponentAvatar;

        public string deckColor; // Deck color idenifier
        public int opponentYonis;
    }

    public class OpponentData
    {
        public int opponentYonis;
    }

    public class ProfileChangesData
    {
        public int jp; // (Juice Points)
        public int xp; // (Experience Points)

        public YonisData yonis;

        public ProfileChangesData()
        {

        }
        
        /// <summary>
        /// Copies the three fields. YonisData is a struct, so yonis is copied by value and later
        /// changes to the source do not affect it.
        /// </summary>
        public ProfileChangesData(ProfileChangesData other)
        {
            jp = other.jp;
            xp = other.xp;
            yonis = other.yonis;
        }

        public struct YonisData
        {
            public int amount;
            public int bonus;
        }
    }

    [System.Serializable]
    public class EndGameData : ProfileChangesData
    {
        public Pile[] opponentPiles; // Pile (cards)

        public Player winner; // Winner
        public BestHand bestHand; // Player's best hand
        public bool playAgain; // Play again? (true play again, false go back to main menu)

        public GameResult gameResult; // Final game result (cards-points)
        /// <summary>
        /// -1 means there is no team experience; EndGameOverlay hides the team row for any negative
        /// value.
        /// </summary>
        public int teamXp = -1; // Current user team xp

        public WinPiles winPiles;
        /// <summary>
        /// OverlayUIController divides this by 1000 with integer division to get the countdown in
        /// seconds.
        /// </summary>
        public int rematchTime; // (milliseconds)

        public struct Pile
        {
            public CardData[] cards;
        }

        [System.Serializable]
        public struct CardData
        {
            public string name;
            public bool revealed;
        }

        [System.Serializable]
        public struct BestHand
        {
            public PokerHandType type;
            public string[] cards;
        }

        [System.Serializable]
        public struct GameResult
        {
            public int me;
            public int opponent;
        }

        [System.Serializable]
        public struct WinPiles
        {
            public int[] player;
            public int[] opponent;
        }

        public EndGameData()
        {
            
        }

        /// <summary>
        /// Starts from a profile-changes record; the result fields keep their defaults.
        /// </summary>
        public EndGameData(ProfileChangesData data) : base(data)
        {
	        	
        }
    }
}
