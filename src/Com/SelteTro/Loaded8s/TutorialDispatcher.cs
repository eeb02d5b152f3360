using System;
using UnityEngine;
using SmartLocalization;

namespace Com.SelteTro.Loaded8s
{
    /// <summary>
    /// Runs the card-table tutorial (GameType.Tutorial) as a fixed list of steps. A step either
    /// shows a message that the player taps away, or deals the player a card from the fixed deck
    /// and points at the one pile it may go to; once it is placed the opponent answers and the
    /// next step follows. Every call is ignored while no tutorial runs.
    /// </summary>
    public static class TutorialDispatcher
    {
        private class Step
        {
            /// <summary>
            /// Localisation key of the message.
            /// </summary>
            public string message;
            /// <summary>
            /// The player pile (0 to 4) the dealt card goes to; -1 for a message step.
            /// </summary>
            public int pile = -1;
            /// <summary>
            /// When set, shown first: the card is to be swiped face down before it is placed.
            /// </summary>
            public string swipeMessage;
            /// <summary>
            /// The opponent pile the opponent's answer goes to; -1 for no answer.
            /// </summary>
            public int opponentPile = -1;
            public bool showPiles;
        }

        /// <summary>
        /// The fixed deck of DrawPile deals 3H, 3C, 9C, QD, 4D, KH, 7H, AH, 8S, JC and the turns
        /// alternate, so the player places 3H, 9C, 4D, 7H and 8S. The opponent fills its piles from
        /// 4 down to 0, as the local opponent does.
        /// </summary>
        private static readonly Step[] steps = new Step[]
        {
            new Step { message = "tutorial-welcome" },
            new Step { message = "tutorial-piles", showPiles = true },
            new Step { message = "tutorial-place-card", pile = 1, opponentPile = 4 },
            new Step { message = "tutorial-place-row", pile = 2, opponentPile = 3 },
            new Step { message = "tutorial-hole-hand", pile = 0, opponentPile = 2 },
            new Step { message = "tutorial-face-down", swipeMessage = "tutorial-swipe", pile = 3, opponentPile = 1 },
            new Step { message = "tutorial-eights", pile = 4, opponentPile = 0 },
            new Step { message = "tutorial-end" }
        };

        private const string WrongMoveMessage = "tutorial-wrong-move";
        private const float TurnDelay = 0.6f;

        private static CardGameController game;
        private static TutorialMessage message;
        private static PlayerPileFocusController pileFocus;
        private static TutorialPlayerFocusController playerFocus;
        private static TutorialGlowyController glowies;

        private static bool running;
        private static int current = -1;
        private static bool waitingForTap;
        private static bool waitingForSwipe;
        private static bool waitingForPlacement;
        private static bool boxShown;

        /// <summary>
        /// False once the tutorial ended or its table was destroyed.
        /// </summary>
        private static bool Running
        {
            get { return running && game != null; }
        }

        public static void StartTutorial(CardGameController controller)
        {
            game = controller;
            message = Find<TutorialMessage>();
            pileFocus = Find<PlayerPileFocusController>();
            playerFocus = Find<TutorialPlayerFocusController>();
            glowies = Find<TutorialGlowyController>();

            running = true;
            current = -1;
            waitingForTap = waitingForSwipe = waitingForPlacement = false;
            boxShown = false;

            // As in the other local modes, the player sits as PlayerOne.
            game.Me = GameTable.Player.PlayerOne;
            game.CurrentPlayer = GameTable.Player.None;
            ClearHighlights();

            // The table made in CardGameController.Start fills its draw pile on its first frame.
            After(TurnDelay, NextStep);
        }

        public static void Skip()
        {
            if (!Running)
            {
                return;
            }
            Finish(false);
        }

        /// <summary>
        /// Called by CardGameController for an accepted placement, before the card is moved.
        /// False refuses a face-up card at the face-down step: a wrong move.
        /// </summary>
        public static bool CardPlaced(bool revealed)
        {
            if (!Running || !waitingForPlacement)
            {
                return true;
            }
            if (revealed && steps[current].swipeMessage != null)
            {
                return false;
            }
            waitingForPlacement = false;
            waitingForSwipe = false;
            ClearHighlights();
            // The pile's glow, lit by DrawCard, goes out with the turn.
            game.GuiController.StopAllGlowy();
            After(TurnDelay, OpponentTurn);
            return true;
        }

        public static void WrongMove()
        {
            if (!Running || !waitingForPlacement)
            {
                return;
            }
            Show(waitingForSwipe ? steps[current].swipeMessage : WrongMoveMessage, false);
            Focus(steps[current].pile);
        }

        public static void Swiped()
        {
            if (!Running || !waitingForSwipe)
            {
                return;
            }
            waitingForSwipe = false;
            Show(steps[current].message, false);
            Focus(steps[current].pile);
        }

        /// <summary>
        /// Called by TutorialMessage when the player taps a fully shown message.
        /// </summary>
        public static void MessageFinished()
        {
            if (!Running || !waitingForTap)
            {
                return;
            }
            waitingForTap = false;
            NextStep();
        }

