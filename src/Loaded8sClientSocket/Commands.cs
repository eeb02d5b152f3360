/*
 * Holds one static class of string constants, each equal to its own field name except EndOfFile,
 * so callers can compare and send fixed tokens without retyping literals.
 */
namespace Loaded8sClientSocket {
	using UnityEngine;
	using UnityEngine.UI;
	
	/// <summary>
	/// Because these are const fields, their values are copied into any compiled code that uses
	/// them, so changing a value only takes effect in assemblies that are rebuilt.
	/// </summary>
	public static class Commands {
		public const string BeginGame = "BeginGame";
		public const string StartTurn = "StartTurn";
		public const string EndTurn = "EndTurn";
		public const string DealerCard = "DealerCard";
		public const string PlayOpponentMove = "PlayOpponentMove";
		public const string PlayPlayerMove = "PlayPlayerMove";
		public const string RematchPending = "RematchPending";
		public const string StartRematch = "StartRematch";
		public const string GameOver = "GameOver";
		public const string InvalidInput = "InvalidInput";
		/// <summary>
		/// This is the only token whose value differs from its field name: it is "&lt;EOF&gt;",
		/// with angle brackets, so it must be matched by value.
		/// </summary>
		public const string EndOfFile = "<EOF>";
		public const string InvalidMove = "InvalidMove";
		public const string EndGame = "EndGame";
		public const string TechnicalLoss = "TechnicalLoss";
		public const string Reconnect = "Reconnect";
		public const string RoomClosed = "RoomClosed";
		public const string JoinGame = "JoinGame";
		public const string AddedCard = "AddedCard";
		public const string AcceptRematch = "AcceptRematch";
		public const string PlayerExited = "PlayerExited";
		public const string PlayerForfeit = "PlayerForfeit";
		public const string ClientError = "ClientError";
		public const string InvalidCardName = "InvalidCardName";
		public const string CreateGame = "CreateGame";
		public const string NewTurn = "NewTurn";		
		public const string UpdatedMove = "UpdatedMove";	
		public const string GotCard = "GotCard";
		
	}
	
}
