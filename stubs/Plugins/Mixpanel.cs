// Stands in for the mixpanel analytics SDK: a plain stand-in for running here.
// Events are written to the log through Debug.Log instead of being sent.
using System;
using System.Collections.Generic;
using System.Text;

namespace mixpanel
{
	public class Value
	{
		readonly Dictionary<string, string> properties = new Dictionary<string, string>();

		public string this[string key]
		{
			get { return properties[key]; }
			set { properties[key] = value; }
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder("{");
			foreach(var p in properties)
			{
				if(sb.Length > 1) sb.Append(", ");
				sb.Append(p.Key).Append(": ").Append(p.Value);
			}
			return sb.Append("}").ToString();
		}
	}

	public static class Mixpanel
	{
		static string distinctId;
		static readonly Dictionary<string, DateTime> timedEvents = new Dictionary<string, DateTime>();

		public static void Identify(string uniqueId)
		{
			distinctId = uniqueId;
			UnityEngine.Debug.Log("Mixpanel identify: " + uniqueId);
		}

		public static void StartTimedEvent(string eventName)
		{
			timedEvents[eventName] = DateTime.UtcNow;
		}

		public static void Track(string eventName)
		{
			Track(eventName, new Value());
		}

		public static void Track(string eventName, Value properties)
		{
			DateTime start;
			if(timedEvents.TryGetValue(eventName, out start))
			{
				timedEvents.Remove(eventName);
				// The duration goes under the key duration, in seconds with up to three decimals;
				// the Mixpanel SDK records it as $duration.
				properties["duration"] = (DateTime.UtcNow - start).TotalSeconds.ToString("0.###");
			}
			UnityEngine.Debug.Log("Mixpanel track (" + distinctId + "): " + eventName + " " + properties);
		}
	}
}
