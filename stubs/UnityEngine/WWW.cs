// Stands in for the Unity engine (for running the scripts here): WWW sends a real HTTP request on
// a background thread, and WWWForm builds a URL-encoded form. WWW.apiBaseUrl points the game's
// API host at another server (the server stand-in on this machine).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public class WWW
	{
		// When set (e.g. "http://127.0.0.1:8080/"), a request to either of the game's API hosts
		// goes to this base URL instead, the rest of the path kept. Null: no rewrite.
		public static string apiBaseUrl;

		// The requests under way: a host that runs frames faster than real time keeps to real time
		// while one is, so that the scripts' timeouts (counted in frame time) mean what they say.
		static int requestsInFlight;
		public static int inFlight { get { return Volatile.Read(ref requestsInFlight); } }

		static readonly string[] apiHosts = {
			"https://api.loaded8s.example/",
			"https://test-api.loaded8s.example/"
		};

		readonly object gate = new object();
		bool done;
		string errorText;
		byte[] body = new byte[0];

		// A GET.
		public WWW(string url)
		{
			Start(url, null, null);
		}

		// A POST of the bytes as a URL-encoded form.
		public WWW(string url, byte[] postData)
		{
			Start(url, postData, "application/x-www-form-urlencoded");
		}

		// A POST of the form's fields.
		public WWW(string url, WWWForm form)
		{
			Start(url, form.data, "application/x-www-form-urlencoded");
		}

		public bool isDone
		{
			get { lock (gate) return done; }
		}

		// Null on success; the status line for an HTTP error, or the failure's message.
		public string error
		{
			get { lock (gate) return errorText; }
		}

		// The response body as UTF-8 (empty until done).
		public string text
		{
			get
			{
				lock (gate)
					return done ? Encoding.UTF8.GetString(body) : string.Empty;
			}
		}

		void Start(string url, byte[] postData, string contentType)
		{
			bool local = false;
			if (apiBaseUrl != null)
			{
				foreach (string host in apiHosts)
				{
					if (url.StartsWith(host, StringComparison.Ordinal))
					{
						url = apiBaseUrl.TrimEnd('/') + "/" + url.Substring(host.Length);
						local = true;
						break;
					}
				}
			}
			Interlocked.Increment(ref requestsInFlight);
			Thread thread = new Thread(() => Send(url, postData, contentType, local));
			thread.IsBackground = true;
			thread.Start();
		}

		void Send(string url, byte[] postData, string contentType, bool local)
		{
			string failure = null;
			byte[] received = new byte[0];
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
				if (local)
					request.Proxy = null;
				if (postData != null)
				{
					request.Method = "POST";
					request.ContentType = contentType;
					request.ServicePoint.Expect100Continue = false;
					request.ContentLength = postData.Length;
					using (Stream s = request.GetRequestStream())
						s.Write(postData, 0, postData.Length);
				}
				using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
					received = ReadAll(response);
			}
			catch (WebException e)
			{
				HttpWebResponse response = e.Response as HttpWebResponse;
				if (response != null)
				{
					using (response)
					{
						failure = (int)response.StatusCode + " " + response.StatusDescription;
						received = ReadAll(response);
					}
				}
				else
				{
					failure = e.Message;
				}
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
			lock (gate)
			{
				errorText = failure;
				body = received;
				done = true;
			}
			Interlocked.Decrement(ref requestsInFlight);
		}

		static byte[] ReadAll(HttpWebResponse response)
		{
			using (Stream s = response.GetResponseStream())
			using (MemoryStream m = new MemoryStream())
			{
				s.CopyTo(m);
				return m.ToArray();
			}
		}
	}

	public class WWWForm
	{
		readonly List<string> fields = new List<string>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? string.Empty));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}

		// The fields as "name=value&...", URL-encoded UTF-8; empty when none were added.
		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(string.Join("&", fields)); }
		}
	}
}
