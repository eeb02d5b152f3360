/*
 * Drives the client side of a networked match. It connects a ClientSocket using server, token and
 * room values copied from NetworkController, and each frame Update pulls at most one server
 * message and hands it to ProccessCommand. ProccessCommand applies each command to
 * CardGameController and the GUI, then answers with the same command as an acknowledgement, or
 * with an error command carrying the original message. Update also retries dropped connections,
 * forwards the socket's queued log entries to the Unity console, and runs actions that send
 * callbacks placed on the doOnNextUpdate queue. Those callbacks share the socket field and may
 * kill it and set it to null.
 */
namespace Com.SelteTro.Loaded8s
{
    using Com.SelteTro.Loaded8s.GameTable;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Threading;
    using UnityEngine;

    public class LocalNetworkController : MonoBehaviour
    {
        #region Local variables/Attributes

        /// <summary>
        /// Set by Awake, so if there are several instances, the last one to wake is the one
        /// returned.
        /// </summary>
        private static LocalNetworkController _instance;

        private string serverIp;

        private string token;

        private string roomId;

        private int serverPort;

        /// <summary>
        /// Command of the last message handled; ProccessCommand compares against it to spot a
        /// resent message.
        /// </summary>
        private Command lastCommand;

        private ClientSocket socket;

        /// <summary>
        /// True from the moment a disconnect is seen until the delayed reconnect runs, so Update
        /// schedules only one attempt at a time. After giving up it stays true, and no further
        /// attempt is made.
        /// </summary>
        private bool reconnectPending;

        /// <summary>
        /// Actions queued through DoOnNextUpdate and run in order inside Update; the list itself is
        /// the lock object on both sides.
        /// </summary>
        private List<Action> doOnNextUpdate;

        /// <summary>
        /// Reconnect attempts since the last received message; ProccessCommand resets it to 0 on
        /// every message.
        /// </summary>
        private int reconnectCounter;

        #endregion Local variables/Attributes

        #region Proprieties

        public static LocalNetworkController instance
        {
            get { return _instance; }
        }

        #endregion Proprieties

        #region MonoBehaviour

        private void Awake()
        {
            _instance = this;
            this.doOnNextUpdate = new List<Action>();
        }

        private void Start()
        {
            this.Init();
        }

        #endregion MonoBehaviour

        #region Public Methods

        /// <summary>
        /// Copies connection settings from NetworkController. Only for network games does it open
        /// the socket with JoinGame, carrying the token and room id, and show the waiting overlay.
        /// In other game types no socket is made, so Update skips all socket work and SendData only
        /// logs errors.
        /// </summary>
        public void Init()
        {
            this.serverIp = NetworkController.instance.serverIp;
            this.token = NetworkController.instance.gameToken;
            this.roomId = NetworkController.instance.roomID;
            this.serverPort = NetworkController.instance.port;
            Debug.Log("Initializing LocalNetworkController");
            if (CardGameController.Instance.GameType == GameType.Network)
            {
                this.socket = new ClientSocket(this.serverIp, this.serverPort);
                this.socket.Connect(Command.JoinGame, null, new object[] { this.token, this.roomId });
                CardGameController.Instance.GuiController.waiting.Appear();
            }
        }

