/*
 * Shared enums and controller interfaces for the game. The enums cover locations, cities, game
 * modes, socket and request errors, store products, card piles and table commands. The interfaces
 * reach scene changes, settings, loading screens, networking, messages, the store and tournaments.
 * Every INetworkController request returns void and hands its response to a callback. Where an
 * enum has no member at 0, a field that was never set holds a value that matches no name.
 */
using System;
using System.Collections.Generic;

namespace Com.SelteTro.Loaded8s
{
    
	/// <summary>
	/// Each value is a single distinct bit, so values can be ORed together. The enum has no [Flags]
	/// attribute, so ToString on a combined value prints the bare number.
	/// </summary>
	public enum Location {
		Apartment = 1,
		GameTable = 2,
		NewYorkTutorial = 4,
		AirPort = 8,
		Legacy = 16,
		TutorialLegacy = 32,
		Mustang = 64,
		Montgomery = 128,
		ShayGary = 256,
		BannanaKabanna = 512,
		The8 = 1024,
		Winwin = 2048,
		Tournament = 4096,
		DicePalace = 8192,
		Penthouse = 16384,
		ClubHouse = 32768,
		City = 65536,
		Login = 131072,
		None = 262144,
		GameTutorial = 524288,
        /*End of old locations. These values shoult be matching at the
            network side.
        */


		The8Princeton = 4194304,
        TrainStation = 8388608
	}
	
	/// <summary>
	/// Codes run without gaps from 0 to 30, and None is 0, so a City field that was never set reads
	/// as None.
	/// </summary>
	public enum City {
        None = 0,  
        NewYork  = 1, 
        Miami = 2, 
        LosAngeles = 3,
        Princeton = 4, 
        SanJose = 5, 
        Boston = 6, 
        Tor = 7, 
        Philadelphia = 8, 
        Baltimore = 9, 
        Washington = 10, 
        Florida = 11, 
        Detroit = 12, 
        Cleveland = 13, 
        Memphis = 14, 
        Milwaukee = 15,  
        Chicago = 16, 
        StLouis = 17, 
        NewOrleans = 18, 
        KansasCity = 19,  
        Dallas = 20, 
        SanAntonio = 21, 
        Houston = 22, 
        LasVegas = 23, 
        Austin = 24, 
        Denver = 25, 
        Utah = 26, 
        Phoenix = 27, 
        Seattle = 28, 
        SanDiego = 29, 
        SanFrancisco = 30
    }
	
	/// <summary>
	/// None is 4, not 0, so default(LocationType) is Casino rather than None.
	/// </summary>
	public enum LocationType {
		Casino = 0,
		Transportation = 1,
		Housing = 2,
		Bar = 3,
		None = 4,
		Social = 5,
		Tutorial = 6
	}
	
	public enum GameLocation
	{
		Casino = 0,
		Montgomery = 1,
		Legacy = 2,
		Mustang = 3,
		Tutorial = 4,
		PoorTable = 5,
		Practice = 6
	}

    public enum GameType
    {
        /// <summary>
        /// Local and Undefined share the value 0 and compare equal; Enum.ToString on 0 may return
        /// either name.
        /// </summary>
        Local = 0,
        Undefined = 0,
        Network = 1,
		Tutorial = 2,
		CreateDrawDeck = 3,
		Quickplay = 4
    }
	
    public interface ISceneController
    {
        LocationInfo currentLocation { get; }
        /// <summary>
        /// Every overload takes an optional callback that defaults to null; the overloads without
        /// reload leave that choice to the implementation.
        /// </summary>
        void GoToLocation(Location location, bool reload, Action callback = null);
        void GoToLocation(Location location, Action callback = null);
        void GoToLastLocation(Action callback = null);
        void GoToLastLocation(bool reload, Action callback = null);
		void GoToLastCasino(Action callback = null);
    }
	