        private static void NextStep()
        {
            current++;
            waitingForTap = waitingForSwipe = waitingForPlacement = false;
            ClearHighlights();

            if (current >= steps.Length)
            {
                Finish(true);
                return;
            }

            Step step = steps[current];
            if (step.pile < 0)
            {
                if (step.showPiles)
                {
                    ShowAllPiles();
                }
                waitingForTap = true;
                Show(step.message, true);
                return;
            }

            // Only the step's pile is offered. DrawCard reads options 0 to 4 as face up and 5 to 8
            // as face down on piles 1 to 4.
            bool[] options = new bool[9];
            options[step.pile] = true;
            game.CurrentPlayer = game.Me;
            if (game.DrawCard(game.Me, options) == null)
            {
                Finish(true);
                return;
            }

            waitingForPlacement = true;
            if (step.swipeMessage != null)
            {
                waitingForSwipe = true;
                Show(step.swipeMessage, false);
            }
            else
            {
                Show(step.message, false);
            }
            Focus(step.pile);
        }

        private static void OpponentTurn()
        {
            int pile = steps[current].opponentPile;
            if (pile < 0)
            {
                NextStep();
                return;
            }

            game.CurrentPlayer = GameTable.Player.PlayerTwo;
            Card card = game.DrawCard(GameTable.Player.PlayerTwo);
            if (card == null)
            {
                NextStep();
                return;
            }

            // A short wait lets the drawn card show before it is placed.
            After(TurnDelay, () =>
            {
                bool conceal = game.IsConcealNeeded(game.GuiController.table.opponentPiles[pile]);
                game.PlayOpponentMove(card.name, pile, conceal);
                game.CurrentPlayer = game.Me;
                After(TurnDelay, NextStep);
            });
        }

        /// <summary>
        /// Reports the end to the server when a tutorial was due, then returns to the last
        /// location. A skipped tutorial is reported too, so it is not offered again.
        /// </summary>
        private static void Finish(bool completed)
        {
            running = false;
            waitingForTap = waitingForSwipe = waitingForPlacement = false;
            ClearHighlights();
            game.GuiController.StopAllGlowy();
            game.GuiController.IsReadyForMoveInput = false;

            if (completed)
            {
                MixpanelAnalytics.EndTutorial();
            }

            if (boxShown)
            {
                boxShown = false;
                message.ConcealBox(Leave);
            }
            else
            {
                Leave();
            }
        }

        private static void Leave()
        {
            PlayerData data = Toolbox.game.playerData;
            if (data != null && (data.tutorial || data.subTutorial.game))
            {
                Toolbox.network.InformTutorialEnd("game", (response) =>
                {
                    Toolbox.scene.GoToLastLocation();
                });
            }
            else
            {
                Toolbox.scene.GoToLastLocation();
            }
        }

        /// <summary>
        /// Text of a localisation key; a key with no entry is shown as it is.
        /// </summary>
        private static void Show(string key, bool tapToContinue)
        {
            string text = LanguageManager.Instance.GetTextValue(key);
            if (string.IsNullOrEmpty(text))
            {
                text = key;
            }

            if (boxShown)
            {
                message.ChagneMessage(text);
            }
            else
            {
                message.PresentMessage(text);
                boxShown = true;
            }

            // Must follow the message call, which clears the hand.
            if (tapToContinue)
            {
                message.ShowHand();
            }
        }

        private static void Focus(int pile)
        {
            if (pileFocus != null)
            {
                pileFocus.StopAllGlowy();
                pileFocus.PresentGlowy(pile);
            }
            if (playerFocus != null)
            {
                playerFocus.StopAllGlowy();
                playerFocus.PresentGlowy(pile);
            }
            // TutorialGlowyController counts its piles from 1.
            if (glowies != null)
            {
                glowies.StopAllGlowy();
                glowies.PresentGlowy(pile + 1);
            }
        }

        private static void ShowAllPiles()
        {
            if (pileFocus != null)
            {
                pileFocus.AllGlowy();
                pileFocus.AllArrows();
            }
            if (playerFocus != null)
            {
                playerFocus.AllGlowy();
                playerFocus.AllArrows();
            }
            if (glowies != null)
            {
                glowies.AllGlowy();
            }
        }

        private static void ClearHighlights()
        {
            if (pileFocus != null)
            {
                pileFocus.StopAllGlowy();
                pileFocus.StopArrows();
            }
            if (playerFocus != null)
            {
                playerFocus.StopAllGlowy();
                playerFocus.StopArrows();
            }
            if (glowies != null)
            {
                glowies.StopAllGlowy();
            }
        }

        /// <summary>
        /// Runs the action after the delay on the table's controller, unless the tutorial has
        /// ended by then.
        /// </summary>
        private static void After(float seconds, Action action)
        {
            game.StartCoroutine(CardGameController.WaitFor(seconds, () =>
            {
                if (Running)
                {
                    action();
                }
            }));
        }

        /// <summary>
        /// The tutorial's UI lives under the table's GUI, where it may start hidden.
        /// </summary>
        private static T Find<T>() where T : Component
        {
            T found = null;
            if (game.GuiController != null)
            {
                found = game.GuiController.GetComponentInChildren<T>(true);
            }
            if (found == null)
            {
                found = UnityEngine.Object.FindObjectOfType<T>();
            }
            return found;
        }
    }
}
