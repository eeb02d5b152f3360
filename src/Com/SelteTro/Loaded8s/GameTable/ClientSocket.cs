/*
 * Runs one TCP connection to the game server, carrying JSON texts each ended by the <EOF> marker.
 * Connect clears the send queue, puts the first message (JoinGame or Reconnect) at its head and
 * starts an asynchronous connect. On success, HandleConnect starts a send thread that drains the
 * queue and a receive thread that turns incoming text into NetworkMessage objects. The main thread
 * feeds the queue through Send and pulls results through RetrieveMessage and RetreiveLogs; each of
 * the three lists is locked on itself, and logs are only buffered here, never printed. Failed
 * connects are retried after 500 ms up to a shared limit, and the receive thread sends pings
 * during silence and flags a drop after five pings in a row bring no data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Com.SelteTro.Loaded8s.Tools;

namespace Com.SelteTro.Loaded8s.GameTable
{
    public class ClientSocket
    {
        /// <summary>
        /// These are static, so they apply to every instance. printLogs gates routine log lines and
        /// printErrors gates most exception logging.
        /// </summary>
        public static bool printLogs = true;
        public static bool printErrors = true;

        /// <summary>
        /// Appended to every outgoing text and used by the receive thread to find where messages
        /// end; a payload containing this text would be split at that point.
        /// </summary>
        public const string eof = "<EOF>";
        /// <summary>
        /// Pairs a message's JSON text, serialized when the block is created, with a callback the
        /// send thread runs after all of the bytes are written.
        /// </summary>
        private class OutgoingBlock
        {
            public string msg;
            public Action callback;

            public OutgoingBlock(String m, Action c = null)
            {
                msg = m;
                callback = c;
            }

            public OutgoingBlock(NetworkMessage m, Action c = null)
            {
                msg = m.Jsonify();
                callback = c;
            }
        }

        /// <summary>
        /// exception is set only by the Exception constructor, and msg only by the other
        /// constructor.
        /// </summary>
        public class LogModel
        {
            public string msg;
            public LogType type;
            public Exception exception;

            public LogModel(LogType t, string m)
            {
                msg = m;
                type = t;
            }

            public LogModel(Exception e)
            {
                type = LogType.Exception;
                exception = e;
            }
        }

        private const int origPort = 11000; // The port number for the remote device.
        /// <summary>
        /// Sets the size of each receive read; the decoder's char buffer is sized from it.
        /// </summary>
        private const int bufferSize = 1024;
        private const string TAG = "ClientSocket";

        private Socket socket;
        /// <summary>
        /// _connected becomes true when HandleConnect has started the workers. _disconnected is set
        /// by the receive thread on a drop or by Kill, and it ends both worker loops. Connect
        /// clears both.
        /// </summary>
        private bool _disconnected;
        private bool _connected;
        private List<NetworkMessage> incoming;
        private List<OutgoingBlock> outgoing;
        private List<LogModel> logs;
        private Thread sendThread, recieveThread;
        /// <summary>
        /// Send and Kill signal it to wake the send thread when it is waiting on an empty queue.
        /// </summary>
        private ManualResetEvent newMessages;
        private string serverIp;
        private int port;
        /// <summary>
        /// Counts failed connect attempts for both retry paths, and once it reaches 10 no further
        /// retry is scheduled. Connect does not reset it.
        /// </summary>
        private int connectionAttemps = 0;
        /// <summary>
        /// Counts consecutive one-second polls with nothing to read; it is reset to 0 whenever
        /// bytes arrive.
        /// </summary>
        private int messagesMissed;

        public ClientSocket(string ip, int p)
        {
            incoming = new List<NetworkMessage>();
            outgoing = new List<OutgoingBlock>();
            newMessages = new ManualResetEvent(false);
            logs = new List<LogModel>();
            serverIp = ip;
            port = p;
        }

        public bool disconnected
        {
            get
            {
                return _disconnected;
            }
        }

        public bool connected
        {
            get
            {
                return _connected;
            }
        }

        /// <summary>
        /// Any running worker threads are aborted first. The outgoing list is replaced, so unsent
        /// messages from the previous connection are dropped and message becomes the first to go
        /// out.
        /// </summary>
        public void Connect(NetworkMessage message, Action callback = null)
        {
            if (sendThread != null)
            {
                sendThread.Abort();
            }

            if (recieveThread != null)
            {
                recieveThread.Abort();
            }

            outgoing = new List<OutgoingBlock>();
            _connected = false;
            _disconnected = false;
            outgoing.Insert(0, new OutgoingBlock(message, callback));
            InternalConnect();
        }

        public void Send(NetworkMessage msg, Action callback = null)
        {
            // The enqueue runs on the caller's thread, so messages go out in the order of the
            // Sends.
            lock (outgoing)
            {
                outgoing.Add(new OutgoingBlock(msg, callback));
                // Signal that item was added.
                newMessages.Set();
            }
        }

        public NetworkMessage RetrieveMessage()
        {
            // The unlocked Count check avoids locking on empty frames. TryEnter waits at most 1
            // ms; when the lock is busy, null is returned and the message stays queued for a later
            // call. Messages come out oldest first.
            if (incoming.Count == 0)
            {
                return null;
            }

            if (Monitor.TryEnter(incoming, 1) == true)
            {
                NetworkMessage msg = incoming[0];
                incoming.RemoveAt(0);
                Monitor.Exit(incoming);
                return msg;
            }
            else
            {
                return null;
            }
        }

        public LogModel[] RetreiveLogs()
        {
            // Returns a snapshot and clears the buffer, so each log is handed out once. Null means
            // either nothing is buffered or the lock was busy.
            if (logs.Count == 0)
            {
                return null;
            }

            if (Monitor.TryEnter(logs, 1) == true)
            {
                LogModel[] temp = logs.ToArray();
                logs.Clear();
                Monitor.Exit(logs);
                return temp;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The protocol's send callbacks also call this, so it can run on the send thread itself.
        /// No thread is joined or aborted here; both loops stop when they next check _disconnected.
        /// </summary>
        public void Kill()
        {
            if (printLogs)
            {
                Log(LogType.Log, "Killing ClientSocket");
            }
            //Close the socket, also when the server or a ping timeout already ended the connection
            if (socket != null)
            {
                socket.Close();
            }
            _disconnected = true;
            _connected = false;
            // Wakes the send thread from its wait, so it sees _disconnected and ends.
            newMessages.Set();
        }

        //private methods
        //just wait for x milliseconds and then execute the action
        private void WaitFor(int milliseconds, Action callback)
        {
            // The callback runs on the new thread, so InternalConnect retries happen off the main
            // thread.
            new Thread(new ThreadStart(() =>
            {
                Thread.Sleep(milliseconds);
                callback();
            })).Start();
        }

        /// <summary>
        /// Called from worker threads; entries wait in logs until RetreiveLogs hands them to the
        /// main thread.
        /// </summary>
        private void Log(LogType t, string msg)
        {
            lock (logs)
            {
                logs.Add(new LogModel(t, msg));
            }
        }

        private void Log(Exception e)
        {
            lock (logs)
            {
                logs.Add(new LogModel(e));
            }
        }


        /// <summary>
        /// Resolves serverIp through DNS and starts a connect to the first address for which
        /// BeginConnect does not throw. The outcome arrives in HandleConnect on another thread.
        /// </summary>
        private void InternalConnect()
        {
            if (printLogs)
            {
                Log(LogType.Log, "Connect: Attempting connection to server " + serverIp + ":" + port);
            }
            try
            {
                //Get connect ip information
                IPHostEntry ipHost = Dns.GetHostEntry(serverIp);
                // The socket is always created for IPv4, so an IPv6 entry in the list throws and
                // the loop moves on to the next address.
                for (int i = 0; i < ipHost.AddressList.Length; i++)
                {
                    try
                    {
                        IPAddress ipAddr = ipHost.AddressList[i];
                        if (ipAddr == null)
                        {
                            continue;
                        }
                        IPEndPoint remoteEndPoint = new IPEndPoint(ipAddr, port);

                        // Create a TCP/IP  socket.  
                        socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        // Connect to the remote endpoint.  
                        socket.BeginConnect(remoteEndPoint, new AsyncCallback(HandleConnect), null);
                        // Once BeginConnect accepts an address, no other address is tried in this
                        // attempt. If that connect fails later, HandleConnect retries starting
                        // from DNS again.
                        break;
                    }
                    catch (Exception e)
                    {
                        // Once the last address fails too, the catch below logs it and retries.
                        if (i == ipHost.AddressList.Length - 1)
                        {
                            throw;
                        }
                        if (printErrors)
                        {
                            Log(e);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (printErrors)
                {
                    Log(e);
                }

                //Try again shortly
                connectionAttemps++;
                // Worked count: with the counter starting at 0, failures 1 through 9 each schedule
                // a retry 500 ms later, and the tenth failure logs the fatal error, so at most ten
                // attempts are made.
                if (connectionAttemps < 10)
                {
                    Log(LogType.Error, "Error while connecting to server, Retrying");
                    WaitFor(500, () =>
                    {
                        //try again
                        InternalConnect();
                    });
                }
                else
                {
                    Log(LogType.Error, "Error connecting to server, Fatal error");
                }
            }
        }

        private void HandleConnect(IAsyncResult result)
        {
            try
            {
                // EndConnect throws when the connect failed; the catch logs the exception and
                // control falls through to the retry below.
                if (result == null)
                {
                    if (printErrors)
                    {
                        Log(LogType.Error, "HandleConnect: Exception in socket module, result came back null");
                    }
                    return;
                }
                socket.EndConnect(result);

                // The workers start before _connected is set, so they may already be running while
                // connected still reads false.
                sendThread = new Thread(new ThreadStart(SendWorker));
                sendThread.Start();
                recieveThread = new Thread(new ThreadStart(RecieveWorker));
                recieveThread.Start();
                _connected = true;
                if (printLogs)
                {
                    Log(LogType.Log, "Connected");
                }
            }
            catch (Exception e)
            {
                Log(e);
            }

            //We are not connected, try again
            if (!_connected)
            {
                // Follows the same retry rule as InternalConnect, sharing its counter.
                connectionAttemps++;
                if (connectionAttemps < 10)
                {
                    Log(LogType.Error, "Error while connecting to server, Retrying");
                    WaitFor(500, () =>
                    {
                        //try again
                        InternalConnect();
                    });
                }
                else
                {
                    Log(LogType.Error, "Error connecting to server, Fatal error");
                }
            }
        }

        /// <summary>
        /// Takes the head of the queue under the lock but writes it outside the lock, so Send never
        /// waits on the network.
        /// </summary>
        private void SendWorker()
        {
            byte[] bytes;
            int bytesSent = 0;
            try
            {
                while (!_disconnected)
                {
                    OutgoingBlock msgToSend = null;
                    lock (outgoing)
                    {
                        if (outgoing.Count > 0)
                        {
                            msgToSend = outgoing[0];
                            outgoing.RemoveAt(0);
                        }
                    }
                    if (msgToSend != null)
                    {
                        try
                        {
                            String data = msgToSend.msg + eof;
                            // Messages whose text contains the Ping, JoinGame or Reconnect command
                            // names are not logged, which also keeps the game token carried by the
                            // last two out of the log.
                            if (printLogs && !msgToSend.msg.Contains("\"Ping\"")
                                && !msgToSend.msg.Contains("\"JoinGame\"") && !msgToSend.msg.Contains("\"Reconnect\""))
                            {
                                Log(LogType.Log, "Sending: " + data);
                            }
                            bytesSent = 0;
                            bytes = Encoding.UTF8.GetBytes(data);

                            while (bytesSent < bytes.Length)
                            {
                                //Sometimes we don't send all the data so we have to keep sending until it is all gone
                                bytesSent += socket.Send(bytes, bytesSent, bytes.Length - bytesSent, SocketFlags.None);
                            }
                            // The callback runs on this thread after the last byte is written. If
                            // it throws, the exception is logged and the message is not sent
                            // again.
                            if (msgToSend.callback != null)
                            {
                                try
                                {
                                    msgToSend.callback();
                                }
                                catch (Exception e)
                                {
                                    Log(e);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            if (printErrors)
                            {
                                Log(e);
                            }
                            // A failed write puts the message back at the head, which keeps the
                            // order, and the next pass tries it again.
                            lock (outgoing)
                            {
                                outgoing.Insert(0, msgToSend);
                            }
                        }
                    }
                    else
                    {
                        newMessages.WaitOne();
                    }
                    // The event is reset before the loop checks _disconnected and the queue again,
                    // so a Send or Kill that signals after the Reset wakes the next wait.
                    newMessages.Reset();
                }
            }
            catch (Exception e)
            {
                Log(e);
            }
        }

        /// <summary>
        /// Each pass polls for up to one second (1,000,000 microseconds) before deciding between
        /// reading, pinging or giving up.
        /// </summary>
        private void RecieveWorker()
        {
            Byte[] bytes = new Byte[bufferSize];
            int BytesRecv;
            String bufferString = string.Empty;
            // Keeps the bytes of a character that a read splits until the next read completes it.
            Decoder decoder = Encoding.UTF8.GetDecoder();
            char[] chars = new char[Encoding.UTF8.GetMaxCharCount(bufferSize)];

            while (!_disconnected)
            {
                try
                {
                    if (socket.Poll(1000000, SelectMode.SelectRead) == true)
                    {
                        // When the socket reports readable with nothing available, the server has
                        // closed the connection.
                        if (socket.Available == 0)
                        {
                            _disconnected = true;
                        }
                        else
                        {
                            BytesRecv = socket.Receive(bytes);
                            // Text accumulates across reads, and nothing is dispatched until the
                            // whole buffer ends exactly with <EOF>. For example, reads "A<EOF>B"
                            // and then "C<EOF>" leave A waiting until the second read, after which
                            // A and BC are queued together.
                            bufferString += new string(chars, 0, decoder.GetChars(bytes, 0, BytesRecv, chars, 0));
                            if (bufferString.EndsWith(eof))
                            {
                                List<string> messages = bufferString.Split(eof);
                                foreach (string s in messages)
                                {
                                    // Pong replies are not queued, but because bytes arrived they
                                    // still reset messagesMissed below.
                                    if (!s.Contains("\"Pong\""))
                                    {
                                        if (printLogs)
                                        {
                                            Log(LogType.Log, "Recieved: " + bufferString);
                                        }
                                        lock (incoming)
                                        {
                                            // NetworkMessage parses the JSON here; a parse
                                            // exception falls to the catch below and marks the
                                            // connection dropped.
                                            incoming.Add(new NetworkMessage(s));
                                        }
                                    }
                                }

                                bufferString = string.Empty;
                            }
                            messagesMissed = 0;
                        }
                    }
                    else if (messagesMissed >= 5)
                    {
                        _disconnected = true;
                    }
                    else
                    {
                        // Worked count: each silent second sends a Ping and adds 1. After five
                        // silent seconds and five pings the counter is 5, so the sixth silent poll
                        // marks the connection dropped, about six seconds after the last data.
                        Send(new NetworkMessage(Command.Ping));
                        messagesMissed++;
                    }
                }
                catch (Exception e)
                {
                    Log(e);
                    // Any exception ends the loop by marking the connection dropped.
                    _disconnected = true;
                }
            }
        }
    }
}