    public interface ISettingsController
    {
        bool ToggleMusic();
        bool ToggleSound();
        void Logout();
        void ResetGame();
        void GetAudioState(out bool music, out bool sound);
    }
	
    public interface IAchievementsController
    {
        void LoadAchievements(Action callback);
    }
	
	public interface ITournamentController
	{
		void UpdateTournamentData(Action callback = null);
		int GetTeamIdAtBracket(int bracketId, int phase);
		float GetTime();
		int GetPoints(int phase, int teamId);
		int GetCurrentPhase();
		int GetTeamSlot(int teamId);
		void WaitForData(Action callback);
		string GetTournamentName();
		void GoToTournament();
		
	}
    
	public interface ILoadingController
    {
        bool isLoading { get; }
        void ShowLoading(Action callback = null);
        /// <summary>
        /// The overloads that take a time differ from the plain ones only by that float argument.
        /// </summary>
        void ShowLoading(float time, Action callback = null);
        void HideLoading(Action callback = null);
        void HideLoading(float time, Action callback = null);
    }
	
	public interface INetworkController
    {
        /// <summary>
        /// Each request returns void and delivers its result only through the callback; some
        /// callbacks are optional and default to null.
        /// </summary>
        void RegisterUser(string userName, string password, string displayName, string email, Action<RegisterResponse> callback);
        void AuthenticateUser(string loginUserName, string loginPassword, Action<AuthenticateUserResponse> callback = null);
        void AuthenticateFacebook(string accessToken, string deviceId, Action<AuthenticateUserResponse> callback = null);
        void AuthenticateGameCenter(string playerId, string displayName, string keyUrl, string signature, string salt, string timestamp, string deviceId, Action<AuthenticateUserResponse> callback);
		void AuthenticateGooglePlus(string userId, string authCode, string deviceId, Action<AuthenticateUserResponse> callback);
		void AuthenticateGuest(string deviceId, Action<AuthenticateUserResponse> callback);
		
        void BuyCard(string deckId, string cardId, Action<BuyItemResponse> callback);
        void BuyAvatar(string avatarId, Action<BuyItemResponse> callback);
		void GetUserData(Action<PlayerDataResponse> callback = null);
        void GetServer(Action<ServerDataResponse> callback);
		void GetTournament(Action<TournamentResponse> callback);
		void JoinTeam(int teamId, Action<RegisterToTeamResponse> callback);
		void GetTeam(string teamId, Action<GetTeamResponse> callback);
		void GetTeams(Action<GetTeamsResponse> callback);
		void BuyItem(string itemId, Action<BuyItemResponse> callback);
		void UpdateLocation(string location, bool casino, Action<NetworkResponse> callback);
		void GetInitData(Action<InitDataResponse> callback);
		void DailyBonus(Action<BonusYonisResponce> callback);
		void WaitForLogin(Action callback);
		void ChangeFlag(string flag, bool value, Action<PlayerDataResponse> callback);
		void BuyTicket(City destination, int ticket, int type, Action<BuyItemResponse> callback);
		void ResetLevelUp(Action<PlayerDataResponse> callback);
		void InformTutorialEnd(string type, Action<NetworkResponse> callback = null);
		
        /// <summary>
        /// The server address, port and token are exposed as read-only properties next to the
        /// request methods.
        /// </summary>
        string serverIp { get; }
        string gameToken { get; }
        int port { get; }
    }
	
    public interface IGameController
    {
        void DoOnGameReset(Action action);
        PlayerData playerData { get; }
		
		bool initDataRetreived { get; }
        InitDataResponse initData { get; }
		
        /// <summary>
        /// This is a settable Action, so assigning it replaces any handler set earlier; use += to
        /// add another.
        /// </summary>
        Action onPlayerDataUpdated { get; set; }
        void UpdatePlayerData(PlayerDataResponse data);
		