        /// <summary>
        /// Handles at most one server message per frame, so a burst of messages is spread over
        /// several frames.
        /// </summary>
        private void Update()
        {
            // Read once: a send callback on the socket's thread may null the field during Update.
            ClientSocket socket = this.socket;
            if (socket != null)
            {
                if (socket.connected)
                {
                    SocketMessage msg = socket.RetrieveMessage();
                    if (msg != null)
                    {
                        this.ProccessCommand(msg);
                    }

                    // The disconnect check is only reached while connected is still true, and the
                    // pending flag keeps one disconnect from scheduling a retry on every frame.
                    if (socket.disconnected && !this.reconnectPending)
                    {
                        Debug.LogError("Disconnected from server, attempting reconnect");
                        this.reconnectPending = true;
                        // Counter values 0 to 5 each allow one retry, so after six retries with no
                        // message in between, the next disconnect (counter 6) gives up here. The
                        // user sees the failed-connect box and, after user data is refreshed, goes
                        // back to the previous location.
                        if (reconnectCounter > 5)
                        {
                            socket.Kill();
                            MessageController.OKBox("failed-connect", () =>
                            {
                                GameController.Instance.networkController.GetUserData((userRes) =>
                                {
                                    Toolbox.scene.GoToLastLocation();
                                });
                            });
                        }
                        else
                        {
                            // Waits half a second before reconnecting. The field is read again
                            // because an exit or game-over callback may have set it to null
                            // meanwhile; in that case no retry is made or counted, but the pending
                            // flag is still cleared.
                            StartCoroutine(VCo.WaitFor(0.5f, () =>
                            {
                                if (this.socket != null)
                                {
                                    this.socket.Connect(Command.Reconnect, null, new object[] { this.token, this.roomId });
                                    this.reconnectCounter++;
                                }
                                this.reconnectPending = false;
                            }));
                        }
                    }
                }
                // Socket log entries are printed here on the main thread; this runs whenever a
                // socket exists, connected or not.
                ClientSocket.LogModel[] logs = socket.RetreiveLogs();
                if (logs != null)
                {
                    for (int i = 0; i < logs.Length; i++)
                    {
                        // Prints entries 0 through 50, so at most 51 per frame, then reports the
                        // batch size and stops printing this batch.
                        if (i > 50)
                        {
                            Debug.LogError("Too many log messages, got " + logs.Length + " messages");
                            break;
                        }
                        ClientSocket.LogModel log = logs[i];
                        // Only Log, Error and Exception entries are printed; any other LogType is
                        // passed over silently.
                        switch (log.type)
                        {
                            case LogType.Log:
                                {
                                    Debug.Log(log.msg);
                                }
                                break;

                            case LogType.Error:
                                {
                                    Debug.LogError(log.msg);
                                }
                                break;

                            case LogType.Exception:
                                {
                                    Debug.LogException(log.exception);
                                }
                                break;
                        }
                    }
                }
            }
            // Waits at most 1 ms for the queue lock; if another thread holds it longer, the queued
            // actions wait for a later frame.
            if (Monitor.TryEnter(this.doOnNextUpdate, 1))
            {
                // Runs queued actions first-in first-out. Monitor locks are re-entrant, so an
                // action that queues another through DoOnNextUpdate does not block, and the new
                // action runs in this same pass.
                while (this.doOnNextUpdate.Count > 0)
                {
                    Action action = this.doOnNextUpdate[0];
                    this.doOnNextUpdate.RemoveAt(0);
                    // A throwing action is logged, and the rest of the queue still runs before the
                    // lock is released.
                    try
                    {
                        action.Invoke();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
                // release lock
                Monitor.Exit(this.doOnNextUpdate);
            }
        }

        /// <summary>
        /// Kills any socket still open when this component is destroyed; a socket already killed by
        /// an exit callback is null and skipped.
        /// </summary>
        private void OnDestroy()
        {
            if (this.socket != null)
            {
                this.socket.Kill();
            }
        }

        /// <summary>
        /// Unlike Update's retry, this sends Reconnect over the existing socket instead of calling
        /// Connect. Once the socket is null it only logs an error.
        /// </summary>
        public void Reconnect()
        {
            this.SendData(Command.Reconnect, null, new object[] { this.token, this.roomId });
        }

        /// <summary>
        /// Sends the pile number and reveal flag as strings, e.g. pile 2 revealed becomes "2" and
        /// "True".
        /// </summary>
        public void AddCard(int pileNumber, bool revealed)
        {
            this.SendData(Command.AddedCard, null, new object[] { pileNumber.ToString(), revealed.ToString() });
        }

        public void AcceptRematch()
        {
            SendData(Command.AcceptRematch, null, new object[0]);
        }

        /// <summary>
        /// Sends PlayerExited; once the send callback runs, it kills the socket and nulls the
        /// field, so every later SendData only logs an error. PlayerForfeit below works the same
        /// way.
        /// </summary>
        public void PlayerExited()
        {
            this.SendData(Command.PlayerExited, () =>
            {
                this.socket.Kill();
                this.socket = null;
            }, new object[0]);
        }

        public void PlayerForfeit()
        {
            this.SendData(Command.PlayerForfeit, () =>
            {
                this.socket.Kill();
                this.socket = null;
            }, new object[0]);
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Central send path for every command; with no socket the message is dropped with an error
        /// log. Calls that pass only a command and callback send an empty argument array through
        /// params.
        /// </summary>
        private void SendData(Command command, System.Action callback, params object[] args)
        {
            if (this.socket != null)
            {
                this.socket.Send(command, callback, args);
            }
            else
            {
                Debug.LogError("Socket has been disconnected");
            }
        }

        /// <summary>
        /// Lets send callbacks and other off-main-thread code hand work to Update, under the same
        /// lock Update takes while draining.
        /// </summary>
        private void DoOnNextUpdate(System.Action action)
        {
            lock (this.doOnNextUpdate)
            {
                this.doOnNextUpdate.Add(action);
            }
        }

        /// <summary>
        /// This is where we go through commands sent from the server and do stuff with the information given by these messages.
        /// </summary>
        /// <param name="msg">The message which was sent, holding the command and its values</param>
        private void ProccessCommand(SocketMessage msg)
        {
            // Any message shows the link is alive, so the retry budget starts over.
            this.reconnectCounter = 0;
            // A repeat of the previous command is the server's resend of a message whose
            // acknowledgement it did not get: it is acknowledged again, not handled twice.
            if (this.lastCommand == msg.command)
            {
                this.SendData(msg.command, null);
                return;
            }

            // Recorded before handling, so a message that fails below, or a command with no case,
            // still counts as seen, and its resend only gets acknowledged. Only the command is
            // compared, not the values.
            this.lastCommand = msg.command;
            Com.SelteTro.Loaded8s.GameTable.Player player;
            // Success replies mirror the received command as an acknowledgement. Failures reply
            // InvalidInput, InvalidCardName or ClientError with origMsg attached.
            switch (msg.command)
            {
                case Command.BeginGame:
                    {
                        float timeOut;
                        // val1 must be a string: the as cast turns any other type into null,
                        // TryParse then fails, and InvalidInput is sent.
                        if (!float.TryParse(msg.val1 as string, out timeOut))
                        {
                            this.SendData(Command.InvalidInput, null, "Could not parse turn length in val1", msg.origMsg);
                        }
                        else if (CardGameController.Instance.BeginGame(timeOut / 1000))
                        {
                            // Reached only when BeginGame accepted val1 divided by 1000, e.g.
                            // "15000" gives 15. If BeginGame refuses, no reply is sent at all. The
                            // acknowledgement waits until user data has been fetched and the table
                            // is set up.
                            GameController.Instance.networkController.GetUserData((res) =>
                            {
                                // val3 must be a Player enum name, or Enum.Parse throws. val6,
                                // val2 and val8 must be integer text, and val7 falls back to "a1m"
                                // when absent.
                                CardGameController.Instance.Me = (Com.SelteTro.Loaded8s.GameTable.Player)Enum.Parse(typeof(Com.SelteTro.Loaded8s.GameTable.Player), msg.val3.ToString());
                                CardGameController.Instance.GuiController.DeckColor = int.Parse(msg.val6.ToString());
                                CardGameController.Instance.GuiController.SetDisplayNames(msg.val4.ToString(), int.Parse(msg.val2.ToString()), msg.val5.ToString(), int.Parse(msg.val8.ToString()), (msg.val7 != null) ? msg.val7.ToString() : "a1m");
                                CardGameController.Instance.GuiController.gamePlayers.GetComponent<DisappearingUIElement>().Appear();
                                this.SendData(Command.BeginGame, null);
                            });
                        }
                    }
                    break;

                case Command.StartTurn:
                    {
                        // The turn start is stamped with Time.time, the current frame's time.
                        if (CardGameController.Instance.StartTurn(msg.currentPlayer, Time.time))
                        {
                            this.SendData(msg.command, null);
                        }
                        else
                        {
                            this.SendData(Command.InvalidInput, null, "Current player is " + msg.currentPlayer + ", cannot start turn", msg.origMsg);
                        }
                    }
                    break;

                case Command.DealerCard:
                    {
                        // A dealt card first slides away any end-of-game screen and shows the
                        // players panel again.
                        this.EndGameScreenSlide();
                        if (msg.val2 != null)
                        {
                            // val2, when present, is a list of booleans passed to DrawCard as
                            // options; each entry is cast directly, so a non-boolean entry throws.
                            // SetIdentity gets the name in val1 and whether the current player is
                            // this client.
                            var list = msg.val2 as System.Collections.IList;
                            bool[] options = new bool[list.Count];
                            for (int i = 0; i < options.Length; i++)
                            {
                                options[i] = (bool)list[i];
                            }
                            if (CardGameController.Instance.DrawCard(msg.currentPlayer, options).SetIdentity(msg.val1.ToString(), msg.currentPlayer.Equals(CardGameController.Instance.Me)))
                            {
                                this.SendData(msg.command, null);
                            }
                            else
                            {
                                this.SendData(Command.InvalidInput, null, "Could nto darw card " + msg.val1, msg.origMsg);
                            }
                        }
                        else if (CardGameController.Instance.DrawCard(msg.currentPlayer).SetIdentity(msg.val1.ToString(), msg.currentPlayer == CardGameController.Instance.Me))
                        {
                            this.SendData(msg.command, null);
                        }
                        else
                        {
                            // Without options, a failed draw is reported as InvalidCardName
                            // carrying only origMsg.
                            this.SendData(Command.InvalidCardName, null, msg.origMsg);
                        }
                    }
                    break;

                case Command.PlayOpponentMove:
                    {
                        // val1 is passed as text and val2 must parse as an int; a parse failure
                        // throws instead of sending ClientError.
                        if (CardGameController.Instance.PlayOpponentMove(msg.val1.ToString(), int.Parse(msg.val2.ToString())))
                        {
                            this.SendData(msg.command, null);
                        }
                        else
                        {
                            this.SendData(Command.ClientError, null, msg.origMsg);
                        }
                    }
                    break;

                case Command.PlayPlayerMove:
                    {
                        // Here val1 must be integer text and val2 must be "True" or "False",
                        // case-insensitive.
                        if (CardGameController.Instance.PlayPlayerMove(int.Parse(msg.val1.ToString()), bool.Parse(msg.val2.ToString())))
                        {
                            this.SendData(msg.command, null);
                        }
                        else
                        {
                            this.SendData(Command.ClientError, null, msg.origMsg);
                        }
                    }
                    break;

                case Command.EndTurn:
                    {
                        CardGameController.Instance.EndTurn(msg.currentPlayer);
                        this.SendData(msg.command, null);
                    }
                    break;

                case Command.TechnicalLoss:
                    {
                        // val1 names the winner. The fixed "0", "-1", "-1" and null arguments fill
                        // the ViewWinner slots that the EndGame case takes from the message.
                        player = (Com.SelteTro.Loaded8s.GameTable.Player)Enum.Parse(typeof(Com.SelteTro.Loaded8s.GameTable.Player), msg.val1.ToString());
                        CardGameController.Instance.ViewWinner(player, msg.val5.ToString(), "0", msg.val2.ToString(), msg.val3.ToString(), msg.val4.ToString(), "-1", "-1", null);
                        // The socket is killed only after the acknowledgement has gone out, inside
                        // the send callback.
                        this.SendData(msg.command, () =>
                        {
                            this.socket.Kill();
                            this.socket = null;
                        });
                        // Shown at once, from Update on the main thread. The box text depends on
                        // whether this client is the winner, and closing it returns to the
                        // previous location.
                        MessageController.OKBox(CardGameController.Instance.Me == player ? "you-won-tech" : "you-lost-tech",
                            () =>
                            {
                                Toolbox.scene.GoToLastLocation();
                            });
                    }
                    break;

                case Command.InvalidMove:
                    {
                        CardGameController.Instance.GuiController.IllegalMoveReset();
                        this.SendData(msg.command, null);
                    }
                    break;

                case Command.RematchPending:
                    {
                        SendData(msg.command, null);
                        // User data is refreshed with an empty callback, so nothing waits on its
                        // result.
                        GameController.Instance.networkController.GetUserData((userRes) =>
                        {
                        });
                    }
                    break;

                case Command.GameOver:
                    {
                        // The send callback kills the socket, then queues the rest onto Update,
                        // where the user data refresh and GameOver run.
                        this.SendData(msg.command, () =>
                        {
                            this.socket.Kill();
                            this.socket = null;
                            this.DoOnNextUpdate(() =>
                            {
                                GameController.Instance.networkController.GetUserData((userRes) =>
                                {
                                });
                                CardGameController.Instance.GameOver();
                            });
                        });
                    }
                    break;

                case Command.EndGame:
                    {
                        this.SendData(msg.command, null);
                        // val2 is a list of dictionaries, one per opponent pile, and val8 is a
                        // list of rank strings. Both are cast directly, so other types throw.
                        System.Collections.IList endGameCards = (System.Collections.IList)msg.val2;
                        System.Collections.IList endGameRanks = (System.Collections.IList)msg.val8;
                        System.Collections.IDictionary[] endGameCardsArray = new System.Collections.IDictionary[endGameCards.Count];
                        for (int i = 0; i < endGameCards.Count; i++)
                        {
                            endGameCardsArray[i] = (System.Collections.IDictionary)endGameCards[i];
                        }
                        player = (Com.SelteTro.Loaded8s.GameTable.Player)Enum.Parse(typeof(Com.SelteTro.Loaded8s.GameTable.Player), msg.val1.ToString());
                        string[] endGameRanksArray = new string[endGameRanks.Count];
                        for (int i = 0; i < endGameRanksArray.Length; i++)
                        {
                            endGameRanksArray[i] = (string)endGameRanks[i];
                        }
                        CardGameController.Instance.ViewWinner(player, msg.val9.ToString(),
                            msg.val12.ToString(),
                            msg.val4.ToString(),
                            msg.val5.ToString(),
                            msg.val6.ToString(),
                            msg.val7.ToString(),
                            msg.val3.ToString(),
                            endGameRanksArray);
                        CardGameController.Instance.ViewOpponentPiles(endGameCardsArray);
                        CardGameController.Instance.EndGame(bool.Parse(msg.val10.ToString()));
                        // val11 lists winning pile numbers, which become a five-slot flag array;
                        // e.g. [0, 3] gives true, false, false, true, false. Entries are parsed
                        // from their text, so numbers and numeric strings both work, but any value
                        // outside 0 to 4 throws.
                        if (msg.val11 != null)
                        {
                            var winPiles = msg.val11 as System.Collections.IList;
                            bool[] winGlowyStatuses = new bool[5];
                            for (int i = 0; i < winGlowyStatuses.Length; i++)
                            {
                                winGlowyStatuses[i] = false;
                            }
                            for (int i = 0; i < winPiles.Count; i++)
                            {
                                winGlowyStatuses[int.Parse(winPiles[i].ToString())] = true;
                            }
                            CardGameController.Instance.GuiController.SetWinGlowies(winGlowyStatuses);
                        }
                    }
                    break;

                case Command.RoomClosed:
                    {
                        // After acknowledging, the socket is closed and the disconnected box is
                        // queued for Update; closing the box returns to the previous location.
                        this.SendData(msg.command, () =>
                        {
                            this.socket.Kill();
                            this.socket = null;
                            this.DoOnNextUpdate(() =>
                            {
                                MessageController.OKBox("disconnected",
                                    () =>
                                    {
                                        Toolbox.scene.GoToLastLocation();
                                    });
                            });
                        });
                    }
                    break;
                case Command.PlayerLeft:
                    {
                        // Handled like GameOver: acknowledge, close the socket, then refresh user
                        // data and end the game from Update.
                        this.SendData(msg.command, () =>
                        {
                            this.socket.Kill();
                            this.socket = null;
                            this.DoOnNextUpdate(() =>
                            {
                                GameController.Instance.networkController.GetUserData((userRes) =>
                                {
                                });
                                CardGameController.Instance.GameOver();
                            });
                        });
                    }
                    break;
            }
        }

        /// <summary>
        /// Slides the end-of-game screen out and reactivates the players panel.
        /// </summary>
        private void EndGameScreenSlide()
        {
            CardGameController.Instance.GuiController.endGameScreen.SlideOut();
            CardGameController.Instance.GuiController.gamePlayers.SetActive(true);
        }

        #endregion Private Methods
    }
}
