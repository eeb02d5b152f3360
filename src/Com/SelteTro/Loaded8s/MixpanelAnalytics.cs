/*
 * Static wrapper that sends gameplay and UI events to Mixpanel under fixed event and property
 * names. Init must run first: it sets the flag every other method checks and identifies the user,
 * and calls made before it are dropped, not queued.
 */
using UnityEngine;
using mixpanel;

namespace Com.SelteTro.Loaded8s{
	public class MixpanelAnalytics {
		static bool initialzed = false;

		/// <summary>
		/// Nothing clears the flag, so later calls only change the identity.
		/// </summary>
		public static void Init(string identity){
			initialzed = true;
			Mixpanel.Identify(identity);
		}

		/// <summary>
		/// Recorded under the event name Login, with the method as a property.
		/// </summary>
		public static void SignUp(string method){
			if(initialzed){
				Value val = new Value();
				val["Method"] = method;
				Mixpanel.Track("Login", val);
			}
		}

		/// <summary>
		/// Starts a Mixpanel timed event; EndGame tracks the same event name, which records the
		/// elapsed time.
		/// </summary>
		public static void StartGame(){
			if(initialzed){
				Mixpanel.StartTimedEvent("Start playing");
			}
		}

		public static void EndGame(){
			if(initialzed){
				Mixpanel.Track("Start playing");
			}
		}

		public static void EnterLocation(string location){
			if(initialzed){
				Value val = new Value();
				val["Location"] = location;
				Mixpanel.Track("Locations", val);
			}
		}

		public static void Flight(string classType){
			if(initialzed){
				Value val = new Value();
				val["Class"] = classType;
				Mixpanel.Track("Airport", val);
			}
		}

		public static void Train(string classType){
			if(initialzed){
				Value val = new Value();
				val["Class"] = classType;
				Mixpanel.Track("Train", val);
			}
		}

		public static void Purchasing(string item) {
			if(initialzed){
				Value val = new Value();
				val["Item"] = item;
				Mixpanel.Track("Purchasing", val);
			}
		}

		public static void JoinTeam(string item) {
			if(initialzed){
				Value val = new Value();
				val["Team"] = item;
				Mixpanel.Track("JoinTeam", val);
			}
		}

		public static void Watch(string video){
			if(initialzed){
				Value val = new Value();
				val["video name"] = video;
				Mixpanel.Track("Videos", val);
			}
		}

		public static void OpenShop(string name){
			if(initialzed){
				Value val = new Value();
				val["name"] = name;
				Mixpanel.Track("Shops", val);
			}
		}

		public static void Link(string link){
			if(initialzed){
				Value val = new Value();
				val["link"] = link;
				Mixpanel.Track("Aboutus", val);
			}
		}

		/// <summary>
		/// The property holds the bool's text, "True" or "False", exactly as passed in.
		/// </summary>
		public static void Music(bool mute){
			if(initialzed){
				Value val = new Value();
				val["On"] = mute.ToString();
				Mixpanel.Track("Music", val);
			}
		}

		public static void Sound(bool mute){
			if(initialzed){
				Value val = new Value();
				val["On"] = mute.ToString();
				Mixpanel.Track("Sound", val);
			}
		}

		public static void EndTutorial(){
			if(initialzed){
				Mixpanel.Track("Tutorial End");
			}
		}
	}
}
