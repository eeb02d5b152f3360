using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using Com.SelteTro.Loaded8s;
using Serialization;
using Loaded8sClientSocket;
using Com.SelteTro.Loaded8s.Tools;

namespace Com.SelteTro.Loaded8s
{
    /// <summary>
    /// A wrapper module for a winsock socket
    /// </summary>
    public class ClientSocket
    {
        /// <summary>
        /// Logging:
        /// set printLogs to true for internal logging
        /// set printErrors to true for internal error
        /// </summary>
        public static bool printLogs = true, printErrors = true;

        /// <summary>
        /// End of file terminator
        /// </summary>
        public const string eof = "<EOF>";

        /// <summary>
        /// the default port the server runs on... IF the server is hosted in the same machine
        /// </summary>
        const int origPort = 11000;
        /// <summary>
        /// size of the buffer to store incoming messages
        /// </summary>
        const int bufferSize = 1024;
        /// <summary>
        /// used for logs
        /// </summary>
        const string TAG = "ClientSocket";

        /// <summary>
        /// the engine for sending and recieving data
        /// </summary>
        private Socket socket;

        /// <summary>
        /// current state of the socket: whether the client is disconnected
        /// </summary>
        private bool _disconnected;
        /// <summary>
        /// current state of the socket: whether the client is connected
        /// </summary>
        private bool _connected;

        /// <summary>
        /// queue containing all the messages that the client recieved
        /// </summary>
        private List<SocketMessage> incoming;

        /// <summary>
        /// Outgoing block that contains message and callback to call when it has been sent
        /// </summary>
        class OutgoingBlock
        {
            /// <summary>
            /// The text is sent as is; SendWorker appends the terminator again when it writes it
            /// out.
            /// </summary>
            public string msg;
            /// <summary>
            /// Runs on the send thread after every byte of msg is written, so it must not touch
            /// Unity objects directly.
            /// </summary>
            public Action callback;
            public OutgoingBlock(string m, Action c = null)
            {
                msg = m;
                callback = c;
            }
        }

        /// <summary>
        /// queue containing all message to be sent to the server
        /// </summary>
        private List<OutgoingBlock> outgoing;

        /// <summary>
        /// queue containing all the messages that were logged by the clientsocket
        /// </summary>
        private List<LogModel> logs;

        /// <summary>
        /// One entry queued from the worker threads, to be drained and printed by the caller
        /// through RetreiveLogs.
        /// </summary>
        public class LogModel
        {
            public string msg;
            public LogType type;
            public System.Exception exception;
            public LogModel(LogType t, string m) { msg = m; type = t; }
            /// <summary>
            /// Exception entries leave msg null; readers check type before using msg.
            /// </summary>
            public LogModel(System.Exception e) { type = LogType.Exception; exception = e; }
        }

        /// <summary>
        /// The thread module that will send messages to the server
        /// </summary>
        private Thread sendThread;
        /// <summary>
        /// The thread module that will recieve message from the server
        /// </summary>
        private Thread recieveThread;
        /// <summary>
        /// an event that wakes the send thread when new messages have been queued
        /// </summary>
		private ManualResetEvent newMessages;

        /// <summary>
        /// the server Ip
        /// </summary>
        string serverIp;
        /// <summary>
        /// the server Port
        /// </summary>
        int port, connectionAttemps = 0;

        /// <summary>
        /// number of consecutive poll timeouts without any incoming data
        /// </summary>
        int messagesMissed = 0;

        /// <summary>
        /// Initialize a new client socket wrapper
        /// </summary>
        /// <param name="ip">the server ip</param>
        /// <param name="p">the server port</param>
        public ClientSocket(string ip, int p)
        {
            // The queues are made here and not at their fields, so both constructors must repeat
            // this setup.
            incoming = new List<SocketMessage>();
            outgoing = new List<OutgoingBlock>();
            newMessages = new ManualResetEvent(false);
            logs = new List<LogModel>();
            serverIp = ip;
            port = p;
        }