		List<Store.StoreItemData> storeItemsData { get; }
        Dictionary<string, long> cards { get; }
        void GoToTable(GameLocation location, int cost);
        void GoToSameTable();
        /// <summary>
        /// Returns the table's location, cost, address, port and token in a single call through out
        /// parameters.
        /// </summary>
        void GetTableNetworkData(out GameLocation loc, out int cost, out string ip, out int port, out string token);
		             
		int GetMaxExp(int lvl);
        PersistentData persistentData { get; }
        void ResetGame();
    } 
    
    /// <summary>
    /// NONE is 0, so a SocketErr that was never set reads as no error.
    /// </summary>
    public enum SocketErr {
        NONE,
        REFUSED,
        RESET,
        DISCONNECT,
        NOTCONNECTED,
        CANCELED,
        OTHER,
        UNKNOWN
    }
    
    /// <summary>
    /// ALL_FINE is 0, so a default ErrorType reports success.
    /// </summary>
    public enum ErrorType {
        ALL_FINE,
        PERLIMINARY,
        NETWORK,
        RESULT,
		MID_REQUEST,
		TIMED_OUT
    }
	
	/// <summary>
	/// The values start at 1, so default(InputType), which is 0, matches no member.
	/// </summary>
	public enum InputType {
		PlayTurn = 1,
		UseToken = 2
	}
	
	/// <summary>
	/// The members take implicit values 0 to 7 in declaration order, so inserting one renumbers all
	/// that follow; ToString returns the member name.
	/// </summary>
	public enum ProductIDs {
		standard_400Y,
		standard_1000Y,
		standard_2500Y,
		standard_7000Y,
		standard_15000,
		standard_25000,
		standard_60000,
		standard_140000
	}
    
    public interface IMessageController
    {
        /// <summary>
        /// The three-button form; the overloads below offer fewer buttons and make the negative
        /// callback optional.
        /// </summary>
        void FullMessage(string text, string positive, string negative, string ambiguos, Action onPositive, Action onNegative, Action onAmbiguos);
        void PositiveNegative(string text, string positive, string negative, Action onPositive, Action onNegative = null);
        void YesNo(string text, Action onPositive, Action onNegative = null);
		void YesNo(string text, int lines, UnityEngine.TextAnchor alignment, Action onPositive, Action onNegative = null);
        void OK(string text, Action onOk = null);
        void OK(string text, int lines, Action onOk = null);
    }
    
    public enum PileType
    {
        DrawPile,
        PlayerHandPile,
        PlayerPile,
        OpponentHandPile,
        OpponentPile
    }
	
	/// <summary>
	/// Codes 0 to 23. GameTable.Command repeats them and adds more; the two are separate types, so
	/// a cast is needed between them.
	/// </summary>
	public enum Command
	{
		Ping = 0,
		BeginGame = 1,
		StartTurn = 2,
		EndTurn = 3,
		DealerCard = 4,
		PlayOpponentMove = 5,
		PlayPlayerMove = 6,
		RematchPending = 7,
		StartRematch = 8,
		GameOver = 9,
		InvalidInput = 10,
		EndGame = 11,
		TechnicalLoss = 12,
		Reconnect = 13,
		RoomClosed = 14,
		AddedCard = 15,
		AcceptRematch = 16,
		PlayerExited = 17,
		PlayerForfeit = 18,
		InvalidCardName = 19,
		ClientError = 20,
		InvalidMove = 21,
		JoinGame = 22,
		PlayerLeft = 23
	}
	
	public interface IGlobalStore
	{
		void OpenGlobal();
		void OpenStore(int type);
		void OpenAsTutorial(Action onPurchased);
		void CloseStore();
	}

}

/// <summary>
/// This delegate and ILoginHandler sit in the global namespace, outside Com.SelteTro.Loaded8s, so
/// code can use them without a using directive.
/// </summary>
public delegate bool FlagGet();

public interface ILoginHandler {
	void ReportProgress(string id, float progress);
	void LoadAchievements(Action<Com.SelteTro.Loaded8s.Achievements.SocialAchievementsData> callback);
}
