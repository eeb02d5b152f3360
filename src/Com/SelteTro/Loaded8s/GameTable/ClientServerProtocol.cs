/*
 * Drives the client side of one game-table connection. Init opens a ClientSocket with a JoinGame
 * message, and each frame while the socket is connected Update takes at most one received message,
 * hands it to ProccessCommand and prints the socket's buffered logs. ProccessCommand calls the
 * matching IProtocolMessageHandler method and answers the server, usually by echoing the command
 * as a receipt or by sending ClientError. Send callbacks run on the socket's send thread, so work
 * that must touch Unity goes through the doOnNextUpdate list, which Update drains under a lock. A
 * dropped connection is retried with a Reconnect message carrying the game token until the retry
 * budget runs out, and then onDisconnect fires.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Com.SelteTro.Loaded8s.GameTable
{
    public class ClientServerProtocol : MonoBehaviour
    {
        //For testing
        [Header("For Testing")]
        public EndGameData lastEndGameData;
        /// <summary>
        /// Kept from Init so that each Reconnect can send the same token again.
        /// </summary>
        private string gameToken;
        /// <summary>
        /// Counts reconnect attempts since the last received message. ProccessCommand resets it to
        /// 0, and once it exceeds 5 Update gives up.
        /// </summary>
        private int reconnectCounter = 0;
        /// <summary>
        /// The command of the previous message ProccessCommand handled, used to spot an immediate
        /// repeat of the same command.
        /// </summary>
        private Command lastCommand;
        /// <summary>
        /// Read on the main thread, but the kill callbacks set it to null from the send thread.
        /// </summary>
        private ClientSocket socket;
        /// <summary>
        /// True from the moment a drop is noticed until the delayed reconnect runs, so Update
        /// schedules only one reconnect at a time. After giving up it stays true, so the give-up
        /// path runs once.
        /// </summary>
        private bool reconnectPending;
        /// <summary>
        /// Actions queued from worker threads; the list also serves as its own lock object.
        /// </summary>
        private List<Action> doOnNextUpdate;
        public Action onDisconnect;
        /// <summary>
        /// Must be set before the first message is processed, because ProccessCommand calls it
        /// without a null check.
        /// </summary>
        public IProtocolMessageHandler messageHandler;

        private void Awake()
        {
            // Created in Awake because Update locks this list every frame, even before Init has
            // run.
            doOnNextUpdate = new List<Action>();
        }

        //Communication with main Shop controller and between playerServerConnection
        public void Init(string ip, int port, string token, int cost, GameLocation location)
        {
            gameToken = token;
            socket = new ClientSocket(ip, port);
            ConnectionData data = new ConnectionData() { cost = cost, location = location, token = gameToken };
            // Connect puts this JoinGame message at the head of a fresh outgoing queue, so it is
            // written before anything sent through SendData.
            socket.Connect(new NetworkMessage(Command.JoinGame, data));
            Debug.Log("ClientServerProtocol Initialized");
        }

        private void Update()
        {
            // Read once: a send callback on the socket's thread may null the field during Update.
            ClientSocket socket = this.socket;
            if (socket != null)
            {
                if (socket.connected)
                {
                    // Only one message is handled per frame; any others stay in the socket's queue
                    // for later frames.
                    NetworkMessage mess = socket.RetrieveMessage();
                    if (mess != null)
                    {
                        ProccessCommand(mess);
                    }

                    // The receive thread sets disconnected while connected stays true, so a
                    // dropped link is noticed inside this connected branch.
                    if (socket.disconnected && !reconnectPending)
                    {
                        Debug.LogError("Disconnected from server, attempting reconnect");
                        reconnectPending = true;

                        // Worked count: with no message in between, six drops schedule six
                        // reconnects and raise the counter from 0 to 6. On the seventh drop 6 is
                        // over 5, so the socket is killed and onDisconnect fires instead.
                        if (reconnectCounter > 5)
                        {
                            socket.Kill();
                            if (onDisconnect != null)
                            {
                                onDisconnect();
                            }
                        }
                        else
                        {
                            // The delay runs as a Unity coroutine, so the lambda executes on the
                            // main thread. this.socket is read again because a kill callback may
                            // have nulled it during the half second.
                            StartCoroutine(VCo.WaitFor(.5f, () =>
                            {
                                //Something could have gone wrong while we where waiting
                                if (this.socket != null)
                                {
                                    this.socket.Connect(new NetworkMessage(Command.Reconnect, new SingleParameter<string>(gameToken)));
                                    reconnectCounter++;
                                }
                                reconnectPending = false;
                            }));
                        }
                    }
                }

                //Print logs from ClientSocket
                ClientSocket.LogModel[] logs = socket.RetreiveLogs();
                // RetreiveLogs empties the socket's log buffer. Logs are printed even while not
                // connected, so connection-retry messages still appear.
                if (logs != null)
                {
                    for (int i = 0; i < logs.Length; i++)
                    {
                        // Entries 0 to 50 are printed, 51 in all. Any later entries were already
                        // cleared from the socket and are lost; one error reports the total.
                        if (i > 50)
                        {
                            Debug.LogError("Too many log messages, got " + logs.Length + " messages");
                            break;
                        }
                        ClientSocket.LogModel log = logs[i];
                        // Only Log, Error and Exception entries are printed; other LogType values
                        // are skipped.
                        switch (log.type)
                        {
                            case LogType.Log:
                                Debug.Log(log.msg);
                                break;
                            case LogType.Error:
                                Debug.LogError(log.msg);
                                break;
                            case LogType.Exception:
                                Debug.LogException(log.exception);
                                break;
                        }
                    }
                }
            }

            //Do tasks that cant be done in worker threads
            if (System.Threading.Monitor.TryEnter(doOnNextUpdate, 1) == true)
            {
                // TryEnter waits at most 1 ms. If a worker thread holds the lock, the queued
                // actions run on a later frame instead of stalling this one. Actions run oldest
                // first.
                while (doOnNextUpdate.Count > 0)
                {
                    Action task = doOnNextUpdate[0];
                    doOnNextUpdate.RemoveAt(0);

                    // Each action is caught on its own, so one exception neither stops the
                    // remaining actions nor skips the Monitor.Exit below.
                    try
                    {
                        task();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
                System.Threading.Monitor.Exit(doOnNextUpdate);
            }
        }

        /// <summary>
        /// Kill closes the connection and wakes the send thread so that both worker loops end.
        /// </summary>
        private void OnDestroy()
        {
            if (socket != null)
            {
                socket.Kill();
            }
        }
        
        /// <summary>
        /// Sends the pile index and face state chosen in MultiPlayerController.PlayerCardPlaced.
        /// </summary>
        public void AddCard(int pileNumber, bool revealed)
        {
            SendData(new NetworkMessage(Command.AddedCard, new DoubleParameter<int, bool>(pileNumber, revealed)));
        }

        public void AcceptRematch()
        {
            SendData(new NetworkMessage(Command.AcceptRematch));
        }

        public void PlayerExited()
        {
            // The callback runs on the send thread only after the message bytes are fully written,
            // so the socket is killed after that write. Setting it to null makes later SendData
            // calls log an error instead of sending.
            SendData(new NetworkMessage(Command.PlayerExited), () =>
            {
                socket.Kill();
                socket = null;
            });
        }

        public void PlayerForfeit()
        {
            SendData(new NetworkMessage(Command.PlayerForfeit), () =>
            {
                socket.Kill();
                socket = null;
            });
        }

        //Private methods
        private void SendData(NetworkMessage msg, Action callback = null)
        {
            if (socket != null)
            {
                socket.Send(msg, callback);
            }
            else
            {
                Debug.LogError("Socket has been disconnected");
            }
        }

        /// <summary>
        /// Called from send-thread callbacks; the action runs during a later Update on the main
        /// thread.
        /// </summary>
        private void DoOnNextUpdate(Action action)
        {
            lock (doOnNextUpdate)
            {
                doOnNextUpdate.Add(action);
            }            
        }

        /// <summary>
        /// Runs on the main thread from Update. When the handler returns true, the command is
        /// echoed as a receipt, with data cleared where there was any. When it returns false,
        /// ClientError is sent with the raw received text. Commands without a case get no reply.
        /// </summary>
        private void ProccessCommand(NetworkMessage msg)
        {
            //reset counter
            reconnectCounter = 0;

            // A message with the same command as the one before is only acknowledged with a bare
            // command and never reaches the handler. For example, a second StartTurn right after a
            // StartTurn gets a reply, but the turn is not set again. lastCommand keeps its value
            // in that case.
            if(lastCommand == msg.command)
            {
                //Something went wrong, just confirm the msg back and wait for a bit
                SendData(new NetworkMessage(lastCommand));
                return;
            }
            lastCommand = msg.command;

            switch (msg.command)
            {
                case Command.BeginGame:
                    //new game
                    NewGameData newGameData = msg.data as NewGameData;
                    // The opponent's profile is built from newGameData through GamePlayerData. The
                    // acknowledgement carries no data.
                    if (messageHandler.BeginGame(newGameData.currentPlayer, newGameData.deckColor, newGameData.turnTime, new GamePlayerData(newGameData)))
                    {
                        SendData(new NetworkMessage(Command.BeginGame));
                    }
                    else
                    {
                        SendData(new NetworkMessage(Command.ClientError, new ClientError("Could not complete BeginGame \n" + msg.origMsg)));
                    }
                    break;
                case Command.StartTurn:
                    WhichPlayerData data = msg.data as WhichPlayerData;
                    if (data == null)
                    {
                        Debug.LogError("start turn data problem! ");
                    }
                    if (messageHandler.StarTurn(data.currentPlayer))
                    {
                        // Clearing data makes Jsonify write "data": null, so the echo carries only
                        // the command.
                        msg.data = null;
                        SendData(msg);
                    }
                    else
                    {
                        SendData(new NetworkMessage(Command.ClientError, new ClientError("Could not complete StartTurn\n" + msg.origMsg)));
                    }
                    break;
                case Command.DealerCard:
                    StartTurnData turnData = msg.data as StartTurnData;
                    if (messageHandler.DealerCard(turnData))
                    {
                        msg.data = null;
                        SendData(msg);
                    }
                    else
                    {
                        SendData(new NetworkMessage(Command.ClientError, new ClientError("Could not complete DealerCard\n" + msg.origMsg)));
                    }
                    break;
                case Command.PlayOpponentMove:
                    MoveData oppMoveData = msg.data as MoveData;
                    if (messageHandler.OpponentMove(oppMoveData.pile, oppMoveData.card))
                    {
                        msg.data = null;
                        SendData(msg);
                    }
                    else
                    {
                        SendData(new NetworkMessage(Command.ClientError, new ClientError("Could not complete PlayMove\n" + msg.origMsg)));
                    }
                    break;
                case Command.PlayPlayerMove:
                    MoveData moveData = msg.data as MoveData;
                    if (messageHandler.PlayerMove(moveData.pile, moveData.revealed))
                    {
                        msg.data = null;
                        SendData(msg);
                    }
                    else
                    {
                        SendData(new NetworkMessage(Command.ClientError, new ClientError("Could not complete PlayMove\n" + msg.origMsg)));
                    }
                    break;
                case Command.EndTurn:
                    // EndTurn messages are parsed without data, so echoing msg as it is sends only
                    // the command.
                    if (messageHandler.EndTurn())
                    {
                        SendData(msg);
                    }
                    else
                    {
                        SendData(new NetworkMessage(Command.ClientError, new ClientError("Could not complete EndTurn\n" + msg.origMsg)));
                    }
                    break;
                case Command.TechnicalLoss:
                    ProfileChangesData changes = msg.data as ProfileChangesData;
                    // The handler's result is ignored here. The acknowledgement is always sent,
                    // and the connection is closed once it is written.
                    messageHandler.TechnicalLoss(new EndGameData(changes));
                    msg.data = null;
                    SendData(msg, () =>
                    {
                        socket.Kill();
                        socket = null;
                    });
                    break;
                case Command.InvalidMove:
                    // InvalidMove and RematchPending messages are parsed without data, so msg is
                    // echoed unchanged.
                    messageHandler.InvalidMove();
                    SendData(msg);
                    break;
                case Command.RematchPending:
                    messageHandler.RematchPending();
                    SendData(msg);
                    break;
                case Command.GameOver:
                    #region on sent
                    // The callback runs on the send thread, so messageHandler.GameOver, which
                    // changes the overlay, is deferred to the main thread through DoOnNextUpdate.
                    SendData(msg,
                        () =>
                        {
                            //This is basically just a confirmation of receive
                            //Closing the socket is the proper way to finish this game
                            socket.Kill();
                            socket = null;

                            DoOnNextUpdate(() =>
                            {
                                //Do some stuff on next unity thread update
                                messageHandler.GameOver();
                            });
                        } //end callback
                    ); //End send
                    #endregion
                    break;
                case Command.EndGame:
                    //Store this for this game
                    lastEndGameData = msg.data as EndGameData;
                    messageHandler.EndGame(lastEndGameData);
                    //Got end game data, confirm receipt
                    msg.data = null;
                    SendData(msg);
                    break;
                case Command.RoomClosed:
                    #region on sent
                    SendData(msg,
                        () =>
                        {
                            //This is basically just a confirmation of receive
                            //Closing the socket is the proper way to finish this game
                            socket.Kill();
                            socket = null;

                            DoOnNextUpdate(() =>
                            {
                                // The dialog is opened on the main thread; after it is dismissed,
                                // the scene returns to the last location.
                                Toolbox.message.OK("disconnected", () =>
                                {
                                    Toolbox.scene.GoToLastLocation();
                                });
                            });

                        } //end callback
                    ); //End send
                    #endregion
                    break;
                case Command.PlayerLeft:
                    #region on sent
                    SendData(msg,
                        () =>
                        {
                            //This is basically just a confirmation of receive
                            //Closing the socket is the proper way to finish this game
                            socket.Kill();
                            socket = null;

                            DoOnNextUpdate(() =>
                            {
                                //Do some stuff on next unity thread update
                                messageHandler.PlayerExited();
                            });
                        } //end callback
                    ); //endsend
                    #endregion
                    break;
                case Command.UpdatePlayers:
                    // The opponent data goes to the handler, and only the command is echoed back.
                    OpponentData opp = msg.data as OpponentData;
                    messageHandler.UpdatePlayers(opp);
                    //Got end game data, confirm receipt
                    msg.data = null;
                    SendData(msg);
                    break;
            }
        }
    }
}
