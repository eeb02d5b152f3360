/*
 * Runs the table scene for a networked game. Start reads the connection settings, starts
 * ClientServerProtocol and registers this object as its message handler; the protocol then calls
 * these handler methods on the main thread as server commands arrive. Each handler updates the
 * table, cards, timer and overlay, and its bool result decides whether the protocol acknowledges
 * the command or reports ClientError. Local input comes back through table and overlay events, and
 * a placed card is reported with protocol.AddCard. gameState moves through Pending, Playing,
 * Rematch and Over, and it decides whether leaving counts as a forfeit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Random = UnityEngine.Random;
using Com.SelteTro.Loaded8s.Practice;
using Com.SelteTro.Loaded8s.Tools;

namespace Com.SelteTro.Loaded8s.GameTable
{
    [RequireComponent(typeof(ClientServerProtocol))]
    public class MultiPlayerController : MonoBehaviour, IProtocolMessageHandler
    {
        //Class variables
        private Player me;
        private ClientServerProtocol protocol;
        public OverlayUIController overlayUI;
        public CardsController cardsPool;
        public TableController table;
        public HandEvaluator evaluator;
        public WinnerFlags playerWinFlags;
        public WinnerFlags opponentWinFlags;

        [Header("Maybe should not be here")]
        public AudioSource cardPlacementSource;
        public HintMessanger hintMessanger;

        //Maybe should be local variables
        private Player currentTurn;
        private float turnTime;
        private bool leaving = false;
        /// <summary>
        /// Per-pile masks for the five piles, marking where the current card may go face up
        /// (revealedPiles) or face down (nonRevealedPiles). DealerCard rebuilds them on the local
        /// player's turn.
        /// </summary>
        private bool[] revealedPiles;
        private bool[] nonRevealedPiles;
        /// <summary>
        /// The card dealt this turn. EndTurn sets it to null, after which the move handlers return
        /// false.
        /// </summary>
        private Card currentCard;
        private GameState gameState;
        //Set by game launcher
        private string ip;
        private int port;
        private string token;
        private int cost;
        private GameLocation location;

        /// <summary>
        /// Pending until BeginGame, Playing during play, Rematch after EndGame, and Over after
        /// GameOver or TechnicalLoss.
        /// </summary>
        private enum GameState { Pending, Playing, Rematch, Over}

        private void Start()
        {
            // Without a scene location, the object is turned off and no connection is made.
            if (Toolbox.scene == null || Toolbox.scene.currentLocation.location == Location.None)
            {
                gameObject.SetActive(false);
                return;
            }

            // The out parameters fill the fields that Init uses, plus the cost used later for the
            // NewGame checks.
            Toolbox.game.GetTableNetworkData(out location, out cost, out ip, out port, out token);
            //Set up networking
            protocol = GetComponent<ClientServerProtocol>();
            // onDisconnect is hooked before Init, and messageHandler is set right after it. That
            // is early enough because messages are processed only in the protocol's Update, which
            // runs on this same thread.
            protocol.onDisconnect += ForcefullyDisconnected;
            protocol.Init(ip, port, token, cost, location);
            protocol.messageHandler = this;

            overlayUI.ShowWaitingForPlayer();
            overlayUI.HidePlayers();
            gameState = GameState.Pending;
        }

        //events
        private void OnEnable()
        {
            overlayUI.onExitClicked += ExitGame;
            overlayUI.onNewGameClicked += NewGame;
            overlayUI.onRematchClicked += Rematch;
        }

        private void OnDisable()
        {
            overlayUI.onExitClicked -= ExitGame;
            overlayUI.onNewGameClicked -= NewGame;
            overlayUI.onRematchClicked -= Rematch;
        }

        private void ForcefullyDisconnected()
        {
            // Reached through onDisconnect when the protocol gives up reconnecting; user data is
            // refreshed before the scene returns to the last location.
            Toolbox.message.OK("failed-connect", () =>
            {
                Toolbox.network.GetUserData((userRes) =>
                {
                    Toolbox.scene.GoToLastLocation();
                });
            });
        }

        private void NewGame()
        {
            Toolbox.game.GoToSameTable();
        }

        private void Rematch()
        {
            protocol.AcceptRematch();
        }
        
        //private methods
        private bool HaveAvailablePiles(bool[] pileState)
        {
            // Stops at the first true flag; an empty array gives false.
            for (int i = 0; i < pileState.Length; i++)
            {
                if (pileState[i])
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The table fires this when the hand card is flipped, and the piles are re-activated from
        /// the mask for the new face.
        /// </summary>
        private void PlayerFlippedCard(bool revealed)
        {
            SetPileState(revealed);
        }

        /// <summary>
        /// Replaces each opponent pile card, by pile and position, with the card named in the
        /// end-game data.
        /// </summary>
        private void SwapPileCards(List<Pile> piles, EndGameData data)
        {
            for (int i = 0; i < data.opponentPiles.Length; i++)
            {
                for (int j = 0; j < data.opponentPiles[i].cards.Length; j++)
                {
                    //Get the correct card
                    Card c = cardsPool.GetCard(data.opponentPiles[i].cards[j].name);
                    piles[i].cardsInPile[j].SwitchCard(c);
                }
            }
        }

        private void SetPileState(bool revealed)
        {
            if (revealed)
                table.SetPileState(true, revealedPiles);
            else
                table.SetPileState(true, nonRevealedPiles);
        }

        /// <summary>
        /// Decides the face reported for the placed card. Pile 0 is always sent face down. On other
        /// piles, a face the pile does not allow is switched; for example, a face-up card dropped
        /// on pile 2 while revealedPiles[2] is false is sent face down.
        /// </summary>
        private void PlayerCardPlaced(int pile, Card card)
        {
            if (pile == 0)
            {
                card.revealed = false;
            }
            else if (card.revealed)
            {
                if (!revealedPiles[pile])
                {
                    card.revealed = false;
                }
            }
            else
            {
                if (!nonRevealedPiles[pile])
                {
                    card.revealed = true;
                }
            }
            // The method turns the piles off and unsubscribes itself, so only one placement is
            // reported until InvalidMove subscribes it again.
            protocol.AddCard(pile, card.revealed);
            table.DeactivatePiles();
            table.onPlayerCardPlaced -= PlayerCardPlaced;

            cardPlacementSource.Play();
        }

        /// <summary>
        /// Outside Playing, the exit is reported and the scene is left at once. During play a
        /// confirmation dialog is shown, and only the callback passed last forfeits and leaves.
        /// </summary>
        private void ExitGame()
        {
            if (gameState != GameState.Playing)
            {
                protocol.PlayerExited();
                LeaveLocation();
            }
            else
            {
                Toolbox.message.PositiveNegative("leave-game", "no", "yes", null, 
                () =>
                {
                    //PLAYER FORFEITED, TELL SERVER
                    protocol.PlayerForfeit();
                    LeaveLocation();
                });
            }
        }

        //leave the game and go back to the shop
        private void LeaveLocation()
        {
            Debug.LogError("LEAVING LOCATION");
            // leaving makes every call after the first do nothing.
            if (!leaving)
            {
                leaving = true;
                Toolbox.network.GetUserData((userRes) =>
                {
                    Toolbox.scene.GoToLastLocation();
                });
                Toolbox.tournament.UpdateTournamentData(null);
            }
        }

        //Set up game, returns false inf fatal error
        public bool BeginGame(Player iAm, string deck, float turnTime, GamePlayerData otherPlayer)
        {
            // Returning false makes the protocol answer BeginGame with ClientError instead of
            // acknowledging it.
            if (iAm == Player.UnKnown)
            {
                Debug.Log("iAm = " + iAm);
                return false;
            }
            me = iAm;

            // A deck that SetDeck rejects fails the start before any table state is reset.
            if (!cardsPool.SetDeck(deck))
            {
                Debug.Log("Set deck failed on deck " + deck);
                return false;
            }

            table.ResetTable();
            playerWinFlags.Reset();
            opponentWinFlags.Reset();

            overlayUI.CloseEndGameScreen();
            evaluator.ResetPiles();
            overlayUI.HideWaitingForPlayer();
            overlayUI.SetPlayerData(Toolbox.game.playerData);
            overlayUI.SetOpponentData(otherPlayer);
            overlayUI.ShowPlayers();

            this.turnTime = turnTime;
            gameState = GameState.Playing;

            MixpanelAnalytics.StartGame();

            return true;
        }

        //handle turn events
        public bool StarTurn(Player who)
        {
            currentTurn = who;
            return true;
        }

        public bool DealerCard(StartTurnData turnData)
        {
            currentCard = cardsPool.CreateCard(turnData.card);
            hintMessanger.SetHint(turnData);
            // Only when StarTurn recorded the local player does this side get active piles, the
            // timer-expiry action and the placement events.
            bool iAmStartPlayer = me == currentTurn;

            if (iAmStartPlayer)
            {
                // Worked example: options {T,T,F,F,F, F,F,T,F} give revealedPiles {T,T,F,F,F}.
                // Options 5 to 8 map to piles 1 to 4 and pile 0 is copied, so nonRevealedPiles is
                // {T,F,F,T,F}, and the activated piles are their union {T,T,F,T,F}. options
                // therefore needs at least nine entries.
                bool[] toActivate = new bool[5];
                revealedPiles = new bool[5];
                for (int i = 0; i < revealedPiles.Length; i++)
                {
                    toActivate[i] = revealedPiles[i] = turnData.options[i];
                }

                nonRevealedPiles = new bool[5];
                nonRevealedPiles[0] = revealedPiles[0];
                for (int i = 1; i < nonRevealedPiles.Length; i++)
                {
                    nonRevealedPiles[i] = turnData.options[i + 4];
                    toActivate[i] |= nonRevealedPiles[i];
                }

                table.SetPileState(true, toActivate);

                //show timer if its my turn
                table.RunTimer(turnTime / 1000, () =>
                {
                    // When the local timer runs out, the hand card becomes non-interactive and is
                    // blackened; PlayerMove whitens it again.
                    table.handPile.cardIsInteractable = false;
                    currentCard.BlackenCard();
                });

                //subscribe when card is placed down
                table.onPlayerCardPlaced += PlayerCardPlaced;
                table.onHandCardFlipped += PlayerFlippedCard;
            }
            else//Not my turn, turn off card interactions
            {
                table.DeactivatePiles();
                table.onHandCardFlipped -= PlayerFlippedCard;

                //show waiting for opponent message but no actual timer, time is set by servers' timer
                table.RunTimer(turnTime / 1000, null);
            }
        
            // The flag passed is whether it is the local player's turn.
            table.PullCardToHand(iAmStartPlayer);

            return true;
        }

        /// <summary>
        /// Applies the placement from PlayPlayerMove, using the pile and face the server sent
        /// rather than those chosen locally.
        /// </summary>
        public bool PlayerMove(int pile, bool revealed)
        {
            if(currentCard == null)
            {
                return false;
            }

            //STOP TIMER FOR ALL
            table.StopTimer();
            //Unsubscribe incase time ran out
            table.onPlayerCardPlaced -= PlayerCardPlaced;

            //Complete the placement move
            currentCard.WhitenCard();
            currentCard.revealed = revealed;
            table.PlaceCardInPile(true, currentCard, pile);
            evaluator.EvaluatePile(pile);

            return true;
        }

        /// <summary>
        /// The dealt card is swapped for the card the server names before it is placed in the
        /// opponent's pile.
        /// </summary>
        public bool OpponentMove(int pile, string card)
        {
            if (currentCard == null)
            {
                return false;
            }

            cardPlacementSource.Play();
            table.StopTimer();

            //Set card
            currentCard.SwitchCard(cardsPool.GetCard(card));

            //Complete the placement move
            table.PlaceCardInPile(false, currentCard, pile);

            return true;
        }

        public bool EndTurn()
        {
            currentCard = null;
            table.DeactivatePiles();
            return true;
        }
        
        /// <summary>
        /// The end screen opens only after the user data refresh returns, with the local player
        /// written as the winner. NewGame is offered only when myYonies is at least cost; for
        /// example, 150 against a cost of 100 offers it.
        /// </summary>
        public bool TechnicalLoss(EndGameData data)
        {
            Toolbox.network.GetUserData((PlayerDataResponse res) =>
            {
                data.winner = me;
                overlayUI.OpenEndGameScreen(data, me, (Toolbox.game.playerData.myYonies >= cost) ? RematchState.NewGame : RematchState.None);
                overlayUI.HidePlayers();
                gameState = GameState.Over;
            });
            return true;
        }

        //revert move, it was not accepted
        public bool InvalidMove()
        {
            // With a card in play, the card goes back to the hand, the piles for its current face
            // are re-activated and PlayerCardPlaced is subscribed again so the player can retry.
            // Without a card in play it returns false.
            if (currentCard == null)
            {
                return false;
            }

            SetPileState(currentCard.revealed);

            table.PlaceCardInHand(currentCard, currentTurn == me);
            table.onPlayerCardPlaced += PlayerCardPlaced;
            return true;
        }

        //change ui to indicate waiting for the other player to continue
        public bool RematchPending()
        {
            overlayUI.SetRematchPendingState();
            return true;
        }

        //change ui to show game is over and nobody wants a rematch
        public bool GameOver()
        {
            overlayUI.SetGameOverState();
            gameState = GameState.Over;
            return true;
        }

        //Game is over, here are the results and a choice for another match
        public bool EndGame(EndGameData data)
        {
            // gameState becomes Rematch at once, while the end screen, pile swaps and flags wait
            // for the user data refresh.
            gameState = GameState.Rematch;
            hintMessanger.Close();
			if (Toolbox.game.playerData.tutorial && location == GameLocation.Practice)
			{
				Toolbox.network.InformTutorialEnd("game");
			}

			Toolbox.network.GetUserData((PlayerDataResponse res) =>
			{
				// The choice goes in this order: Rematch when data.playAgain is set, otherwise
				// NewGame when myYonies covers cost, otherwise None.
				RematchState state = RematchState.None;
				if (data.playAgain)
				{
					state = RematchState.Rematch;
				}
				else if (Toolbox.game.playerData.myYonies >= cost)
				{
					state = RematchState.NewGame;
				}


				overlayUI.OpenEndGameScreen(data, me, state);
				overlayUI.HidePlayers();
				SwapPileCards(table.opponentPiles, data);
				playerWinFlags.ShowFlags(data.winPiles.player);
				opponentWinFlags.ShowFlags(data.winPiles.opponent);

				MixpanelAnalytics.EndGame();
			});
            return true;
        }

        public bool UpdatePlayers(OpponentData opponent)    
        {
            // Waits for the refreshed user data before showing the local player's data next to the
            // opponent's yonis.
            Toolbox.network.GetUserData((PlayerDataResponse res) =>
            {
                overlayUI.SetOpponentYonis(opponent.opponentYonis);
                overlayUI.SetPlayerData(Toolbox.game.playerData);
            });
            return true;
        }

        public bool PlayerExited()
        {
            Toolbox.network.GetUserData((PlayerDataResponse res) =>
            {
                // LeaveLocation and NewGame are the dialog's two choices.
                Toolbox.message.FullMessage("player-left", null, "to-last", "new-game", null, LeaveLocation, NewGame);
            });
            return true;
        }
    }
}
