/*
 * Links the table's piles to the game logic. OnEnable indexes the player and opponent piles and
 * hooks their click and placement events, plus the hand pile's flip event. Placements are then
 * raised as onPlayerCardPlaced or onOpponentCardPlaced with the pile's index. Cards move from the
 * top of the card pool to the hand pile, and from there to a chosen pile, either through a player
 * click on an interactable pile or through PlaceHandCardInPile. SetPileState, DeactivatePiles and
 * the timer helpers let a controller control whose turn it is.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Com.SelteTro.Loaded8s.GameTable {
	public class TableController : MonoBehaviour
	{

		public Pile cardPool;

		public Pile handPile;

		public Timer timer;

		public List<Pile> playerPiles;
		public List<Pile> opponentPiles;

		public TableCardEvent onPlayerCardPlaced;
		public TableCardEvent onOpponentCardPlaced;

		public FlipEvent onHandCardFlipped;

		/// <summary>
		/// Maps each pile to its index in its list; filled in OnEnable and used to report
		/// placements by index.
		/// </summary>
		private Dictionary<Pile, int> playerPilesCrossRef;
		private Dictionary<Pile, int> opponentPilesCrossRef;

		private void Start()
		{
			// Deals the first card from the pool to the player's hand.
			PullCardToHand(true);
		}

		private void OnEnable()
		{
			playerPilesCrossRef = new Dictionary<Pile, int>();
			opponentPilesCrossRef = new Dictionary<Pile, int>();

			for (int p = 0; p < playerPiles.Count; p++)
			{
				Pile pile = playerPiles[p];
				pile.onPileClicked += PlayerPileClicked;
				pile.onCardPlaced += PlayerCardPlaced;
				// Dictionary.Add throws if the same pile is listed twice in one list.
				playerPilesCrossRef.Add(pile, p);
			}
			for (int p = 0; p < opponentPiles.Count; p++)
			{
				Pile pile = opponentPiles[p];
				pile.onPileClicked += OpponentPileClicked;
				pile.onCardPlaced += OpponentCardPlaced;
				opponentPilesCrossRef.Add(pile, p);
			}

			handPile.onCardFlipped += HandPileFlipped;

		}

		/// <summary>
		/// Unsubscribes every handler added in OnEnable, so a re-enable adds each only once.
		/// </summary>
		private void OnDisable()
		{
			foreach (Pile pile in playerPiles)
			{
				pile.onPileClicked -= PlayerPileClicked;
				pile.onCardPlaced -= PlayerCardPlaced;
			}
			foreach (Pile pile in opponentPiles)
			{
				pile.onPileClicked -= OpponentPileClicked;
				pile.onCardPlaced -= OpponentCardPlaced;
			}
			handPile.onCardFlipped -= HandPileFlipped;
		}

		private void PlayerPileClicked(Pile pile)
		{
			Card handCard = handPile.top;
			// Only an interactable hand card moves. Pile raises this click only while the target
			// pile is interactable.
			if (handCard != null && handCard.interactable) pile.PlaceCard(handCard);
		}

		private void OpponentPileClicked(Pile pile)
		{
		}

		private void PlayerCardPlaced(Card card, Pile pile)
		{
			// The pile must be in playerPiles for the lookup to find it, which holds because only
			// those piles are hooked to this handler.
			if (onPlayerCardPlaced != null) onPlayerCardPlaced(playerPilesCrossRef[pile], card);
			
			Debug.Log("Player Card Placed");
		}

		private void OpponentCardPlaced(Card card, Pile pile)
		{
			if (onOpponentCardPlaced != null) onOpponentCardPlaced(opponentPilesCrossRef[pile], card);
			
			Debug.Log("Card Placed");
		}

		public void SetPileState(bool forPlayer, bool[] state)
		{
			List<Pile> piles = forPlayer ? playerPiles : opponentPiles;

			// Indices follow state, so state must not be longer than the pile list.
			// SinglePlayerController passes five flags.
			for (int s = 0; s < state.Length; s++)
			{
				piles[s].interactable = state[s];
			}
		}

		public void PullCardToHand(bool forPlayer)
		{
			Card top = cardPool.top;
			if (top != null)
			{
				handPile.PlaceCard(top);
				// The hand card is interactable only on the player's turn.
				handPile.cardIsInteractable = forPlayer;
			}
		}

		public void PlaceCardInHand(Card card, bool forPlayer)
		{
			if (card != null)
			{
				handPile.PlaceCard(card);
				handPile.cardIsInteractable = forPlayer;
			}
		}
		private void HandPileFlipped(Pile pile)
		{
			if (onHandCardFlipped != null)
			{
				Card card = pile.top;
				if (card != null)
				{
					onHandCardFlipped(card.revealed);
				}
			}
			
		}

		public void PlaceHandCardInPile(int pile, bool forPlayer, bool revealed)
		{
			Card handCard = handPile.top;
			if (handCard != null)
			{
				// The face is set before the card is placed, so the target pile counts it with
				// that face.
				handCard.revealed = revealed;
				if (forPlayer)
				{
					playerPiles[pile].PlaceCard(handCard);
				}
				else
				{
					opponentPiles[pile].PlaceCard(handCard);
				}
			}
		}

		public void DeactivatePiles()
		{ 
			foreach(Pile pile in playerPiles)
			{
				pile.interactable = false;
			}
			foreach (Pile pile in opponentPiles)
			{
				pile.interactable = false;
			}
		}

		public void RunTimer(float time, Action callback=null)
		{
			timer.gameObject.SetActive(true);
			// When the timer ends, it hides itself and then runs the callback.
			timer.RunTimer(time, () =>
			{
				timer.gameObject.SetActive(false);
				if (callback != null) callback();
			});
		}

		public void StopTimer()
		{
			timer.gameObject.SetActive(false);
		}

		public void SetHandCardState(bool interactable)
		{
			handPile.cardIsInteractable = interactable;
		}

		public void PlaceCardInPile(bool forPlayer, Card card, int pileNumber)
		{
			Pile pile = forPlayer ? playerPiles[pileNumber] : opponentPiles[pileNumber];
			pile.PlaceCard(card);
		}

		/// <summary>
		/// Only the player and opponent piles are reset; the card pool and the hand pile keep their
		/// cards.
		/// </summary>
		public void ResetTable()
		{
			foreach (Pile pile in playerPiles)
			{
				pile.Reset();
			}
			foreach (Pile pile in opponentPiles)
			{
				pile.Reset();
			}
		}
	}
	
}
