/*
 * Sends every call to one HTTP API and allows only one request in flight at a time; calls made
 * while one is running wait in a queue, and Update starts them one per frame. Each public method
 * builds a typed response object and an anonymous parameter object, then passes both to SendToApi.
 * SendToApi posts the parameters as a WWW form, waits in WaitOnRequest with a timeout, and reads
 * the JSON reply into the response's public fields by reflection before it runs the caller's
 * callback. A successful authentication stores a token that is sent with every later request, and
 * it stores the login that is sent again when the server answers with error code 350. Update also
 * runs CheckForConnection once counter passes delay.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using Serialization.MiniJSON;
using Serialization;

namespace Com.SelteTro.Loaded8s {
	public class NetworkController : MonoBehaviour, INetworkController {
		/// <summary>
		/// A SendToApi call held for later; pendingRequests uses it for queued calls, and
		/// loginParams uses it for the login that SendToApi sends again to renew a session.
		/// </summary>
		private class Request {
			public string path;
			public object parameters;
			public NetworkResponse res;
			public Action callback;

			public Request(string path, object parameters, NetworkResponse res, Action callback) {
				this.path = path; this.parameters = parameters; this.res = res; this.callback = callback;
			}
		}
		
		/// <summary>
		/// Set by the first Awake and cleared on game reset, so a new controller can claim it after
		/// a reset.
		/// </summary>
		private static NetworkController _instance;

		public string token;
		public string roomID;
		public string _serverIp;
		private string _gameToken;
		private int _port;
		
		public float delay = 5;
		public float timeout = 20;
		/// <summary>
		/// Seconds since the last ALL_FINE reply or connection check; Update compares it with
		/// delay, and both of those events reset it.
		/// </summary>
		public float counter;

		/// <summary>
		/// Consecutive NETWORK failures seen by CheckForConnection; an ALL_FINE reply resets it,
		/// and the fifth failure in a row opens the connection error screen.
		/// </summary>
		public int connectionFailed;

		public bool loggedIn;
		public bool dataRetrieved;
		public bool showLogs = true;

		public bool autoLogin = false;
		/// <summary>
		/// Set when an authentication reply succeeds, or by RegisterUser; sent again when the
		/// server returns error code 350.
		/// </summary>
		private Request loginParams = null;
		public string username;
		public string password;

		/// <summary>
		/// True from the moment a request is sent until its WaitOnRequest callback runs; while it
		/// is true, SendToApi queues new calls.
		/// </summary>
		private bool requesting = false;
		/// <summary>
		/// First in, first out: Update always takes index 0, so queued calls go out in the order
		/// they were made.
		/// </summary>
		private List<Request> pendingRequests;

		public bool enablePingPong;
		public bool connnetionReset;

		public static NetworkController instance {
			get {
				return _instance;
			}
		}
		public string serverIp {
			get {
				return _serverIp;
			}
		}
		public string gameToken {
			get {
				return _gameToken;
			}
		}
		public int port {
			get {
				return _port;
			}
		}
		
		/// <summary>
		/// The request path is appended straight to this base, so "GetTeams" is sent to the base
		/// address plus "GetTeams", and CheckForConnection's empty path goes to the base itself.
		/// </summary>
		private string BALANCER_URL {
			get {
				return GameController.testing ? "https://test-api.loaded8s.example/" : "https://api.loaded8s.example/";
			}
		}
		
		/// <summary>
		/// Sent as the "version" form field on every request.
		/// </summary>
		private string version {
            get { return GameController.testing ? "test" : "2.0.0"; }
		}

		public bool isRequesting {
			get { return requesting; }
		}

		/// <summary>
		/// Only the first instance claims the singleton and registers itself as Toolbox.network;
		/// later instances return before the queue is created.
		/// </summary>
		void Awake() {
			if(_instance == null) {
				_instance = this;
				
				token = null;
				
				Toolbox.network = this;
			}
			else {
				return;
			}
			
			pendingRequests = new List<Request>();
		}

		/// <summary>
		/// The reset hook is registered only by the instance that owns the singleton. Auto login
		/// runs only inside the editor.
		/// </summary>
		void Start() {
			if(_instance == this) {
				Toolbox.game.DoOnGameReset(() => {
					_instance = null;
				});
			}

			if(Application.isEditor) {
				if(autoLogin) {
					AutoLogin();
				}
			}
		}

		/// <summary>
		/// When AuthenticateUser reports MID_REQUEST, this calls itself again through
		/// VCo.WaitForFlag with the requesting flag.
		/// </summary>
		private void AutoLogin() {
			AuthenticateUser(username, password, (AuthenticateUserResponse res) => {
				if(res.error == ErrorType.MID_REQUEST) {
					StartCoroutine(VCo.WaitForFlag(
						() => requesting, () => AutoLogin()
					));
				}
			});
		}

		/// <summary>
		/// Sends at most one queued request per frame, and only when none is in flight; SendToApi
		/// sets requesting again, so the next queued request waits for this reply.
		/// CheckForConnection resets counter itself, so with delay 5 a check fires about once every
		/// 5 seconds.
		/// </summary>
		void Update () {
			if(!requesting && pendingRequests.Count > 0) {
				Request pendingRequest = pendingRequests[0];
				pendingRequests.RemoveAt(0);

				SendToApi(pendingRequest.path, pendingRequest.parameters, pendingRequest.res, pendingRequest.callback);
			}

			counter += Time.deltaTime;
			if(counter > delay) {
				CheckForConnection((NetworkResponse res) => {});
			}
		}

		/// <summary>
		/// Polls once per frame with no timeout, unlike WaitOnRequest.
		/// </summary>
		IEnumerator WaitForReply(WWW req, Action callback) {
			while(!req.isDone) {
				yield return null;
			}

			callback();
		}

		/// <summary>
		/// Past the timeout the wait ends with TIMED_OUT, and a reply that comes later is not read.
		/// </summary>
		IEnumerator WaitOnRequest(NetworkResponse res, Action callback) {
			float time = 0;

			// Time is added only after the first yield; with timeout 20, the loop stops on the
			// first frame where the total passes 20 seconds.
			while(!res.request.isDone) {
				yield return null;

				time += Time.deltaTime;
				if(time > timeout) {
					res.error = ErrorType.TIMED_OUT;
					res.errorMsg = "Request timed out";
					break;
				}
			}

			// Whenever the WWW reports error text, the result becomes NETWORK, even if the timeout
			// above has already set TIMED_OUT.
			if(res.request.error != null) {
				res.error = ErrorType.NETWORK;
				res.errorMsg = res.request.error;
			}

			// Runs once in every case: success, timeout or network error.
			callback();
		}

		/// <summary>
		/// loggedIn is set only inside SendToApi, after a successful authentication reply.
		/// </summary>
		public void WaitForLogin(Action callback) {
			StartCoroutine(VCo.WaitForFlag(() => !loggedIn, callback));
		}

		public void RegisterUser(string userName, string password, string displayName, string email, Action<RegisterResponse> callback) {
			RegisterResponse res = new RegisterResponse();
			var parameters = new {
				userName, password, displayName, email
			};
			
			// RegisterResponse is an AuthenticateUserResponse, so SendToApi has already stored the
			// token and a RegisterUser login before this callback runs; the callback then replaces
			// that login with an AuthenticateUser request.
			SendToApi("RegisterUser", parameters, res, () => {
				// A session is renewed by logging in: the registration sent again would be refused.
				if(res.error == ErrorType.ALL_FINE) {
					loginParams = new Request("AuthenticateUser", new {loginUserName = userName, loginPassword = password}, res, null);
				}
				if(callback != null) {
					callback(res);
				}
			});
		}

		public void GetUserData(Action<PlayerDataResponse> callback = null) {
			PlayerDataResponse res = new PlayerDataResponse();
			SendToApi("GetUserData", null, res, () => {
				if(callback != null) {
					callback(res);
				}
			});
		}

		/// <summary>
		/// SendToApi stores the token and the login before the callback runs. An empty name or
		/// password fails at once with PERLIMINARY, and nothing is sent.
		/// </summary>
		public void AuthenticateUser(string loginUserName, string loginPassword, Action<AuthenticateUserResponse> callback = null) {
			AuthenticateUserResponse res = new AuthenticateUserResponse();
			var parameters = new {
				loginUserName,
				loginPassword
			};
			
			SendToApi("AuthenticateUser", parameters, res, () => {
				if(callback != null) {
					callback(res);
				}
			});
		}

		/// <summary>
		/// Stores the login the same way as AuthenticateUser; an empty or null accessToken or
		/// deviceId ends the call with PERLIMINARY.
		/// </summary>
		public void AuthenticateFacebook(string accessToken, string deviceId, Action<AuthenticateUserResponse> callback = null) {
			AuthenticateUserResponse res = new AuthenticateUserResponse();
			var parameters = new {accessToken, deviceId};

			SendToApi("AuthenticateFacebook", parameters, res, () => {
				if(callback != null) {
					callback(res);
				}
			});
		}

		/// <summary>
		/// Every one of the seven strings must be non-empty, or SendToApi fails the call with
		/// PERLIMINARY before anything is sent.
		/// </summary>
		public void AuthenticateGameCenter(string playerId, string displayName, string keyUrl, string signature, string salt, string timestamp, string deviceId, Action<AuthenticateUserResponse> callback) {
			AuthenticateUserResponse res = new AuthenticateUserResponse();
			var parameters = new {playerId, displayName, keyUrl, signature, salt, timestamp, deviceId};

			SendToApi("AuthenticateGameCenter", parameters, res, () => {
				if(callback != null) {
					callback(res);
				}
			});
		}

		/// <summary>
		/// A null authCode leaves the field out, so the string check does not fail; an empty but
		/// non-null authCode still fails it.
		/// </summary>
		public void AuthenticateGooglePlus(string userId, string authCode, string deviceId, Action<AuthenticateUserResponse> callback) {
			AuthenticateUserResponse res = new AuthenticateUserResponse();
			if(authCode != null) {
				SendToApi("AuthenticateGooglePlus", new {userId, authCode, deviceId}, res, () => {
					if(callback != null) {
						callback(res);
					}
				});
			}
			else {
				SendToApi("AuthenticateGooglePlus", new {userId, deviceId}, res, () => {
					if(callback != null) {
						callback(res);
					}
				});
			}
		}

		public void AuthenticateGuest(string deviceId, Action<AuthenticateUserResponse> callback) {
			AuthenticateUserResponse res = new AuthenticateUserResponse();
			var parameters = new { deviceId };

			SendToApi("AuthenticateGuest", parameters, res, () => {
				if(callback != null) {
					callback(res);
				}
			});
		}

		/// <summary>
		/// isBot is sent as the string "True" or "False". The room fields are copied whatever
		/// res.error says; on a failure Parse has not run, so they take the response's defaults,
		/// null and 0.
		/// </summary>
		public void CreateRoom (string photonRoomId, int roomYonies, bool isBot, string location, Action<RoomResponse> callback) {
			RoomResponse res = new RoomResponse();
			var parameters = new {photonRoomId, roomYonies, isBot = isBot.ToString(), location};
			
			SendToApi("CreateRoom", parameters, res, () => {
				roomID = res.id;
				_serverIp = res.ip;
				_port = res.port;
				_gameToken = res.gameToken;
				
				if(callback != null) {
					callback(res);
				}
			});
		}

		/// <summary>
		/// Copies the same four room fields as CreateRoom, with the same behaviour on failure.
		/// </summary>
		public void JoinRoom (string photonRoomId, int roomYonies, string location, Action<RoomResponse> callback) {
			RoomResponse res = new RoomResponse();
			var parameters = new {photonRoomId, roomYonies, location};
			
			SendToApi("JoinRoom", parameters, res, () => {
				roomID = res.id;
				_serverIp = res.ip;
				_port = res.port;
				_gameToken = res.gameToken;

				if(callback != null) {
					callback(res);
				}
			});
		}

		/// <summary>
		/// With no parameters, the form holds only the version and the token.
		/// </summary>
		public void Reconnect (Action<RoomResponse> callback) {
			RoomResponse res = new RoomResponse();
			
			SendToApi("Reconnect", null, res, () => {
				roomID = res.id;
				_serverIp = res.ip;
				_port = res.port;
				_gameToken = res.gameToken;

				if(callback != null) {
					callback(res);
				}
			});
		}

		/// <summary>
		/// The token in this reply is stored as the game token, not as the session token, and
		/// roomID is left unchanged.
		/// </summary>
		public void GetServer(Action<ServerDataResponse> callback) {
			ServerDataResponse res = new ServerDataResponse();
			
			SendToApi("GetServer", null, res, () => {
				_serverIp = res.ip;
				_gameToken = res.token;
				_port = res.port;
				if(callback != null) {
					callback(res);
				}
			});
		}

		public void GetTeams(Action<GetTeamsResponse> callback) {
			GetTeamsResponse res = new GetTeamsResponse();
			
			SendToApi("GetTeams", null, res, () => {
				if(callback != null) {
					callback(res);
				}
			});
		}
		
		public void GetTeam(string teamId, Action<GetTeamResponse> callback) {
			GetTeamResponse res = new GetTeamResponse();
			var parameters = new { teamId };
			
			SendToApi("GetTeam", parameters, res, () => {
				if(callback != null) {
					callback(res);
				}
			});
		}

		/// <summary>
		/// On success the team name is looked up by teamId in TeamGlobalController for analytics.
		/// </summary>
		public void JoinTeam(int teamId, Action<RegisterToTeamResponse> callback) {
			RegisterToTeamResponse res = new RegisterToTeamResponse();
			var parameters = new { teamId };
			SendToApi("RegisterToTeam", parameters, res, () => {
				if (res.error == ErrorType.ALL_FINE) {
					string teamName = TeamGlobalController.Instance.GetTeamData(teamId).name;
					MixpanelAnalytics.JoinTeam(teamName);
				}
				if(callback != null) {
					callback(res);
				}
			});
		}

		public void GetTournament(Action<TournamentResponse> callback) {
			TournamentResponse res = new TournamentResponse();
			SendToApi("GetTournament", null, res, () => {
				if(callback != null) {
					callback(res);
				}
			});
		}

		/// <summary>
		/// On success, an item of type BOTTLE, SPECIAL or HIDING records its description; an item
		/// of any other type records nothing.
		/// </summary>
		public void BuyItem(string itemId, Action<BuyItemResponse> callback) {
			BuyItemResponse res = new BuyItemResponse();
			var parameters = new {id = itemId};

			SendToApi("Purchase", parameters, res, () => {

				if(res.error == ErrorType.ALL_FINE) {
					GameController.StoreItem item = GameController.Instance.storeItems.Find(storeItem => storeItem.id == itemId);
					switch(item.type) {
					case(GameController.ITEM_TYPE.BOTTLE): {
						MixpanelAnalytics.Purchasing (item.description);
						break;
					}
					case(GameController.ITEM_TYPE.SPECIAL): {
						MixpanelAnalytics.Purchasing (item.description);
						break;
					}
					case(GameController.ITEM_TYPE.HIDING): {
						MixpanelAnalytics.Purchasing (item.description);
						break;
					}

					}
				}
				
				if(callback != null) {
					callback(res);
				}
			});
		}

		/// <summary>
		/// The analytics name joins the two ids with a space: deck "d1" and card "c7" give "d1 c7".
		/// </summary>
		public void BuyCard(string deckId, string cardId, Action<BuyItemResponse> callback) {
			BuyItemResponse res = new BuyItemResponse();
			var parameters = new {deckId, itemId = cardId};

			SendToApi("PurchaseCard", parameters, res, () => {

				if(res.error == ErrorType.ALL_FINE) {
					string itemName = deckId + " " + cardId;
					
					MixpanelAnalytics.Purchasing(itemName);
				}
				
				if(callback != null) {
					callback(res);
				}
			});
		}
		public void BuyAvatar(string avatarId, Action<BuyItemResponse> callback) {
			BuyItemResponse res = new BuyItemResponse();
			var parameters = new {id = avatarId};
			
			SendToApi("PurchaseAvatar", parameters, res, () => {
				
				
				if(res.error == ErrorType.ALL_FINE) {
					MixpanelAnalytics.Purchasing(avatarId);
				}
				
				if(callback != null) {
					callback(res);
				}
			});
		}

		public void ForgotPassword(string email, Action<ForgotPasswordResponse> callback) {
			ForgotPasswordResponse res = new ForgotPasswordResponse();
			var parameters = new {email};

			SendToApi("ForgotPassword", parameters, res, () => {
				if(callback != null) {
					callback(res);
				}
			});
		}

		public void ChangePassword(string password, int pin, string email, Action<NetworkResponse> callback) {
			NetworkResponse res = new NetworkResponse();
			var parameters = new {pin, password, email};

			SendToApi("ChangePassword", parameters, res, () => {
				if(callback != null) {
					callback(res);
				}
			});
		}

		public void ResetLevelUp(Action<PlayerDataResponse> callback) {
			PlayerDataResponse res = new PlayerDataResponse();
			SendToApi("ResetLevelUp", null, res, () => {
				if(callback != null) {
					callback(res);
				}
			});
		}

		/// <summary>
		/// If no one is logged in yet, this calls itself again through VCo.WaitForFlag, so the
		/// receipt is sent only after loggedIn is set.
		/// </summary>
		public void VerifyPurchase(string payload, string store, Action<VerifyReceiptResponse> callback) {
			if(!loggedIn) {
				StartCoroutine(VCo.WaitForFlag(
					() => !loggedIn, () => VerifyPurchase(payload, store, callback)
				));
				
				return;
			}

			VerifyReceiptResponse res = new VerifyReceiptResponse();
			var parameters = new {payload, store};

			SendToApi("VerifyReceipt", parameters, res, () => {
				if(callback != null) {
					callback(res);
				}
			});
		}

		public void GetCardMasks(Action<GetCardMasksResponse> callback) {
			GetCardMasksResponse res = new GetCardMasksResponse();

			SendToApi("GetCardMasks", null, res, () => {
				if(callback != null) {
					callback(res);
				}
			});
		}

		public void GetInitData(Action<InitDataResponse> callback) {
			InitDataResponse res = new InitDataResponse();

			SendToApi("GetInitData", null, res, () => {
				if(callback != null) {
					callback(res);
				}
			});
		}

		/// <summary>
		/// The type is lowercased before sending; because res is a PlayerDataResponse, a successful
		/// reply also refreshes the game's player data.
		/// </summary>
		public void InformTutorialEnd(string type, Action<NetworkResponse> callback = null) {
			PlayerDataResponse res = new PlayerDataResponse();
			var parameters = new {type = type.ToLower()};
			
			SendToApi("Tutorial", parameters, res, () => {
				if(callback != null) {
					callback(res);
				}
			});
		}

		public void GetRandomPlayers(int maxPlayers, Action<GetPlayersResponse> callback) {
			GetPlayersResponse res = new GetPlayersResponse();
			var parameters = new {maxPlayers = maxPlayers};
			
			SendToApi("GetRandoms", parameters, res, () => {
				if(callback != null) {
					callback(res);
				}
			});
		}
		
		public void DailyBonus(Action<BonusYonisResponce> callback) {
			BonusYonisResponce res = new BonusYonisResponce();

			SendToApi("ReceiveBonus", null, res, () => {
				if(callback != null) {
					callback(res);
				}
			});
		}

		public void UpdateCity(string city, Action<NetworkResponse> callback) {
			PlayerDataResponse res = new PlayerDataResponse();
			var parameters = new {city};
			
			SendToApi("UpdateCity", parameters, res, () => {
				if(callback != null) {
					callback(res);
				}
			});
		}

		/// <summary>
		/// casino goes through the bool branch of SendToApi and is sent as "True" or "False".
		/// </summary>
		public void UpdateLocation(string location, bool casino, Action<NetworkResponse> callback) {
			PlayerDataResponse res = new PlayerDataResponse();
			var parameters = new {location, casino};
			
			SendToApi("UpdateLocation", parameters, res, () => {
				if(callback != null) {
					callback(res);
				}
			});
		}

		/// <summary>
		/// The City value is sent as its name; ticket and type are sent as numbers.
		/// </summary>
		public void BuyTicket(City destination, int ticket, int type, Action<BuyItemResponse> callback) {
			BuyItemResponse res = new BuyItemResponse();
			var parameters = new {destination = destination.ToString(), ticket, type};

			SendToApi("PurchaseTicket", parameters, res, () => {
				if(callback != null) {
					callback(res);
				}
			});
		}

		public void ChangeFlag(string flag, bool value, Action<PlayerDataResponse> callback) {
			PlayerDataResponse res = new PlayerDataResponse();
			// Unlike other bool parameters, value is lowercased here and sent as "true" or
			// "false".
			var parameters = new {flag, value = value.ToString().ToLower()};
			
			SendToApi("ChangeFlag", parameters, res, () => {
				if(callback != null) {
					callback(res);
				}
			});
		}

		/// <summary>
		/// counter is reset when the check is sent, not when it ends, so Update waits another full
		/// delay. Failures are counted only when a callback is given. After five NETWORK replies in
		/// a row the count reaches 5, passes 4, opens the error screen and starts again at 0. A
		/// TIMED_OUT alone is not counted.
		/// </summary>
		public void CheckForConnection(Action<NetworkResponse> callback) {
			counter = 0;

			NetworkResponse res = new NetworkResponse();
			var parameters = new { method = "get" };
			
			SendToApi(string.Empty, parameters, res, () => {
				if(callback != null) {
					if(res.error == ErrorType.ALL_FINE) {
						connectionFailed = 0;
					}

					if(res.error == ErrorType.NETWORK) {
						connectionFailed++;
					}

					if(connectionFailed > 4) {
						connectionFailed = 0;
						GameController.Instance.uiController.OpenConnectionError();
					}

					callback(res);
				}
			});
		}

		public void SendToApi(string path, object parameters, NetworkResponse res, Action callback) {
			// A queued call keeps its own response and callback, so when Update sends it later the
			// reply still goes to the right caller.
			if(requesting) {
				pendingRequests.Add(new Request(path, parameters, res, callback));
				return;
			}

			requesting = true;

			string url = BALANCER_URL + path;
			bool isPost = true;
			
			WWWForm form = new WWWForm();

			form.AddField("version", version);

			if(token != null) {
				form.AddField("token", token);
			}
			
			// Properties of the anonymous object are read by reflection; only int, string and bool
			// properties become form fields, and all other types are skipped.
			if(parameters != null) {
				Type type = parameters.GetType();

				var propertyInfos = type.GetProperties();

				foreach(PropertyInfo propertyInfo in propertyInfos) {
					// A property named exactly METHOD with the value "get" switches the request to
					// a plain WWW GET, and the properties after it are not read.
					if(propertyInfo.Name == "METHOD" && propertyInfo.GetValue(parameters, null).Equals("get")) {
						isPost = false;
						break;
					}

					if(propertyInfo.PropertyType == typeof(int)) {
						form.AddField(propertyInfo.Name, (int)propertyInfo.GetValue(parameters, null));
					}
					else if(propertyInfo.PropertyType == typeof(string)) {
						string value = (string)propertyInfo.GetValue(parameters, null);

						// One empty string stops the whole request: requesting is cleared so the
						// queue can move on, and the callback runs before SendToApi returns.
						if(string.IsNullOrEmpty(value)) {
							res.Error(ErrorType.PERLIMINARY, "Parameters are null or empty", showLogs);
							
							requesting = false;

							callback();
							return;
						}

						form.AddField(propertyInfo.Name, value);
					}
					else if(propertyInfo.PropertyType == typeof(bool)) {
						string value = propertyInfo.GetValue(parameters, null).ToString();
						form.AddField(propertyInfo.Name, value);
					}
				}
			}


			if(isPost) {
				// An empty form is replaced by a body of one zero byte, so the request is still
				// sent as a POST.
				if(form.data.Length == 0) {
					res.request = new WWW(url, new byte[] {0});
				}
				else {
					res.request = new WWW(url, form);
				}
			}
			else {
				res.request = new WWW(url);
			}
			
			// The renewals are counted on the response, which the retry below sends again.
			StartCoroutine(WaitOnRequest(res, () => {
				// requesting is cleared first, so the renewal login sent below goes out at once
				// instead of being queued behind this reply.
				requesting = false;
				if(showLogs && path != string.Empty) {
					Debug.Log("Path: " + path
					          + ":\nError: " + res.error + "\n" + res.request.text);

				}
				if(res.error == ErrorType.ALL_FINE) {
					connectionFailed = 0;
					counter = 0;

					// The reply must be a JSON object with a boolean "result" and may have "data";
					// for errors, "data" holds "code" and "msg".
					IDictionary responseReader = (IDictionary)Serialization.MiniJSON.Json.Deserialize(res.request.text);

					if(!(bool)responseReader["result"]) {
						res.error = ErrorType.RESULT;
						if(responseReader.Contains("data")) {
							IDictionary errorData = responseReader["data"] as IDictionary;

							res.errorCode = Convert.ToInt32(errorData["code"]);
							// For code 350 with a stored login, the login is sent again, then the
							// same request with the same response and callback after VCo.WaitFor
							// with 2. reauthentications reaches 1 and then 2; the third 350 makes
							// it 3, and the code falls through to the callback with RESULT. If a
							// renewal login fails, a message is shown and the application quits,
							// and the callback never runs.
							if(res.errorCode == 350) {
								if(loginParams != null) {
									AuthenticateUserResponse aRes = new AuthenticateUserResponse();
									res.reauthentications++;
									if(res.reauthentications < 3) {
										SendToApi(loginParams.path, loginParams.parameters, aRes, () => {
											if(aRes.error == ErrorType.ALL_FINE) {
												// The error is reset to ALL_FINE so the retried request
												// does not start out looking like a failure.
												res.error = aRes.error;
												
												StartCoroutine(VCo.WaitFor(2, () => {
													SendToApi(path, parameters, res, callback);
												}));
											}
											else {
												Toolbox.message.OK("acquire-authentication", () => {
													Toolbox.loading.ShowLoading(() => {
														Application.Quit();
													});
												});
											}
										});
										// Skips the callback at the end; the retried request will
										// call it.
										return;
									}
								}
							}
							else {
								// Only codes other than 350 copy the server's message; a 350 that
								// is not renewed returns errorCode alone.
								res.errorMsg = errorData["msg"].ToString();
							}
						}
					}
					else {
						if(responseReader.Contains("data")) {
							// Parse fills every public field whose name matches a key in "data".
							res.Parse(responseReader["data"]);

							// Only a successful reply to a request whose response is an
							// AuthenticateUserResponse becomes the stored login used for renewal
							// (RegisterUser then stores the matching login). Its token is added
							// to every later request.
							if(res is AuthenticateUserResponse) {
								AuthenticateUserResponse authRes = res as AuthenticateUserResponse;
								loginParams = new Request(path, parameters, res, callback);
								token = authRes.token;
								loggedIn = true;
								MixpanelAnalytics.Init(SystemInfo.deviceUniqueIdentifier);
							}

							// This covers every subclass, such as room, purchase and
							// authentication replies: each one pushes player data to the game.
							if(res is PlayerDataResponse) {
								Toolbox.game.UpdatePlayerData(res as PlayerDataResponse);
								dataRetrieved = true;
							}
						}
					}
				}

				// Runs for every outcome except a request handed over to a renewal.
				callback();
			}));
		}
	}

	/// <summary>
	/// The default constructor gives empty text and SocketErr.NONE.
	/// </summary>
	public class SocketResponse {
		public string text;
		public SocketErr error;

		public SocketResponse(string text, SocketErr error) {
			this.text = text;
			this.error = error;
		}

		public SocketResponse() {
			text = string.Empty;
			error = SocketErr.NONE;
		}
	}

	public class NetworkResponse {
		public ErrorType error;
		public string errorMsg;
		public int errorCode;
		public WWW request;
		internal int reauthentications;

		/// <summary>
		/// Reads the public instance fields of the runtime type, including inherited ones, and
		/// fills each field whose name is a key in the dictionary. The four status fields are
		/// skipped, so the reply cannot overwrite them. For example, a RoomResponse given
		/// {"id":"r1","port":9000} sets id and port and leaves ip null. Data that is not a
		/// dictionary changes nothing.
		/// </summary>
		public virtual void Parse(object data) {
			IDictionary dict = data as IDictionary;
			if(dict != null) {
				Type type = GetType();
				FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);

				foreach(FieldInfo field in fields) {
					if(field.Name != "error" && field.Name != "errorMsg" && field.Name != "errorCode" && field.Name != "request" && dict.Contains(field.Name)) {
						field.SetValue(this, Serializer.Deserialize(field.FieldType, dict[field.Name], null));
					}
				}
			}
		}

		/// <summary>
		/// Sets both fields; the message is logged only when showLogs is true.
		/// </summary>
		public void Error(ErrorType type, string msg, bool showLogs = true) {
			if(showLogs) {
				Debug.Log(msg);
			}
			error = type;
			errorMsg = msg;
		}
	}

	/// <summary>
	/// Because it is an AuthenticateUserResponse, SendToApi treats a successful registration as a
	/// login.
	/// </summary>
	public class RegisterResponse : AuthenticateUserResponse {
	}

	/// <summary>
	/// Also a PlayerDataResponse, so a room reply updates the player data as well; the room methods
	/// copy its four fields into the controller.
	/// </summary>
	public class RoomResponse : PlayerDataResponse {
		public string id;
		public string ip;
		public int port;
		public string gameToken;
	}

	/// <summary>
	/// token here is the game token that GetServer stores.
	/// </summary>
	public class ServerDataResponse : NetworkResponse {
		public string ip;
		public int port;
		public string token;
	}

	public class PlayerDataResponse : NetworkResponse {
		public PlayerData playerData;
		public IDictionary rawData;

		/// <summary>
		/// The same data is read twice: field by field, and then whole as a PlayerData. rawData
		/// keeps the dictionary, or null when data is not one.
		/// </summary>
		public override void Parse(object data) {
			base.Parse(data);
			playerData = (PlayerData)Serializer.Deserialize(typeof(PlayerData), data, null);
			rawData = data as IDictionary;
		}
	}

	/// <summary>
	/// On success SendToApi stores token as the session token sent with later requests.
	/// </summary>
	public class AuthenticateUserResponse : PlayerDataResponse {
		public string token;
	}

	public class GetItemsResponse : NetworkResponse {
		public IList items;
	}

	public class BonusYonisResponce : PlayerDataResponse {
		public int bonusYonies;
	}

	public class BuyItemResponse : PlayerDataResponse {
	}

	/// <summary>
	/// Filled from the "teams" key by the base Parse.
	/// </summary>
	public class GetTeamsResponse : NetworkResponse {
		public List<Team> teams;

		public class Team {
			public int teamId;
			public string imageLink;
			public long points;
			public string displayName;
			public long members;
		}
	}

	public class GetTeamResponse : NetworkResponse {
		public List<TopPlayer> topMembers;

		public override void Parse(object data) {
			base.Parse(data);
		}

		public class TopPlayer {
			public string name;
			public int rank;
			public string avatar;
			public long points;
		}
	}

	public class GetCardMasksResponse : NetworkResponse {
		public Dictionary<string, string> cards;
	}

	public class GetPlayersResponse : NetworkResponse {
		public List<Player> players;

		public class Player {
			public int level;
			public string displayName;
			public string avatar;

			public Player() {
			}

			public Player(int level, string displayName, string avatar) {
				this.level = level;
				this.displayName = displayName;
				this.avatar = avatar;
			}
		}
	}

	public class RegisterToTeamResponse : PlayerDataResponse {
	}

	/// <summary>
	/// Fields the reply leaves out keep their initial values, such as the two store links and
	/// realCost.
	/// </summary>
	[Serializable]
	public class InitDataResponse : NetworkResponse {
		public List<ExpData> expData;
		public Dictionary<string, string> cards;
		public List<ItemData> items;
		public string usernameRegex;
		public string passwordRegex;
		public string emailRegex;
		public int topTeam;
		public TopPlayer topPlayer;
		public string minimalVersion;
		public List<Com.SelteTro.Loaded8s.Map.CityModel> cities;
		public List<Com.SelteTro.Loaded8s.Achievements.Achievement> achievements;
		public string appleLink = "https://itunes.apple.com/app/idYOUR_APP_ID";
		public string googleLink = "https://play.google.com/store/apps/details?id=YOUR_PACKAGE_NAME";

		[Serializable]
		public class ExpData {
			public int lvl;
			public int exp;
			public string cardLevel;
			public string status;
			public string tokens;
		}

		[Serializable]
		public class ItemData {
			public string id;
			public int cost;
			public string description;
			public string iconName;
			public int order;
			public int type;
			public bool bestOffer;
			public float realCost = -1.99f;
		}

		[Serializable]
		public class TopPlayer {
			public string name;
			public string avatar;
			public long points;
		}
	}

	public class VerifyReceiptResponse : PlayerDataResponse {
		public string transactionId;
	}

	public class ForgotPasswordResponse : NetworkResponse {
		public int pin;
	}

	/// <summary>
	/// Parse looks up each field by its name exactly as written, so the reply keys must use these
	/// capitalized names.
	/// </summary>
	public class TournamentResponse : NetworkResponse {
		public string TournamentId;
		public int CurrentPhase;
		public float CountdownEnd;
		public int[] ActiveTeams;
		public Dictionary<string, int[]> PhasedActiveTeams;
		public Dictionary<string, TeamData> Teams;
		public City City;
		public string TournamentName;

		public class TeamData {
			public int BracketIndex;
			public Dictionary<string, int> Phases;
		}
	}
}
