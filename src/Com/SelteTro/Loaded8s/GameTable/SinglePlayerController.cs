/*
 * Runs an offline game against a random opponent on the table. It turns itself off when Toolbox
 * reports a current location other than None. Otherwise it hooks the table events, builds a random
 * deck and deals the first card after two seconds. Each placement advances that side's TableState,
 * and then the next card is pulled for the other side. The player gets the allowed piles and a
 * 12-second timer that plays a random move when it runs out; the opponent moves at random after
 * 0.5 to 2 seconds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Com.SelteTro.Loaded8s.GameTable {
	public class SinglePlayerController : MonoBehaviour {

		public TableController table;
		
		public CardsController cards;

		public HandEvaluator evaluator;

		public OverlayUIController overlayUI;
		
		public AudioSource cardPlacementSource;

		private TableState player;
		private TableState opponent;
	

		private bool playerTurn;

		private List<string> deck;
		
		private void Start()
		{
			if (Toolbox.scene != null) {
				if (Toolbox.scene.currentLocation.location != Location.None) {
					gameObject.SetActive(false);
					return;
				}
			}
			table.onPlayerCardPlaced += PlayerCardPlaced;
			table.onOpponentCardPlaced += OpponentCardPlaced;
			table.onHandCardFlipped += HandPileCardFlipped;
			deck = cards.CreateRandomDeck();
			
			overlayUI.HideWaitingForPlayer();
			overlayUI.HidePlayers();
			
			
			StartCoroutine(VCo.WaitFor(2, () =>
				{
					ResetTable();
				})
			);
		}

		private void ResetTable()
		{
			player = new TableState();
			opponent = new TableState();
			
			PullRandomCard(true);
		}

		private void PlayerCardPlaced(int pile, Card card)
		{
			if (pile == 0)
			{
				Debug.Log("Settings revealed on placed card");
				// A card placed on pile 0 is always set face down.
				card.revealed = false;
			}

			cardPlacementSource.Play();

			evaluator.EvaluatePile(pile);
			
			// The timer is stopped and the piles are locked, so the player cannot place a second
			// card before the opponent moves.
			table.StopTimer();
			table.DeactivatePiles();

			player.Update(pile);
			
			PullRandomCard(false);
			
			StartCoroutine(VCo.WaitFor(UnityEngine.Random.Range(0.5f, 2), () =>
				{
					DoOpponentTurn();
				})
			);
		}

		private void OpponentCardPlaced(int pile, Card card)
		{
			if (pile == 0)
			{
				Debug.Log("Settings revealed on placed card");
				card.revealed = false;
			}
			cardPlacementSource.Play();
			
			
			table.DeactivatePiles();
			opponent.Update(pile);

			bool[] state = DeterminAllowedPiles(player, table.playerPiles, true);
			table.SetPileState(true, state);

			PullRandomCard(true);
		}

		private void HandPileCardFlipped(bool revealed)
		{
			if (playerTurn)
			{
				bool[] state = DeterminAllowedPiles(player, table.playerPiles, revealed);
				table.SetPileState(true, state);
			}
		}
		
		private bool[] DeterminAllowedPiles(TableState state, List<Pile> piles, bool forRevealedCard)
		{
			// There are five flags, one for each pile index; entries past piles.Count stay false.
			bool[] allowedPiles = new bool[5];
			
			for (int p = 0; p < piles.Count; p++)
			{
				Pile pile = piles[p];
				if (pile.count < 5)
				{
					if (p == 0)
					{
						// Pile 0 accepts a card while holeAllowence is positive, whichever face
						// the card shows.
						if (state.holeAllowence > 0)
						{
							allowedPiles[p] = true;
							continue;
						}
					}
					else
					{
						//If it's not the hole pile
						if (pile.count <= state.line)
						{
							if (forRevealedCard)
							{
								if (pile.revealedCount < 3)
								{
									allowedPiles[p] = true;
									continue;
								}
							}
							else
							{
								if (pile.nonRevealedCount < 2)
								{
									allowedPiles[p] = true;
									continue;
								}
							}
						}
					}
				}

				// Any check that fails ends up here; the continue statements skip this line for
				// allowed piles.
				allowedPiles[p] = false;
			}

			return allowedPiles;
		}

		private void PullRandomCard(bool forPlayer)
		{
			// Random.Range with int bounds leaves out the upper bound, so the result is always a
			// valid deck index.
			int randomCard = Random.Range(0, deck.Count);
			string card = deck[randomCard];
			
			cards.CreateCard(card);
			
			table.PullCardToHand(forPlayer);

			// HandPileCardFlipped reads this to recompute the flags only during the player's turn.
			playerTurn = forPlayer;
			
			//If it's player's turn, we need to determin possible turns and set allowence
			if (forPlayer)
			{

				// The flags are first computed for a revealed card; flipping the hand card
				// recomputes them in HandPileCardFlipped.
				bool[] state = DeterminAllowedPiles(player, table.playerPiles, true);
				table.SetPileState(true, state);

				table.RunTimer(12, () =>
				{
					DoRandomTurn(true);
				});
			}
		}

		private void DoOpponentTurn()
		{
			DoRandomTurn(false);
		}

		void DoRandomTurn(bool forPlayer)
		{
			// A random face is tried first and, if no pile takes it, the other face is tried. When
			// neither fits, no card is placed.
			bool revealed = Random.value > 0.5f;
			TableState state = forPlayer ? player : opponent;
			List<Pile> piles = forPlayer ? table.playerPiles : table.opponentPiles;
			
			bool[] possiblePiles = DeterminAllowedPiles(state, piles, revealed);
			List<int> availablePiles = StateToPiles(possiblePiles);

			if (availablePiles.Count == 0)
			{
				revealed = !revealed;
				possiblePiles = DeterminAllowedPiles(state, piles, revealed);
				availablePiles = StateToPiles(possiblePiles);
			}
			
			if (availablePiles.Count > 0)
			{
				int randomIndex = Random.Range(0, availablePiles.Count);
				int randomAvailablePile = availablePiles[randomIndex];
				
				table.PlaceHandCardInPile(randomAvailablePile, forPlayer, revealed);
			}
		}

		private List<int> StateToPiles(bool[] state)
		{
			List<int> availablePiles = new List<int>();
			
			for (int s = 0; s < state.Length; s++)
			{
				if (state[s])
				{
					availablePiles.Add(s);
				}
			}
			return availablePiles;
		}

		/// <summary>
		/// Turn rules for one side: line limits how tall the non-hole piles may grow, and
		/// holeAllowence counts the placements left on pile 0.
		/// </summary>
		private class TableState
		{
			public int line;
			public int cardsInLine;
			public int holeAllowence = 2;

			/// <summary>
			/// For example, four cards on piles 1 to 4 raise line from 0 to 1, reset cardsInLine
			/// and restore two hole placements. A placement on pile 0 only uses up the allowance.
			/// </summary>
			public void Update(int pile)
			{
				if (pile == 0)
				{
					holeAllowence--;
				}
				else
				{
					cardsInLine++;
					if (cardsInLine >= 4)
					{
						line++;
						holeAllowence = 2;
						cardsInLine = 0;
					}
				}
			}
		}
	}
	
}
