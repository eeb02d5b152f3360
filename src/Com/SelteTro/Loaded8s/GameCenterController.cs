/*
 * Handles Game Center login as a scene-wide singleton. On iPhone it runs the
 * GameCenter.Authenticate coroutine, and DoAuthentication forwards the verification fields and the
 * device identifier to the game server, continuing on success. On other platforms Authenticate
 * returns err 4 and DoAuthentication does nothing at all. Saving a Game Center login clears the
 * stored username and password.
 */
using UnityEngine;
using System;

namespace Com.SelteTro.Loaded8s
{
	public class GameCenterController : LoginHandler {

		private static GameCenterController _instance;
		public static GameCenterController instance
		{
			get { return _instance; }
		}

		void Awake()
		{
			if(_instance == null)
			{
				_instance = this;
			}
			else
			{
				Destroy(this.gameObject);
			}
		}

		public void Authenticate(Action<GameCenter.VerificationData> callback)
		{
			if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				StartCoroutine(GameCenter.Authenticate((GameCenter.VerificationData verification)=>{
					callback.Invoke(verification);
				}));
			}
			else
			{
				GameCenter.VerificationData verData = new GameCenter.VerificationData();
				// This is returned synchronously off iPhone; the branch in DoAuthentication maps
				// err 4 to the not-ios message.
				verData.err = 4;
				callback(verData);
			}
		}

		protected override void DoAuthentication ()
		{
			if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				// The UI is blocked here; each failure path below passes UnBlockUI as the
				// message's close action, while success leaves it to Continue.
				BlockUI();

				StartCoroutine(GameCenter.Authenticate((GameCenter.VerificationData response)=>
					{
						Debug.Log(response);
						// err 0 means the verification data is present; 2, 1 and 4 each get their
						// own message and any other value gets a generic one.
						if(response.err == 0)
						{
							GameController.Instance.networkController.AuthenticateGameCenter(response.playerId.ToString(), response.username.ToString(), response.url.ToString(), response.signature.ToString(), response.salt.ToString(), response.timeStamp.ToString(), SystemInfo.deviceUniqueIdentifier, (AuthenticateUserResponse res) => {
								switch(res.error){
								case ErrorType.ALL_FINE:
									MixpanelAnalytics.SignUp("Gamecenter");
									Continue();
									break;
								default:
									MessageController.OKBox("Error communicating with server: "+res.errorMsg,UnBlockUI);
									break;
								}
							});
						}
						else if(response.err == 2)
						{
							MessageController.OKBox("error-gamecenter", UnBlockUI);
						}
						else if(response.err == 1)
						{
							MessageController.OKBox("User authenticated, but user is not authenticated ?!?!?", UnBlockUI);
						}
						else if(response.err == 4)
						{
							MessageController.OKBox("not-ios", UnBlockUI);
						}
						else
						{
							MessageController.OKBox("unknown-error", UnBlockUI);
						}

					}));
			}
		}
			
		protected override void WriteToPersistentData ()
		{
			GameController.Instance.persistentData.loginType = PersistentData.LoginType.GAMECENTER;
			GameController.Instance.persistentData.password = null;
			GameController.Instance.persistentData.username = null;
			GameController.Instance.persistentData.Commit();
		}

		public override PersistentData.LoginType HandlerType()
		{
			return PersistentData.LoginType.GAMECENTER;
		}

	}
}
