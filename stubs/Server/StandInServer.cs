// Stand-in of the game's servers, for running the client here: it starts the HTTP API and the
// table server on 127.0.0.1, each on a free port, sharing one in-memory store.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Loaded8sServer {
	public sealed class StandInServer : IDisposable {
		private readonly GameData data = new GameData();
		private HttpListener http;
		private TableServer tables;
		private ApiHandler api;

		public string ApiUrl { get; private set; }

		public int TablePort {
			get { return tables != null ? tables.Port : 0; }
		}

		/// <summary>While set, every HTTP request is refused (503), as when the network is down.</summary>
		public bool Offline { get; set; }

		/// <summary>Multiplies the table server's waits (1: as the real one; less makes a match quicker).</summary>
		public double TablePace {
			get { return tables.pace; }
			set { tables.pace = value; }
		}

		/// <summary>While set, the table server closes its connections and every new one at once.</summary>
		public bool TableOffline {
			get { return tables.offline; }
			set {
				tables.offline = value;
				if(value) {
					tables.Drop();
				}
			}
		}

		/// <summary>Closes the table server's connections once, as when the network drops for a moment.</summary>
		public void DropTableConnections() {
			tables.Drop();
		}

		public StandInServer() {
		}

		public void Start() {
			tables = new TableServer(data);
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			ApiUrl = "http://127.0.0.1:" + port + "/";
			http = new HttpListener();
			http.Prefixes.Add(ApiUrl);
			http.Start();
			api = new ApiHandler(data, tables, ApiUrl);
			new Thread(Listen) { IsBackground = true }.Start();
		}

		private void Listen() {
			while(http != null && http.IsListening) {
				try {
					HttpListenerContext context = http.GetContext();
					if(Offline) {
						context.Response.StatusCode = 503;
						context.Response.Close();
						continue;
					}
					ThreadPool.QueueUserWorkItem(_ => api.Handle(context));
				}
				catch(Exception) {
				}
			}
		}

		/// <summary>As when time passes: every session ends (a call with its token gets code 350)
		/// and every PIN sent runs out.</summary>
		public void Expire() {
			lock(data.sync) {
				data.sessions.Clear();
				foreach(string email in new List<string>(data.pins.Keys)) {
					data.pins[email] = new KeyValuePair<int, DateTime>(data.pins[email].Key, DateTime.MinValue);
				}
			}
		}

		/// <summary>The PIN last mailed to that address (the mail is a line on the console), or 0.</summary>
		public int MailedPin(string email) {
			lock(data.sync) {
				KeyValuePair<int, DateTime> pin;
				return data.pins.TryGetValue(email.ToLowerInvariant(), out pin) ? pin.Key : 0;
			}
		}

		public void Dispose() {
			if(http != null) {
				HttpListener listener = http;
				http = null;
				listener.Close();
			}
			if(tables != null) {
				tables.Stop();
			}
		}
	}
}
