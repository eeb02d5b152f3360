/*
 * Runs the login screen. It opens and closes the panel, blocks and unblocks input during requests,
 * and sends credentials from the standard form, Facebook, Google Play or Game Center to the
 * network layer. On opening it reads the login type saved in persistent data; for a remembered
 * method it hides the panel behind a spinner and retries that method without user input. Each
 * success path records the login type and credentials, commits persistent data and calls Continue.
 * Failure paths show a message whose dismissal calls UnBlockUI, which also brings the panel back
 * if it was hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Com.SelteTro;
using System.Text.RegularExpressions;
using Facebook.Unity;
using UnityEngine.SocialPlatforms.GameCenter;

namespace Com.SelteTro.Loaded8s
{
	public class LoginController : MonoBehaviour {

		/// <summary>
		/// Set by the first instance to run Awake, and read through instance by LoginHandler
		/// subclasses.
		/// </summary>
		private static LoginController _instance;
		public static LoginController instance
		{
			get { return _instance; }
		}
		public RestApiConnectionContrroller rest;
		public DisappearingUIElement mainPanel;

		public WarningsController warnings;
		public InputField loginField;

		public DisappearingUIElement spinner;

		public AudioFader loginAudio;

		public GameObject gameCenterButton;
		public GameObject googlePlayButton;

		/// <summary>
		/// Shared end of each successful login. When the player's tutorial flag is set, the main
		/// panel fades out and the store opens in tutorial mode; closing that store goes to the
		/// practice table with index 0. Otherwise the scene moves straight to The8.
		/// </summary>
		public void Continue(){
			spinner.Disappear ();
			Debug.Log("Continue");

			if (Toolbox.game.playerData.tutorial) {
				mainPanel.Disappear (() => {
					System.Action CloseCallback = () => {
						Toolbox.store.CloseStore();
					    Toolbox.game.GoToTable(GameLocation.Practice, 0);
					};

					Toolbox.store.OpenAsTutorial(CloseCallback);
				});
			} else {
				Toolbox.scene.GoToLocation(Location.The8);
			}
		}

		/// <summary>
		/// signedIn decides whether the credentials are kept in persistent data after success. Open
		/// passes true when retrying stored credentials, so they stay saved. The regex checks run
		/// only when all three patterns are set, and both failures show the same message.
		/// </summary>
		public void Authenticate(string username, string password, bool signedIn = false) {
			BlockUI ();

			if (Toolbox.game.initData.usernameRegex != null && Toolbox.game.initData.passwordRegex != null && Toolbox.game.initData.emailRegex != null) {
				if (!Regex.IsMatch (username, Toolbox.game.initData.usernameRegex)) {
					Toolbox.message.OK ("invalid", UnBlockUI);
					return;
				} else if (!Regex.IsMatch (password, Toolbox.game.initData.passwordRegex)) {
					Toolbox.message.OK ("invalid", UnBlockUI);
					return;
				}
			}

			Toolbox.network.AuthenticateUser (username, password, (response) => {
				switch (response.error) {
				case ErrorType.ALL_FINE:
					Toolbox.game.persistentData.loginType = PersistentData.LoginType.STANDARD;
					if(signedIn){
						Toolbox.game.persistentData.password = password;
						Toolbox.game.persistentData.username = username;
					}
					else {
						Toolbox.game.persistentData.password = null;
						Toolbox.game.persistentData.username = null;
					}
					Toolbox.game.persistentData.Commit();
					Continue ();
					break;
				case ErrorType.PERLIMINARY:
					Toolbox.message.OK ("empty", UnBlockUI);
					Debug.Log ("Username or password wasnt provided");
					break;
				case ErrorType.RESULT:

					if (response.errorCode == 30) {
						//Wrong username or password
						Toolbox.message.OK ("failed-to-match", UnBlockUI);
					} else {
						//Network error
						Toolbox.message.OK ("network-error-1", UnBlockUI);
					}


					Debug.Log ("Serverside error: " + response.errorMsg);
					break;
				// Also covers ErrorType.NETWORK, which has no case of its own.
				default:
					Toolbox.message.OK ("network-error-1", UnBlockUI);
					Debug.LogError (response.error + " " + response.errorMsg);
					break;
				}
				
			});
		}

		/// <summary>
		/// Called by RestApiConnectionContrroller after it has checked for empty fields and
		/// matching passwords.
		/// </summary>
		public void RegisterUser(string username, string password, string displayName, string email)
		{
			BlockUI ();
			if (Toolbox.game.initData.usernameRegex != null && Toolbox.game.initData.passwordRegex != null && Toolbox.game.initData.emailRegex != null) {
				if (!Regex.IsMatch (username, Toolbox.game.initData.usernameRegex)) {
					Toolbox.message.OK ("invalid-username", UnBlockUI);
					return;
				} else if (!Regex.IsMatch (password, Toolbox.game.initData.passwordRegex)) {
					Toolbox.message.OK ("invalid-password", UnBlockUI);
					return;
				} else if (!Regex.IsMatch (email, Toolbox.game.initData.emailRegex)) {
					Toolbox.message.OK ("invalid-email", UnBlockUI);
					return;
				}
			}

			Toolbox.network.RegisterUser (username, password, displayName, email, (response) => {
				
				switch (response.error) {
				case ErrorType.ALL_FINE:
					
					MixpanelAnalytics.SignUp("Normal");
					Toolbox.game.persistentData.loginType = PersistentData.LoginType.STANDARD;
					// Only the username is written; any stored password keeps its earlier value.
					Toolbox.game.persistentData.username = username;
					Toolbox.game.persistentData.Commit();
					Continue ();
					break;
				case ErrorType.PERLIMINARY:
					Toolbox.message.OK ("missing-parameters", UnBlockUI);
					Debug.Log ("Not all parameters were provided");
					break;
				case ErrorType.NETWORK:
					Toolbox.message.OK ("network-error-1", UnBlockUI);
					Debug.Log ("Network error: " + response.errorMsg);
					break;
				case ErrorType.RESULT:

					if (response.errorCode == 321) {
						Toolbox.message.OK ("invalid-username", UnBlockUI);
					} else if(response.errorCode == 323){
						Toolbox.message.OK ("Username already exists", UnBlockUI);
					}else if (response.errorCode == 320) {
						Toolbox.message.OK ("invalid-password", UnBlockUI);
					} else if (response.errorCode == 322) {
						Toolbox.message.OK ("invalid-email", UnBlockUI);
					} else if (response.errorCode == 324) {
						Toolbox.message.OK ("Email already in use", UnBlockUI);
					}else {//network
						Toolbox.message.OK ("network-error-1", UnBlockUI);
					}
					Debug.Log ("Serverside error on register: " + response.errorMsg);
					break;
				// Other error types unblock the form with no message.
				default:
					UnBlockUI();
					break;
				}
			});
		}

		#region FacebookAuthentication

		/// <summary>
		/// Sends the Facebook access token with the device's unique identifier. Success clears the
		/// stored username and password, because this login type does not use them.
		/// </summary>
		private void FacebookAuthentication(string accessToken){
			Toolbox.network.AuthenticateFacebook (accessToken, SystemInfo.deviceUniqueIdentifier, (response) => {
				switch (response.error) {
				case ErrorType.ALL_FINE:
					MixpanelAnalytics.SignUp("Facebook");
					Toolbox.game.persistentData.loginType = PersistentData.LoginType.FACEBOOK;
					Toolbox.game.persistentData.password = null;
					Toolbox.game.persistentData.username = null;
					Toolbox.game.persistentData.Commit();
					Continue();
					break;
				case ErrorType.PERLIMINARY:
					Toolbox.message.OK ("Facebook error 1, should not happen ....", UnBlockUI);
					Debug.Log ("Facebook error 1: Username or password wasnt provided");
					break;
				case ErrorType.RESULT:

					Toolbox.message.OK ("network-error-1", UnBlockUI);

					Debug.Log ("Serverside error: " + response.errorMsg);
					break;
				default:
					Toolbox.message.OK ("network-error-1", UnBlockUI);
					Debug.LogError (response.error + " " + response.errorMsg);
					break;
				}
			});
		}

		#endregion
		#region GooglePlayAuth
		/// <summary>
		/// Does not block the UI; callers do that through LoginThroughGooglePlay or HideUI. A null
		/// response is handled before the switch, because reading res.error on it would throw.
		/// </summary>
		public void GooglePlayAuthenticate(){
			GoogleController.instance.Authenticate ((res) => {
				if (res == null) {
					Toolbox.message.OK ("Could not authenticate through google", UnBlockUI);
					Debug.Log ("Could not authenticate through google, response is null");
					return;
				}
				switch (res.error) {
				case ErrorType.ALL_FINE:
					MixpanelAnalytics.SignUp("Google Plus");
					Toolbox.game.persistentData.loginType = PersistentData.LoginType.GOOGLEPLUS;
					Toolbox.game.persistentData.password = null;
					Toolbox.game.persistentData.username = null;
					Toolbox.game.persistentData.Commit();
					Continue();
					break;
				case ErrorType.PERLIMINARY:
					Toolbox.message.OK ("Google Plus error 1, should not happen ....", UnBlockUI);
					Debug.Log ("Google Plus error 1: Username or password wasnt provided");
					break;
				case ErrorType.RESULT:

					Toolbox.message.OK ("network-error-1", UnBlockUI);

					Debug.Log ("Serverside error: " + res.errorMsg);
					break;
				default:
					Toolbox.message.OK ("network-error-1", UnBlockUI);
					Debug.LogError (res.error + " " + res.errorMsg);
					break;
				}
			});
		}

		/// <summary>
		/// Passing false skips BlockUI for a caller that has already locked or hidden the panel.
		/// </summary>
		public void LoginThroughGooglePlay(bool block){
			if (block == true) {
				BlockUI ();
			}
			GooglePlayAuthenticate ();
		}
		#endregion
		#region Gamecenter

		/// <summary>
		/// Open calls this with false after HideUI. When err is 0, the player id, username, url,
		/// signature, salt and timestamp go to the server with the device identifier. err values 2,
		/// 1 and 4 show their own messages, and any other value only unblocks the form.
		/// </summary>
		public void LoginThroughtGamecenter(bool block){
			if (block == true) {
				BlockUI ();
			}


			GameCenterController.instance.Authenticate ((response) => {
				Debug.Log (response);

				if (response.err == 0) {
					// Only ALL_FINE counts as success; every other error type shows the server's
					// errorMsg appended to a fixed text.
					Action<AuthenticateUserResponse> callback = delegate(AuthenticateUserResponse res) {
						switch (res.error) {
						case ErrorType.ALL_FINE:
							MixpanelAnalytics.SignUp("Gamecenter");
							Toolbox.game.persistentData.loginType = PersistentData.LoginType.GAMECENTER;
							Toolbox.game.persistentData.password = null;
							Toolbox.game.persistentData.username = null;
							Toolbox.game.persistentData.Commit();
							Continue ();
							break;
						default:
							Toolbox.message.OK("Error communicating with server: "+res.errorMsg, UnBlockUI);
							break;
						}
					};
						
					Toolbox.network.AuthenticateGameCenter(response.playerId.ToString(),response.username.ToString(),response.url.ToString(), response.signature.ToString(),response.salt.ToString(),response.timeStamp.ToString(),SystemInfo.deviceUniqueIdentifier,callback);
				} else if (response.err == 2) {
					Toolbox.message.OK ("error-gamecenter", UnBlockUI);
				} else if (response.err == 1) {
					Toolbox.message.OK ("User authenticated, but user is not authenticated ?!?!?", UnBlockUI);
				} else if (response.err == 4) {
					Toolbox.message.OK ("not-ios", UnBlockUI);
				} else {
					UnBlockUI ();
				}
			});

		}

		/// <summary>
		/// Parameterless overload that always blocks the UI first.
		/// </summary>
		public void LoginThroughtGamecenter(){
			LoginThroughtGamecenter (true);
		}

		#endregion
		#region Facebook
		/// <summary>
		/// An error string from the Facebook controller is shown to the player. A response with
		/// neither an error nor a token only unblocks the form; otherwise the token goes to
		/// FacebookAuthentication.
		/// </summary>
		public void LoginThroughFacebook(){
			BlockUI ();
			FacebookController.instance.Login ((response) => {
				if (response.error != null) {
					Toolbox.message.OK ("Error during loging atempt: "+response.error, UnBlockUI);
				} else if (response.token == null) {
					UnBlockUI ();
				} else {
					FacebookAuthentication (response.token);
				}
			});
		}


		#endregion

		#region UI Helpers

		public void BlockUI(){
			
			mainPanel.Block ();	
		}



		/// <summary>
		/// When an automatic login has hidden the panel, this restores the panel and removes the
		/// spinner before unblocking, so any failure during an automatic login returns the player
		/// to the visible form.
		/// </summary>
		public void UnBlockUI(){
			if (hidden) {
				mainPanel.gameObject.SetActive (true);
				spinner.Disappear ();
				hidden = false;
			}
			mainPanel.UnBlock ();
		}

		/// <summary>
		/// Used before automatic logins. It sets hidden, which LoginHandler.Authenticate checks to
		/// skip blocking and UnBlockUI checks to restore the panel.
		/// </summary>
		private void HideUI(){
			mainPanel.gameObject.SetActive (false);
			spinner.Appear ();
			hidden = true;
		}
		#endregion
		#region UIShowHide
		/// <summary>
		/// Keeps the first instance as the singleton and destroys the whole GameObject of any later
		/// one.
		/// </summary>
		void Awake ()
		{
			if (_instance == null){
				_instance = this;
			}
			else {
				Destroy (gameObject);
			}
		}
		public bool hidden;

		/// <summary>
		/// Guards Open against a second call and tells Close whether the screen is showing.
		/// </summary>
		private bool open;

		/// <summary>
		/// Always fades the login audio and removes the blur. If the screen was never opened, the
		/// panel is told to disappear with 0 and the callback. If it is hidden behind the spinner,
		/// only the spinner is removed and the callback runs at once, since the panel is already
		/// inactive.
		/// </summary>
		public void Close(Action callback = null){

			loginAudio.FadeOut (false);
			BlurFader.UnblurAll ();
			if (open == false) {
				mainPanel.Disappear (0, callback);
				return;
			}
			open = false;

			if (hidden == true) {
				spinner.Disappear ();
				hidden = false;
				if (callback != null){
					callback();
				}
			}
			else {
				mainPanel.Disappear (callback);
			}
		}
		public void Open(){
			if (open) return; // called by both CityController.StartAsLogin and Start
			open = true;
			BlurFader.BlurAll ();
			mainPanel.gameObject.SetActive (true);
			mainPanel.Appear ();
			spinner.Disappear ();

			// Clears every form field and unchecks keep-signed-in before any remembered login is
			// tried.
			rest.ResetFields ();
			loginAudio.gameObject.SetActive (true);

			googlePlayButton.SetActive (true);
			gameCenterButton.SetActive (false);
			UnBlockUI ();
			if (GameController.Instance.networkController.autoLogin) {

				// The coroutine gets a check that networkController.loggedIn is false and a
				// callback that records a standard login with no stored credentials and then
				// continues.
				StartCoroutine (VCo.WaitForFlag (delegate {
					return GameController.Instance.networkController.loggedIn == false;
				}, delegate {
					Toolbox.game.persistentData.loginType = PersistentData.LoginType.STANDARD;
					Toolbox.game.persistentData.password = null;
					Toolbox.game.persistentData.username = null;
					Toolbox.game.persistentData.Commit();
					Continue();
				}));
			}
			// Resumes the login type saved last time. Game Center, Facebook and Google Play retry
			// at once behind the spinner. Standard login prefills the username and retries only
			// when a password is also stored; guest leaves the form open.
			switch (GameController.Instance.persistentData.loginType) {
			case PersistentData.LoginType.GAMECENTER:
				HideUI ();
				LoginThroughtGamecenter (false);
				break;
			case PersistentData.LoginType.FACEBOOK:
				HideUI ();
				FacebookController.instance.CheckLogin ((response) => {
					if (response.token != null) {
						FacebookAuthentication (response.token);
					} else {
						// A missing Facebook token sends the player back to the form after the
						// message.
						Toolbox.message.OK ("facebook-token-expired", () => {UnBlockUI ();});
					}
				});
				break;
			case PersistentData.LoginType.GOOGLEPLUS:
				HideUI ();
				GooglePlayAuthenticate ();
				break;
			case PersistentData.LoginType.STANDARD:
				if (Toolbox.game.persistentData.username != null) {
					loginField.text = Toolbox.game.persistentData.username;
					if (Toolbox.game.persistentData.password != null) {
						HideUI ();
						Authenticate (Toolbox.game.persistentData.username, Toolbox.game.persistentData.password, true);
					}
				}
				break;
			case PersistentData.LoginType.GUEST:
				break;
			}
		}




		/// <summary>
		/// Open ignores any call after the first, so this is harmless if Open already ran.
		/// </summary>
		void Start(){
			Open ();
		}

		#endregion

	}
}