        /// <summary>
        /// Initialize a new client socket wrapper
        /// </summary>
        /// <param name="ip">the server ip</param>
        public ClientSocket(string ip)
        {
            incoming = new List<SocketMessage>();
            outgoing = new List<OutgoingBlock>();
            newMessages = new ManualResetEvent(false);
            logs = new List<LogModel>();
            serverIp = ip;
            // With no port given, the client falls back to origPort.
            port = origPort;
        }

        /// <summary>
        /// gets the current state of the socket client
        /// </summary>
        /// <returns>whether the client is disconnected</returns>
        public bool disconnected
        {
            get { return _disconnected; }
        }

        /// <summary>
        /// gets the current state of the socket client
        /// </summary>
        /// <returns>whether the client is connected</returns>
        public bool connected
        {
            get { return _connected; }
        }

        /// <summary>
        /// Runs the callback on a fresh thread after the delay, never on the caller's thread, so a
        /// retry does not block the socket callback.
        /// </summary>
        private void WaitFor(int milliseconds, Action callback)
        {
            new System.Threading.Thread(() =>
            {
                System.Threading.Thread.Sleep(milliseconds);
                callback();
            }).Start();
        }

        private void Log(LogType t, string msg)
        {
            lock (logs)
            {
                logs.Add(new LogModel(t, msg));
            }
        }

        private void Log(System.Exception e)
        {
            lock (logs)
            {
                logs.Add(new LogModel(e));
            }
        }

        /// <summary>
        /// Fires an asynchronous attempt for establishing a connection with the new specified server
        /// </summary>
        public void Connect(Command command, Action callback, params object[] args)
        {
            // Aborts the old workers before the queue is replaced, so no old thread keeps reading
            // or writing the outgoing list.
            if (sendThread != null)
                sendThread.Abort();

            if (recieveThread != null)
                recieveThread.Abort();

            // Unsent messages from an earlier connection are dropped; only this command goes out
            // first.
            outgoing = new List<OutgoingBlock>();
            _connected = false;
            _disconnected = false;

            // The first command is queued before the connection exists and goes out as soon as the
            // send thread starts.
            outgoing.Insert(0, new OutgoingBlock(Jsonify(command, args), callback));

            InternalConnect();
        }

