/*
 * Runs one card-game scene: Start settles the mode (local practice, draw-deck building, tutorial
 * or network), builds the table through the GuiController, and Update runs the turn timer. In
 * local mode Update calls SimpleSingleTurn while waitingForTurn is set; it swaps players and deals
 * through DrawCard. The player's drop passes CheckPlayerMove, then PlayPlayerMove, which ranks the
 * pile with EvaluatePile, and the opponent card lands through PlayOpponentMove. In network and
 * draw-deck modes drops go to LocalNetworkController. DrawCard fills availablePiles for
 * CheckPlayerMove to read, so a draw must come before a drop; the row counters behind it persist
 * until a local game restarts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

namespace Com.SelteTro.Loaded8s
{
    public class CardGameController : MonoBehaviour
    {
        /// <summary>
        /// Holds the first controller that ran Awake. DrawCard and EvaluatePile reach the GUI
        /// through this reference rather than through the current object.
        /// </summary>
        private static CardGameController instance = null;
        /// <summary>
        /// Assigned in the inspector. The GuiController setter does not look at this field when
        /// deciding whether a value was already given, so its first call still replaces an
        /// inspector value.
        /// </summary>
        [SerializeField] private GuiController guiController;
        private string cardsString;
        private string dealerCard;
        public static CardGameController Instance
        {
            get
            {
                return instance;
            }

            private set
            {
                instance = value;
            }
        }
        public GuiController GuiController
        {
            get
            {
                return guiController;
            }
            set
            {
                // One-time assignment: the first call stores the value and raises
                // isGuiControllerSet, and every later call only logs an error and keeps the old
                // controller.
                if (!isGuiControllerSet)
                {
                    guiController = value;
                    isGuiControllerSet = true;
                }
                else
                {
                    Debug.LogError("CardGameController.GuiController.set: GuiController already set. Cannot set it again", gameObject);
                }
            }
        }
        public string CardsString
        {
            get
            {
                return cardsString;
            }

            set
            {
                cardsString = value;
            }
        }
        public string DealerCard
        {
            get
            {
                return dealerCard;
            }

            set
            {
                dealerCard = value;
            }
        }
        /// <summary>
        /// Whose turn it is in local play. BeginGame leaves it at None, so the first
        /// SimpleSingleTurn goes to the else branch and hands the turn to PlayerOne.
        /// </summary>
        [SerializeField] private GameTable.Player currentPlayer;
        public GameTable.Player CurrentPlayer
        {
            get
            {
                return currentPlayer;
            }

            set
            {
                currentPlayer = value;
            }
        }
        /// <summary>
        /// The seat this client plays. DrawCard, EndTurn and ViewWinner compare against it;
        /// BeginGame fixes it to PlayerOne in the local, draw-deck and tutorial modes.
        /// </summary>
        private GameTable.Player me;
        public GameTable.Player Me
        {
            get
            {
                return me;
            }

            set
            {
                me = value;
            }
        }
        private int playerLevel = 1;
        public int PlayerLevel
        {
            get
            {
                return playerLevel;
            }

            set
            {
                playerLevel = value;
            }
        }
        /// <summary>
        /// Start may replace the inspector value: Tutorial when the current location is a tutorial,
        /// Network when a room id exists.
        /// </summary>
        [SerializeField] private GameType gameType;
        public GameType GameType
        {
            get
            {
                return gameType;
            }

            set
            {
                gameType = value;
            }
        }
        [Header("Audio")]
        public AudioSource cardLand;
        /// <summary>
        /// Each value is mapped to an AudioSource in PlaySound.
        /// </summary>
        public enum Sound
        {
            CardLand
        }
        /// <summary>
        /// Local dealing counters shared by CanAddHoleHandPile and CanAddToPlayerPile. row counts
        /// completed rounds over piles 1 to 4, countInRow counts grants within the round and
        /// holeHandInRow counts hole-pile grants in that round. Only the restart in
        /// SinglePlayerPlayTurn zeroes them.
        /// </summary>
        private int row = 0;
        private int countInRow = 0;
        private int holeHandInRow = 0;
        /// <summary>
        /// Seconds per turn. BeginGame overwrites it with its turnTime argument.
        /// </summary>
        private float turnLength = 8f;
        /// <summary>
        /// Time.time when the running turn began, as given to StartTurn. Update counts down from
        /// it.
        /// </summary>
        private float startOfTurn;

        private bool isGuiControllerSet;
        private bool waitingForTurn = false;
        /// <summary>
        /// Last opponent pile filled by PlayOpponentMove. Starting at -1 makes the first local
        /// opponent card go to pile 4.
        /// </summary>
        private int lastOpponentPileAdded = -1;
        /// <summary>
        /// One entry per player pile, indexed by pile number 0 to 4. Start allocates it all false,
        /// and each draw for this player replaces it.
        /// </summary>
        private bool[] availablePiles;
        /// <summary>
        /// Last argument to EndGame; it is only stored.
        /// </summary>
        private bool canAnotherGame = false;
        /// <summary>
        /// Set by ViewWinner and cleared by BeginGame. ExitCardGame uses it to choose between a
        /// plain exit and a forfeit.
        /// </summary>
        private bool isGameEnded = false;
        /// <summary>
        /// One-shot permission for AcceptRematch, granted by ViewWinner.
        /// </summary>
        private bool enableRematch = false;

        private void Awake()
        {
            // Only the first controller to wake keeps the static reference. A later one logs and
            // removes its own component.
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Debug.Log("(GameObject)" + this.gameObject.name + ".CardGameController.Awake: Another instance already exists in GameObject \"" +
                    instance.gameObject.name + "\". Destroying this gameObject.", instance.gameObject);
                Destroy(this);
            }
        }

        private void Start()
        {

            /* Temporarly telling the CardGameController what kind of game we are playing here
             * until we figure out a more elegant way to communicate the game type from lobby
             * to the card game controller. */

            if (GameController.Instance.networkController.dataRetrieved)
            {
                // Tutorial mode is taken from the current location only once the network
                // controller reports its data as retrieved.
                if (Toolbox.scene.currentLocation.type == LocationType.Tutorial)
                {
                    gameType = GameType.Tutorial;
                }
            }

            // A room id upgrades a local or draw-deck setup to a network game, so the branches
            // below see Network.
            if (gameType == GameType.Undefined || gameType == GameType.CreateDrawDeck)
            {
                if ((GameController.Instance != null) && !string.IsNullOrEmpty(GameController.Instance.networkController.roomID))
                {
                    gameType = GameType.Network;
                }
            }

            if (gameType == GameType.Undefined)
            {
                // Local practice starts at once with 8-second turns. BeginGame sets
                // waitingForTurn, so the next Update deals the first card.
                BeginGame(8f);
                guiController.CreateTable();
            }
            else if (gameType == GameType.CreateDrawDeck)
            {
                BeginGame(8f);
                guiController.CreateTable();
                // In draw-deck mode the draw pile is told to fill blanks.
                guiController.table.drawPile.FillBlanks = true;
            }
            else if (gameType == GameType.Tutorial)
            {
                // The tutorial hides both profiles and the timer and does not call BeginGame. Its
                // flow is handed to TutorialDispatcher.
                guiController.opponentProfileController.gameObject.SetActive(false);
                guiController.playerProfileController.gameObject.SetActive(false);
                guiController.Timer.gameObject.SetActive(false);

                // The skip button appears only while the player's tutorial flag is false.
                if (!GameController.Instance.playerData.tutorial)
                {
                    guiController.skip.gameObject.SetActive(true);
                }

                guiController.CreateTable();
                guiController.backButton.gameObject.SetActive(false);
                TutorialDispatcher.StartTutorial(this);
            }
            else
            {
                // A network game without a room cannot run, so the scene returns to the last
                // casino. The early return also skips allocating availablePiles.
                if ((GameController.Instance == null) || string.IsNullOrEmpty(GameController.Instance.networkController.roomID))
                {
                    Toolbox.scene.GoToLastCasino();
                    return;
                }
            }

            // Five piles, all closed until the first draw for this player sets them.
            availablePiles = new bool[5];
        }

        private void Update()
        {
            // The local turn loop: PlayPlayerMove and PlayOpponentMove set waitingForTurn, and
            // this call passes the turn on.
            if (gameType == GameType.Undefined && waitingForTurn)
            {
                SimpleSingleTurn();
            }

            if (gameType != GameType.Tutorial)
            {
                // Remaining time is turnLength minus time since startOfTurn. With turnLength 8 and
                // a turn begun at 10 s, at 15 s it is 3 and the bar shows 3 of 8; after 18 s the
                // display stays at 0.
                float timer = turnLength - (Time.time - startOfTurn);
                guiController.Timer.SetTimer(timer > 0 ? timer : 0, turnLength);
                if (timer <= 0)
                {
                    // Once time runs out, the card still in hand is moved onto the hand pile,
                    // greyed out and locked against input. This repeats every frame while a card
                    // remains there.
                    if (GuiController.table.playerHandPile.GetTopCard() != null)
                    {
                        GuiController.table.playerHandPile.GetTopCard().MoveToPile(GuiController.table.playerHandPile, false);
                        GuiController.table.playerHandPile.grayCover.SetActive(true);
                        GuiController.IsReadyForMoveInput = false;
                        GuiController.ResetHandCard();
                        GuiController.table.drawPile.StopPulsing();
                    }
                }
            }
        }

        /// <summary>
        /// Alternates the current player and plays a turn. From None or PlayerTwo the turn goes to
        /// PlayerOne, and from PlayerOne to PlayerTwo. waitingForTurn is cleared first so Update
        /// does not fire again until a move sets it.
        /// </summary>
        public void SimpleSingleTurn()
        {
            Debug.Log(currentPlayer + " " + Me);
            if (currentPlayer == GameTable.Player.PlayerOne)
            {
                currentPlayer = GameTable.Player.PlayerTwo;
            }
            else
            {
                currentPlayer = GameTable.Player.PlayerOne;
            }
            waitingForTurn = false;
            SinglePlayerPlayTurn();
        }

        /// <summary>
        /// Frame-based delay meant for StartCoroutine. It subtracts Time.deltaTime each frame and
        /// then runs callback once. A time of 0 or less runs the callback on the first step without
        /// yielding.
        /// </summary>
        static public IEnumerator WaitFor(float time, System.Action callback)
        {
            while (time > 0)
            {
                yield return null;
                time -= Time.deltaTime;
            }
            callback();
        }

        public void Reconnect()
        {
            LocalNetworkController.instance.Reconnect();
        }

        /// <summary>
        /// Starts a turn: the timer is shown for the given player, and startOfTurn is stored for
        /// the countdown in Update. Passing Time.time gives a full turnLength. None is refused and
        /// returns false.
        /// </summary>
        public bool StartTurn(GameTable.Player currentPlayer, float startOfTurn)
        {
            if (currentPlayer == GameTable.Player.None)
            {
                Debug.LogError("CardGameController.StartTurn(): Player cannot be none.", gameObject);
                return false;
            }

            GuiController.Timer.EnableTimer(currentPlayer);
            this.startOfTurn = startOfTurn;

            return true;
        }

        public bool EndTurn(GameTable.Player currentPlayer)
        {
            // The timer is switched off before the None check, so even a refused call stops it.
            GuiController.Timer.DisableTimer();

            if (currentPlayer == GameTable.Player.None)
            {
                Debug.LogError("CardGameController.EndTurn(): Player cannot be none.", gameObject);
                return false;
            }

            // Glow highlights belong to this player's draw, so they are cleared only when this
            // player's turn ends.
            if (currentPlayer == Me)
            {
                GuiController.StopAllGlowy();
            }

            return true;
        }

        public void EndGame(bool canNewGame)
        {
            canAnotherGame = canNewGame;
            // With a new game allowed, the rematch UI is shown; otherwise the GUI's game-over path
            // runs.
            if (canAnotherGame)
            {
                guiController.RematchTime();
            }
            else
            {
                GameOver();
            }
        }

        public void ViewWinner(GameTable.Player winner, string addedYonis, string bonusYonis, string juicePoints, string experience, string teamExperience, string bestHandType, string winBy, string[] bestHandCards = null)
        {
            // The winner is compared with this client's seat to choose the win or loss layout.
            bool win = winner == me;
            // Marking the game ended makes ExitCardGame leave without a forfeit dialog, and
            // enableRematch lets AcceptRematch act once.
            isGameEnded = true;
            enableRematch = true;
            BlurFader.BlurAll();

            // Refresh the player data, because the new exp/yonis will exceed
            // what is stored on the client currently and cause their UI to be wrong.
            GameController.Instance.networkController.GetUserData((userRes) => {
                // The end screen opens only inside the user-data callback, after fresh data has
                // arrived.
                guiController.endGameScreen.SlideIn();
                guiController.gamePlayers.SetActive(false);
                guiController.endGameScreen.SetUi(win, addedYonis, bonusYonis, juicePoints, teamExperience, experience, bestHandType, winBy, bestHandCards);
            });
        }

        /// <summary>
        /// Names the opponent's cards already on the table. Each entry i must hold a "cards" list
        /// of dictionaries with a "name" key; entry i maps to opponent pile i and card j to
        /// position j. Positions without a card are skipped.
        /// </summary>
        public void ViewOpponentPiles(IDictionary[] opponentPiles)
        {
            PlayerPile[] tableOpponentPiles = GuiController.table.opponentPiles;
            IList[] cards = new IList[opponentPiles.Length];
            for (int i = 0; i < cards.Length; i++)
            {
                cards[i] = (IList)opponentPiles[i]["cards"];
                IDictionary[] cardsDic = new IDictionary[cards[i].Count];
                for (int j = 0; j < cardsDic.Length; j++)
                {
                    cardsDic[j] = (IDictionary)cards[i][j];
                    Card c = tableOpponentPiles[i].GetCard(j);
                    if (c != null)
                    {
                        c.SetIdentity((string)cardsDic[j]["name"], false);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the table after reconnecting. Each listed card is drawn from the draw pile to
        /// the proper hand, given its name and face from the data, and moved onto its pile. The
        /// draw pile must hold at least as many cards as the lists name.
        /// </summary>
        public bool SetPilesOnReconnect(IDictionary[] playerPiles, IDictionary[] opponentPiles)
        {
            guiController.CreateTable();

            PlayerPile[] tablePlayerPiles = GuiController.table.playerPiles;
            PlayerPile[] tableOpponentPiles = GuiController.table.opponentPiles;
            IList[] cards = new IList[playerPiles.Length];

            for (int i = 0; i < cards.Length; i++)
            {
                cards[i] = (IList)playerPiles[i]["cards"];

                Debug.Log("CardGameController.SetPilesOnReconnect(): pPilesDic[i][\"cards\"] " + playerPiles[i]["cards"]);

                IDictionary[] cardsDic = new IDictionary[cards[i].Count];

                for (int j = 0; j < cardsDic.Length; j++)
                {
                    Debug.Log("CardGameController.SetPilesOnReconnect(): cards[i][j] " + cards[i][j]);

                    cardsDic[j] = (IDictionary)cards[i][j];
                    // Drawing for this player also recomputes availablePiles and the glows, and
                    // advances the row counters through CanAddToPiles.
                    Card c = DrawCard(Me);
                    // The stored "revealed" flag is applied only when SetIdentity reports success.
                    if (c.SetIdentity((string)cardsDic[j]["name"], true))
                    {
                        Debug.Log("CardGameController.SetPilesOnReconnect(): ((string)cardsDic[j][\"name\"]) " + ((string)cardsDic[j]["name"]));
                        c.Revealed = (bool)cardsDic[j]["revealed"];
                    }
                    c.MoveToPileOnBackup(tablePlayerPiles[i]);
                }
            }

            cards = new IList[opponentPiles.Length];
            for (int i = 0; i < cards.Length; i++)
            {
                cards[i] = (IList)opponentPiles[i]["cards"];

                Debug.Log("CardGameController.SetPilesOnReconnect(): pPilesDic[i][\"cards\"] " + opponentPiles[i]["cards"]);

                IDictionary[] cardsDic = new IDictionary[cards[i].Count];

                for (int j = 0; j < cardsDic.Length; j++)
                {
                    Debug.Log("CardGameController.SetPilesOnReconnect(): cards[i][j] " + cards[i][j]);

                    cardsDic[j] = (IDictionary)cards[i][j];
                    // The opponent is whichever of PlayerOne and PlayerTwo this client is not.
                    GameTable.Player opponent = (Me == GameTable.Player.PlayerOne) ? GameTable.Player.PlayerTwo : GameTable.Player.PlayerOne;
                    Card c = DrawCard(opponent);
                    if (c.SetIdentity((string)cardsDic[j]["name"], false))
                    {
                        Debug.Log("CardGameController.SetPilesOnReconnect(): ((string)cardsDic[j][\"name\"]) " + ((string)cardsDic[j]["name"]));
                        c.Revealed = (bool)cardsDic[j]["revealed"];
                    }
                    c.MoveToPileOnBackup(tableOpponentPiles[i]);
                }
            }

            return true;
        }

        /// <summary>
        /// Plays the opponent's card: the top card of the opponent hand pile is named, concealed
        /// when asked and added to the opponent pile at the given index. Returns false when the
        /// hand is empty.
        /// </summary>
        public bool PlayOpponentMove(string card, int pile, bool conceal = false)
        {
            Card c = GuiController.table.opponentHandPile.GetTopCard();
            if (c != null)
            {
                c.SetIdentity(card, false);

                if (conceal)
                    c.ConcealCard(false);

                c.AddToPile(GuiController.table.opponentPiles[pile]);

                // SinglePlayerPlayTurn picks the next local opponent pile from this value. Setting
                // waitingForTurn lets Update pass the turn back.
                lastOpponentPileAdded = pile;
                waitingForTurn = true;

                return true;
            }
            else
            {
                Debug.LogError("CardGameController.PlayOpponentMove(): Cannot play opponent turn because there's no card in the opponentHandPile",
                    GuiController.table.opponentHandPile.gameObject);
                return false;
            }
        }

        public bool PlayPlayerMove(int pileNmuber, bool revealed)
        {
            // The flip button and grey cover are cleared even if the hand turns out to be empty.
            guiController.flipButton.gameObject.SetActive(false);
            GuiController.table.playerHandPile.grayCover.SetActive(false);
            Card c = GuiController.table.playerHandPile.GetTopCard();
            if (c == null)
            {
                Debug.LogError("CardGameController.PlayPlayerMove: There is no card in the hand pile.", GuiController.table.playerHandPile.gameObject);
                return false;
            }

            // Input is locked and the pulsing stopped before the move, so no second drop is taken
            // while the card settles.
            GuiController.IsReadyForMoveInput = false;
            GuiController.ResetHandCard();
            GuiController.table.drawPile.StopPulsing();

            // Face-up or face-down is applied only after the card is in the pile. EvaluatePile
            // then sees the final pile, and setting waitingForTurn lets Update move on.
            if (c.AddToPile(GuiController.table.playerPiles[pileNmuber]))
            {
                if (revealed)
                {
                    c.RevealCard(false);
                }
                else
                {
                    c.ConcealCard(false);
                }

                EvaluatePile(GuiController.table.playerPiles[pileNmuber]);
                waitingForTurn = true;
                return true;
            }
            else
            {
                Debug.Log("CardGameController.PlayPlayerMove(): Couldn't add to target pile");
                return false;
            }
        }

        /// <summary>
        /// Validates a drop from the player. Drops on anything other than a player pile are
        /// accepted without action. Returns false when the pile is not allowed, when the card had
        /// to be turned face up first or when the tutorial refuses it, so the player has to drop again.
        /// </summary>
        public bool CheckPlayerMove(Card card, Pile targetPile)
        {
            if (targetPile.PileType == PileType.PlayerPile && targetPile is PlayerPile)
            {
                PlayerPile pile = (PlayerPile)targetPile;
                // Pile openness comes from the last DrawCard. A closed pile rejects the drop.
                if (availablePiles[pile.PileNumber])
                {
                    // A face-down card is turned face up when the pile needs a revealed card.
                    // Returning false makes the player drop it again, now face up.
                    if (!card.Revealed && IsRevealNeeded(pile))
                    {
                        card.RevealCard(false);
                        guiController.flipButton.sprite = guiController.flipToBackSprite;
                        return false;
                    }
                    // A face-up card is turned face down in place when the pile needs a concealed
                    // one, and the drop continues.
                    if (card.Revealed && IsConcealNeeded(pile))
                    {
                        card.ConcealCard(false);
                    }

                    // In local and tutorial play the tutorial must approve the face before the
                    // move is applied here.
                    if (gameType == GameType.Undefined || gameType == GameType.Tutorial)
                    {
                        if (!TutorialDispatcher.CardPlaced(card.Revealed))
                            return false;
                        PlayPlayerMove(pile.PileNumber, card.Revealed);
                    }
                    else
                    {
                        // Other modes only report pile and face to the network; the card is not
                        // placed here.
                        LocalNetworkController.instance.AddCard(pile.PileNumber, card.Revealed);
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }

            // Drops on any pile other than a player pile are accepted and nothing is done.
            return true;
        }

        /// <summary>
        /// Moves the top card of the draw pile to a hand. It returns null when the pile is empty,
        /// when player is None or when the move fails. The empty-pile check runs first.
        /// </summary>
        public Card DrawCard(GameTable.Player player, bool[] options = null)
        {
            Card c = Instance.guiController.table.drawPile.GetTopCard();
            if (c == null)
            {
                Debug.Log("GameController.DrawCard(): No card to draw in drawPile",
                    Instance.guiController.table.drawPile.gameObject);
                return null;
            }

            if (player == GameTable.Player.None)
            {
                Debug.Log("GameController.DrawCard(): Draw must have a player different than none",
                    Instance.gameObject);
                return null;
            }

            if (player == me)
            {
                // This player's card is shown face up and the flip button is set to flip it back;
                // the button stays hidden in the tutorial.
                c.RevealCard(false);
                guiController.flipButton.sprite = guiController.flipToBackSprite;
                if (gameType != GameType.Tutorial)
                {
                    guiController.flipButton.gameObject.SetActive(true);
                }
                if (!c.AddToPile(Instance.GuiController.table.playerHandPile))
                {
                    Debug.LogError("GameController.DrawCard(): AddToPile failed in sending card \"" + c.name + "\" to hand pile",
                        c.gameObject);
                    return null;
                }
                // options needs at least 9 entries. Pile 0 takes options[0], and pile i from 1 to
                // 4 is open when options[i] or options[i + 4] is set; pile 2, for example, reads
                // options[2] and options[6].
                if (options != null)
                {
                    bool[] bestOptions = new bool[5];
                    bestOptions[0] = options[0];
                    for (int i = 1; i < bestOptions.Length; i++)
                    {
                        bestOptions[i] = options[i] || options[i + 4];
                    }
                    GuiController.SetGlowies(bestOptions);
                    availablePiles = bestOptions;
                }
                else
                {
                    // CanAddToPiles changes the row counters on each call, so it runs once.
                    availablePiles = CanAddToPiles();
                    GuiController.SetGlowies(availablePiles);
                }
                // Input opens and the draw pile pulses only after the allowed piles are known.
                GuiController.IsReadyForMoveInput = true;
                GuiController.table.drawPile.StartPulsing();
                return c;
            }
            else
            {
                // An opponent card goes to the opponent hand pile without changing its face.
                if (c.AddToPile(Instance.GuiController.table.opponentHandPile))
                {
                    return c;
                }
                else
                {
                    Debug.LogError("GameController.DrawCard(): SendToPile failed in sending card \"" + c.name + "\" to opponent hand pile",
                        c.gameObject);
                    return null;
                }
            }
        }

        /// <summary>
        /// Decides whether the next card must go face down. The hole pile 0 always needs this. Any
        /// other pile needs it with 3 or more cards and none concealed, or 4 or more with one
        /// concealed. For example, 3 face-up cards mean the 4th is concealed, and 3 face-up plus 1
        /// concealed mean the 5th is concealed too.
        /// </summary>
        public bool IsConcealNeeded(PlayerPile targetPile)
        {
            if (targetPile.PileNumber == 0)
            {
                return true;
            }
            int concealed = targetPile.CountConcealed();
            if ((concealed == 0 && targetPile.Count >= 3) ||
                (concealed == 1 && targetPile.Count >= 4))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A card must be face up once a non-hole pile already has 2 or more concealed cards; the
        /// hole pile 0 never forces this.
        /// </summary>
        public bool IsRevealNeeded(PlayerPile targetPile)
        {
            if (targetPile.PileNumber == 0)
            {
                return false;
            }
            if (targetPile.CountConcealed() >= 2)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resets the scene for a new game: the waiting panel is hidden, back is enabled and the
        /// table is rebuilt. Setting waitingForTurn starts the local turn loop in Update. Always
        /// returns true.
        /// </summary>
        public bool BeginGame(float turnTime = 8f)
        {
            guiController.waiting.Disappear();
            guiController.backButton.interactable = true;

            isGameEnded = false;

            if (gameType == GameType.CreateDrawDeck || gameType == GameType.Undefined || gameType == GameType.Tutorial)
            {
                // In the local, draw-deck and tutorial modes this client always plays PlayerOne,
                // and no one holds the turn until SimpleSingleTurn picks PlayerOne.
                Me = GameTable.Player.PlayerOne;
                currentPlayer = GameTable.Player.None;
            }

            waitingForTurn = true;

            guiController.CreateTable();

            turnLength = turnTime;
            return true;
        }

        public bool IsReadyForInput(InputType inputType)
        {
            switch (inputType)
            {
                case InputType.PlayTurn:
                    // A move is accepted only when move input is open and a card waits in hand.
                    // UseToken is always ready, and any other input type is not.
                    if (GuiController.IsReadyForMoveInput)
                    {
                        if (guiController.table.playerHandPile.GetTopCard() == null)
                        {
                            Debug.LogError("GuiController.Update: Awaiting input from the user, but there's nothing in the playerHandPile.");
                            return false;
                        }
                        return true;
                    }
                    break;
                case InputType.UseToken:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Ranks a pile as a poker hand. Cards are bucketed by rank value, then grouped by how many
        /// times their rank occurs; EvaluatedHand lists the larger groups first. The hand type is
        /// chosen from the group sizes, and the GUI animates it only when a non-HighCard type
        /// differs from the previous one.
        /// </summary>
        public void EvaluatePile(PlayerPile pile)
        {
            GameTable.PokerHandType prevHand = pile.pokerHandType;

            /*Organizing cards in a two dimentional array according to rank value*/
            List<Card>[] ranks = new List<Card>[16];
            for (int i = 0; i < 16; i++)
            {
                ranks[i] = new List<Card>();
            }
            for (int i = 0; i < pile.Count; i++)
            {
                // The bucket index is the card's rank value, so values must stay within 0 to 15.
                ranks[Card.ValueOfRank(Card.RankCharToNumber((char)pile.GetCardAt(i).Rank))].Add(pile.GetCardAt(i));
            }

            List<Card>[] counts = new List<Card>[6];
            for (int i = 0; i < 6; i++)
            {
                counts[i] = new List<Card>();
            }
            // Walking ranks from high to low makes each group list higher ranks first. With K, K,
            // 9, 9, 4, counts[2] holds K, K, 9, 9 and counts[1] holds 4, so EvaluatedHand is K K 9
            // 9 4. Bucket 0 is not walked.
            for (int i = 15; i >= 1; i--)
            {
                counts[ranks[i].Count].AddRange(ranks[i]);
            }

            pile.EvaluatedHand = new List<Card>();
            // Only group sizes 1 to 5 are copied, in descending order.
            for (int i = 5; i > 0; i--)
            {
                pile.EvaluatedHand.AddRange(counts[i]);
            }
            bool isNewPoker = true;

            // Five cards of one rank count as the game's top hand.
            if (counts[5].Count == 5)
            {
                pile.pokerHandType = GameTable.PokerHandType.Loaded8s;
            }
            else if (counts[4].Count == 4)
            {
                pile.pokerHandType = GameTable.PokerHandType.FourOfaKind;
            }
            else if (counts[3].Count == 3 && counts[2].Count == 2)
            {
                pile.pokerHandType = GameTable.PokerHandType.FullHouse;
            }
            else if (counts[3].Count == 3)
            {
                pile.pokerHandType = GameTable.PokerHandType.ThreeOfaKind;
            }
            else if (counts[2].Count == 4)
            {
                // Two pairs put 4 cards into counts[2].
                pile.pokerHandType = GameTable.PokerHandType.TwoPair;
            }
            else if (counts[2].Count == 2 && counts[1].Count == 3)
            {
                // A pair with three singles is checked for a flush over all 5 cards; counts[2]
                // receives the singles as well.
                List<Card> cardsUsed = counts[2];
                cardsUsed.AddRange(counts[1]);
                if (IsFlash(cardsUsed))
                {
                    pile.pokerHandType = GameTable.PokerHandType.Flush;
                }
                else
                {
                    pile.pokerHandType = GameTable.PokerHandType.Pair;
                }
            }
            else if (counts[2].Count == 2)
            {
                pile.pokerHandType = GameTable.PokerHandType.Pair;
            }
            else if (counts[1].Count == 5)
            {
                // Only five distinct ranks can form a straight, flush or royal flush.
                bool isFlush = IsFlash(counts[1]);
                bool isStraight = IsStraight(counts[1]);
                // Singles are ordered high to low, so ace then king in the first two places marks
                // a straight flush as royal.
                if (isStraight && isFlush && counts[1][0].RankValue == 14 && counts[1][1].RankValue == 13)
                {
                    pile.pokerHandType = GameTable.PokerHandType.RoyalFlush;
                }
                else if (isStraight && isFlush)
                {
                    pile.pokerHandType = GameTable.PokerHandType.StraightFlush;
                }
                else if (isFlush)
                {
                    pile.pokerHandType = GameTable.PokerHandType.Flush;
                }
                else if (isStraight)
                {
                    pile.pokerHandType = GameTable.PokerHandType.Straight;
                }
            }
            else
            {
                // Any other shape, such as fewer than 5 distinct cards with no pair, counts as
                // high card and never triggers the hand animation.
                isNewPoker = false;
                pile.pokerHandType = GameTable.PokerHandType.HighCard;
            }
            if(isNewPoker && pile.pokerHandType != prevHand)
            {
                instance.guiController.AnimateHand(pile);
            }

        }

        public void AcceptRematch()
        {
            // The flag is cleared before anything else, so repeated presses send only one rematch
            // acceptance.
            if (enableRematch)
            {
                enableRematch = false;

                BlurFader.UnblurAll();
                guiController.backButton.interactable = false;

                LocalNetworkController.instance.AcceptRematch();
            }
        }

        public void NewMatch()
        {
            BlurFader.UnblurAll();
            // Clears the blur and reports the end of the game to analytics.
            MixpanelAnalytics.EndGame();
        }

        public void GameOver()
        {
            guiController.GameOver();
        }

        public void ExitCardGame()
        {
            // After the result is shown the player leaves directly. The exit is reported and user
            // data refreshed before the scene changes.
            if (isGameEnded)
            {
                Debug.Log("CardGameController.ExitCardGame(): Going to exit the game!!!!!");
                LocalNetworkController.instance.PlayerExited();
                GameController.Instance.networkController.GetUserData((userRes) => {
                    Toolbox.scene.GoToLastLocation();
                });
            }
            else
            {
                // During play the player is asked first; the confirming action forfeits, refreshes
                // user data and then leaves.
                MessageController.PositiveNegativeDialog("leave-game", "no", "yes", null, new System.Action(() => {
                    LocalNetworkController.instance.PlayerForfeit();
                    GameController.Instance.networkController.GetUserData((userRes) => {
                        Toolbox.scene.GoToLastLocation();
                    });
                }));
            }
        }

        public void SkipTutorial()
        {
            // The tutorial is skipped only after the player confirms in the dialog.
            MessageController.YesNoDialog("skip-tutorial", new System.Action(() => {
                TutorialDispatcher.Skip();
            }));
        }

        public void FlipCard()
        {
            // Flips the card in hand, if any; with an empty hand nothing happens.
            if (guiController.table.playerHandPile.GetTopCard() != null)
            {
                guiController.table.playerHandPile.GetTopCard().FlipCard(false);
            }
        }

        /// <summary>
        /// Plays the clip bound to the given sound; values without a case are ignored.
        /// </summary>
        public void PlaySound(Sound sound)
        {
            switch (sound)
            {
                case Sound.CardLand:
                    cardLand.Play();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A pile is open only while it has fewer than 5 cards. Pile 0 follows the hole-pile rule
        /// and piles 1 to 4 the level-filling rule; both may change the row counters.
        /// </summary>
        private bool CanAddToPile(int pileNumber)
        {
            if (GuiController.table.playerPiles == null || GuiController.table.playerPiles.Length != 5)
            {
                Debug.LogError("CardGameController.CanAddToPile(): PlayerPiles are not initialized currently.",
             GuiController.gameObject);
            }
            if (GuiController.table.playerPiles[pileNumber].Count < 5)
            {
                if (pileNumber == 0)
                {
                    return CanAddHoleHandPile();
                }
                return CanAddToPlayerPile(pileNumber);
            }

            return false;
        }
        /// <summary>
        /// Checks piles 0 to 4 in order. Each check that grants a pile advances the counters, so
        /// one call per draw is expected.
        /// </summary>
        private bool[] CanAddToPiles()
        {
            bool[] canAdd = new bool[5];
            for (int i = 0; i < canAdd.Length; i++)
            {
                canAdd[i] = CanAddToPile(i);
            }

            return canAdd;
        }

        private bool CanAddHoleHandPile()
        {
            // From the fifth row on, the hole pile is always open. Before that it is granted at
            // most twice per row, and each grant counts toward that limit.
            if (row >= 4)
                return true;
            if (holeHandInRow >= 2)
                return false;

            holeHandInRow++;
            return true;
        }

        private bool CanAddToPlayerPile(int pile)
        {
            PlayerPile[] piles = GuiController.table.playerPiles;
            // Piles 1 to 4 fill level by level: a pile is closed while any of them holds fewer
            // cards. With counts 2, 2, 1, 1 only piles 3 and 4 are open.
            for (int i = 1; i < 5; i++)
            {
                if (piles[pile].Count > piles[i].Count)
                    return false;
            }

            // Each grant counts toward the row. With piles 1 to 4 level, one CanAddToPiles call
            // grants all four; the fourth grant wraps countInRow to 0, adds a row and resets
            // holeHandInRow.
            countInRow++;
            if (countInRow >= 4)
            {
                countInRow = 0;
                row++;
            }
            if (countInRow == 0)
                holeHandInRow = 0;

            return true;
        }

        /// <summary>
        /// Flush test for exactly 5 cards. Loaded cards match any suit, and the reference suit
        /// comes from the first card that is not Loaded.
        /// </summary>
        private bool IsFlash(List<Card> cards)
        {
            if (cards == null || cards.Count != 5)
            {
                Debug.Log("CardGameController.IsFlash: A list of 5 cards is needed for a flash.");
                return false;
            }
            // The reference suit comes from the first card, or from the second when the first is
            // Loaded.
            CardSuit suit;
            if (cards[0].Suit != CardSuit.Loaded)
            {
                suit = cards[0].Suit;
            }
            else
            {
                suit = cards[1].Suit;
            }
            for (int i = 1; i < cards.Count; i++)
            {
                // While the reference is still Loaded, the next card's suit becomes it.
                if (suit == CardSuit.Loaded)
                    suit = cards[i].Suit;
                // A card fails the flush only when it is neither Loaded nor of the reference suit;
                // five Loaded cards pass.
                if (cards[i].Suit != suit && cards[i].Suit != CardSuit.Loaded)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Straight test for exactly 5 cards. Each rank value marks a slot from 1 to 15, and five
        /// consecutive marked slots make a straight.
        /// </summary>
        private bool IsStraight(List<Card> cards)
        {
            if (cards == null || cards.Count != 5)
            {
                Debug.Log("CardGameController.IsStraight: A list of 5 cards is needed for a Straight.");
                return false;
            }
            bool[] cardRanks = new bool[16];
            for (int i = 0; i < cardRanks.Length; i++)
            {
                cardRanks[i] = false;
            }
            for (int i = 0; i < 5; i++)
            {
                switch (cards[i].RankValue)
                {
                    // An ace marks both 14 and 1, so both 10-J-Q-K-A and A-2-3-4-5 qualify.
                    case 14:
                        cardRanks[14] = true;
                        cardRanks[1] = true;
                        break;
                    case 15:
                        // Rank value 15 fills the 8 slot rather than a slot of its own.
                        cardRanks[8] = true;
                        break;
                    default:
                        cardRanks[cards[i].RankValue] = true;
                        break;
                }
            }

            // The streak resets on each empty slot. For A, 2, 3, 4, 5, slots 1 to 5 are marked and
            // the streak reaches 5 at slot 5.
            int straightStreak = 0;
            for (int i = 1; i < cardRanks.Length; i++)
            {
                if (cardRanks[i] == true)
                {
                    straightStreak++;
                    if (straightStreak == 5)
                        return true;
                }
                else
                {
                    straightStreak = 0;
                }
            }
            return false;
        }

        /// <summary>
        /// Plays one local turn. When all player piles are full, a new game begins on a rebuilt
        /// table after 3 s instead.
        /// </summary>
        public bool SinglePlayerPlayTurn()
        {
            if (AllHandsFull())
            {
                StartCoroutine(WaitFor(3, new System.Action(() =>
                {
                    // After a 3-second pause the deal counters are reset and BeginGame rebuilds
                    // the table and sets waitingForTurn, so Update starts the next game.
                    row = countInRow = holeHandInRow = 0;
                    BeginGame(turnLength);
                })));
                return true;
            }
            // Only player piles are checked for fullness, and the restart returns true before a
            // turn is started.
            if (currentPlayer == GameTable.Player.None)
            {
                Debug.LogError("CardGameController.SinglePlayerPlayTurn(): Current player can't be none.", gameObject);
                return false;
            }
            StartTurn(currentPlayer, Time.time);
            Card c = DrawCard(currentPlayer);

            if (c == null)
            {
                Debug.Log("CardGameController.SinglePlayerPlayTurn(): Draw card failed.", guiController.table.drawPile.gameObject);
                return false;
            }

            if (currentPlayer == Me)
            {
                // This player's drawn card is renamed with its own name and the second argument
                // true.
                c.SetIdentity(c.name, true);
            }
            else
            {
                int pileNum;
                // The local opponent cycles through piles 4, 3, 2, 1 and back to 4: from -1 or 1
                // the next pile is 4, from 4 it is 3. Pile 0 is never chosen.
                if (lastOpponentPileAdded < 1)
                    pileNum = 4;
                else
                    pileNum = lastOpponentPileAdded - 1;
                // The face is decided before the delay, from the pile as it stands now.
                bool conceal = IsConcealNeeded(guiController.table.opponentPiles[pileNum]);
                if (conceal)
                    c.ConcealCard(false);
                // The opponent's card lands 0.3 s later. PlayOpponentMove then sets
                // waitingForTurn, so Update hands the turn back.
                StartCoroutine(WaitFor(.3f, new System.Action(() =>
                {
                    PlayOpponentMove(c.name, pileNum, conceal);
                })));
            }
            return true;
        }

        private bool AllHandsFull()
        {
            // True only when every player pile holds exactly 5 cards.
            PlayerPile[] piles = guiController.table.playerPiles;
            for (int i = 0; i < piles.Length; i++)
            {
                if (piles[i].Count != 5)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
