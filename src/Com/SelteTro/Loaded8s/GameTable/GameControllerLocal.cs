/*
 * Declares a Command enum in the GameTable namespace that has the same values 0 to 23 as the outer
 * one and adds NotValid and UpdatePlayers, plus delegates for flip, card and card-placement
 * events.
 */
using UnityEngine;

namespace Com.SelteTro.Loaded8s.GameTable
{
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
		PlayerLeft = 23,
		NotValid = 24,
		
		UpdatePlayers = 25,
	}

	public delegate void FlipEvent(bool revealed);
	public delegate void CardEvent(Card card);
	public delegate void CardPlacementEvent(Card card, Pile pile);
}