        private void InternalConnect()
        {
            if (printLogs)
                Log(LogType.Log, "Connect: Attempting connection to server " + serverIp);

            try
            {
                //initializing connection parameters
                var hostInfo = Dns.GetHostEntry(serverIp);

                // Only the first address on which BeginConnect starts is used; one that throws
                // moves on to the next.
                for (int i = 0; i < hostInfo.AddressList.Length; i++)
                {
                    try
                    {
                        IPAddress ip = hostInfo.AddressList[i];

                        if (ip == null)
                            continue;

                        IPEndPoint remoteEP = new IPEndPoint(ip, port);

                        // Always IPv4, so an IPv6 entry in the address list throws here and the
                        // loop goes on.
                        socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                        //Connect to the remote ip address
                        socket.BeginConnect(remoteEP, new AsyncCallback(HandleConnect), null);
                        break;
                    }
                    catch (System.Exception ex)
                    {
                        // Once the last address fails too, the catch below logs it and retries.
                        if (i == hostInfo.AddressList.Length - 1)
                            throw;
                        if (printErrors)
                            Log(ex);
                    }
                }
            }
            catch (System.Exception e)
            {
                if (printErrors)
                    Log(e);

                // connectionAttemps is never reset on success, so the 10-attempt limit counts over
                // the whole life of this object, Connect calls included.
                connectionAttemps++;
                if (connectionAttemps < 10)
                {
                    Log(LogType.Error, "Error while connecting to server, Retrying");
                    WaitFor(500, () =>
                    {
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
        /// retrieve a message from the incoming queue
        /// </summary>
        public SocketMessage RetrieveMessage()
        {
            // Peeks at Count without the lock; a miss only delays the message to the next call.
            if (incoming.Count == 0)
                return null;

            // Waits at most 1 ms for the lock so a polling caller is never stalled by the receive
            // thread; null means "try again".
            if (Monitor.TryEnter(incoming, 1))
            {
                SocketMessage msg = incoming[0];
                incoming.RemoveAt(0);
                Monitor.Exit(incoming);
                return msg;
            }
            else return null;
        }

        public LogModel[] RetreiveLogs()
        {
            // Returns null when empty or when the lock is busy, never an empty array.
            if (logs.Count == 0)
                return null;

            if (Monitor.TryEnter(logs, 1))
            {
                LogModel[] entries = logs.ToArray();
                logs.Clear();
                Monitor.Exit(logs);
                return entries;
            }
            else return null;

        }

        /// <summary>
        /// closes the socket and stops the worker loops
        /// </summary>
        public void Kill()
        {
            if (printLogs)
                Log(LogType.Log, "Killing ClientSocket");

            // The socket is closed even when the server or a ping timeout already ended the
            // connection; the workers see _disconnected and leave their loops, the send thread
            // woken from its wait.
            if (socket != null)
                socket.Close();

            _disconnected = true;
            _connected = false;
            newMessages.Set();

        }

        /// <summary>
        /// Schedule a message for sending to the server
        /// </summary>
        /// <param name="command"></param>
        /// <param name="callback"></param>
        /// <param name="args"></param>
        public void Send(Command command, Action callback, params object[] args)
        {
            // Queued on the caller's thread, so messages go out in the order of the Sends.
            string msg = Jsonify(command, args);
            lock (outgoing)
            {
                outgoing.Add(new OutgoingBlock(msg, callback));
                newMessages.Set();
            }
        }

        #region private handling methods
        /// <summary>
        /// handles connection status and initializes send and recieve threads
        /// </summary>
        /// <param name="result"></param>
        private void HandleConnect(IAsyncResult result)
        {
            try
            {
                if (result == null)
                {
                    if (printErrors)
                        Log(LogType.Error, "HandleConnect: Exception in socket module, result came back null");
                    return;
                }

                // Throws if the connection failed; _connected then stays false and the retry below
                // runs.
                socket.EndConnect(result);

                sendThread = new Thread(SendWorker);
                sendThread.Start();
                recieveThread = new Thread(RecieveWorker);
                recieveThread.Start();

                // Set only after both workers are started.
                _connected = true;
                if (printLogs)
                    Log(LogType.Log, "Connected");
            }
            catch (System.Exception e)
            {
                Log(e);
            }

            if (!_connected)
            {
                connectionAttemps++;
                if (connectionAttemps < 10)
                {
                    Log(LogType.Error, "Error while connecting to server, Retrying");
                    WaitFor(500, () =>
                        {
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
        /// The thread module responsible for sending outgoing messages
        /// </summary>
        private void SendWorker()
        {
            byte[] msgBuffer;
            int bytesSent = 0;
            try
            {
                while (!_disconnected)
                {
                    OutgoingBlock block = null;
                    lock (outgoing)
                    {
                        if (outgoing.Count > 0)
                        {
                            block = outgoing[0];
                            outgoing.RemoveAt(0);
                        }
                    }

                    if (block != null)
                    {
                        try
                        {
                            // Pings are not logged, since the receive loop may send one every
                            // second of silence.
                            if (printLogs && !block.msg.Contains("\"Ping\""))
                                Log(LogType.Log, "Sending: " + block.msg);

                            bytesSent = 0;
                            // The terminator lets the server split the stream into messages.
                            msgBuffer = Encoding.UTF8.GetBytes(block.msg + eof);
                            // Send may write only part of the buffer, so it loops until every byte
                            // is out.
                            while (bytesSent < msgBuffer.Length)
                                bytesSent += socket.Send(msgBuffer, bytesSent, msgBuffer.Length - bytesSent, SocketFlags.None);

                            if (block.callback != null)
                            {
                                try
                                {
                                    block.callback();
                                }
                                catch (System.Exception e)
                                {
                                    Log(e);
                                }
                            }
                        }
                        catch (System.Exception e)
                        {
                            if (printErrors)
                                Log(e);

                            lock (outgoing)
                            {
                                // A failed block goes back to the front, so it is retried before
                                // newer messages and order is kept.
                                outgoing.Insert(0, block);
                            }
                        }
                    }
                    else
                    {
                        newMessages.WaitOne();
                    }
                    // Reset before the loop checks _disconnected and the queue again, so a Send or
                    // Kill that signals after this wakes the next wait.
                    newMessages.Reset();
                }
            }
            catch (System.Exception e)
            {
                Log(e);
            }
        }

        /// <summary>
        /// the thread module responsible for recieving incoming messages
        /// </summary>
        private void RecieveWorker()
        {
            //buffer to be used for recieving
            byte[] recieveBuffer = new byte[bufferSize];

            //number of bytes that have been recieved
            int bytesRead;

            //the content of the response
            string responseContent = string.Empty;

            // Keeps the bytes of a character that a read splits until the next read completes it.
            Decoder decoder = Encoding.UTF8.GetDecoder();
            char[] chars = new char[Encoding.UTF8.GetMaxCharCount(bufferSize)];

            //to leave this loop... as normally there are no disconnections, this is the only way to do so
            while (!_disconnected)
            {
                try
                {
                    //block until there are some contents, while checking at instants to see if the connection is closed from the serveer
                    if (socket.Poll(1000000, SelectMode.SelectRead))
                    {
                        // Readable with nothing to read means the server closed the connection.
                        if (socket.Available == 0)
                        {
                            _disconnected = true;
                        }
                        else
                        {
                            // A read may hold part of a message, or several; text is gathered
                            // until it ends with the terminator.
                            bytesRead = socket.Receive(recieveBuffer);

                            //reading the recieved text
                            responseContent += new string(chars, 0, decoder.GetChars(recieveBuffer, 0, bytesRead, chars, 0));

                            //if the response contains the EOF text, then directly after doing actions on the stream, reset it
                            if (responseContent.EndsWith(eof))
                            {
                                //parsing the current incoming
                                List<string> messages = StringExtensions.Split(responseContent, eof);

                                foreach (string message in messages)
                                {
                                    //ignoring pong messages
                                    if (message.Contains("\"Pong\""))
                                        continue;

                                    if (printLogs)
                                        Log(LogType.Log, "Recieved: " + responseContent);

                                    lock (incoming)
                                    {
                                        incoming.Add(new SocketMessage(message));
                                    }
                                }
                                responseContent = string.Empty;
                            }

                            // Any incoming data, a Pong included, resets the silence count.
                            messagesMissed = 0;

                        }
                    }
                    else
                    {
                        // Each second-long poll with no data sends a Ping; after 5 unanswered
                        // pings, about 6 seconds of silence, the connection is treated as lost.
                        if (messagesMissed >= 5)
                        {
                            _disconnected = true;
                        }
                        else
                        {
                            Send(Command.Ping, null);
                            messagesMissed++;
                        }
                    }

                }
                catch (System.Exception e)
                {
                    Log(e);
                    // Any receive error ends the loop; nothing in it reconnects.
                    _disconnected = true;
                }
            }
        }
        #endregion

        /// <summary>
        /// a unified method for jsonifying messages for the server
        /// {
        ///     command:9
        ///     
        /// }
        /// </summary>
        public string Jsonify(Command command, params object[] args)
        {
            // Example: Jsonify(c, 5, "a") gives { "command": <c>, "val1": 5, "val2": "a"}<EOF>;
            // argument keys start at val1.
            StringBuilder sb = new StringBuilder();
            sb.Append("{ \"command\": ");
            sb.Append(Serializer.Serialize(command));
            for (int i = 0; i < args.Length; i++)
            {
                sb.Append(", \"val"); sb.Append(i + 1); sb.Append("\": ");
                sb.Append(Serializer.Serialize(args[i]));
            }

            sb.Append("}");
            // The result already ends in the terminator, and SendWorker adds another one.
            sb.Append(ClientSocket.eof);
            return sb.ToString();
        }
    }
}
