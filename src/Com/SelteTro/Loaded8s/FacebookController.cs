/*
 * Wraps the Facebook SDK as a single scene-wide login handler. Start initializes the SDK, or
 * reuses an existing initialization, and then sets the initialized flag. Login, CheckLogin and
 * Logout each put themselves off until that flag is set. Results reach callers as a
 * FacebookLoginResponse in which error, token or neither is filled. Saving a Facebook login clears
 * any stored username and password before committing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Com.SelteTro.Loaded8s
{
	public class FacebookController : LoginHandler {

		private static FacebookController _instance;
		public static FacebookController instance
		{
			get { return _instance; }
		}

		/// <summary>
		/// Only error and token are set in this class; a cancelled login leaves both null.
		/// </summary>
		public class FacebookLoginResponse
		{
			public string error;
			public string token;
			public string fullName;
			public string email;
			public Sprite picture;
		}

		private bool initialized;

		void Awake () 
		{
			// The first instance becomes the singleton; any later one destroys its whole
			// GameObject.
			if(_instance == null)
			{
				_instance = this;
			}
			else
			{
				Destroy(this.gameObject);
			}
		}

		void Start()
		{
			if (!Facebook.Unity.FB.IsInitialized) 
			{
				Facebook.Unity.FB.Init(() => {
					Initialized();
				});
			} 
			else 
			{
				Initialized();
			}
		}

		void Initialized()
		{
			if(Facebook.Unity.FB.IsLoggedIn)
			{
				Debug.Log("Facebook logged in");
			}
			// The flag is set only when the SDK reports itself initialized, so a failed Init
			// leaves every later call deferred.
			if(Facebook.Unity.FB.IsInitialized)
			{
				initialized = true;
			}
		}

		public void Login(Action<FacebookLoginResponse> callback)
		{
			if(!initialized)
			{
				// The call is handed to VCo.WaitForFlag, which later runs Login again with the
				// same callback.
				StartCoroutine(VCo.WaitForFlag(()=>!initialized, ()=>{
					Login(callback);
				}));
				return;
			}
				
			List<string> permissions = new List<string>
			{
				"public_profile",
			};

			Debug.Log("Facebook Login");
			Facebook.Unity.FB.LogInWithReadPermissions(permissions, (Facebook.Unity.ILoginResult result) =>
			{
				FacebookLoginResponse response = new FacebookLoginResponse();

				if(result.Error != null)
				{
					Debug.Log("Error logging to facebook: "+result.Error);
					response.error = result.Error;
				}
				else if(result.Cancelled)
				{
					
					Debug.Log("Facebook login canceled");
				}
				else
				{
					Debug.Log("Facebook login success");
					// Success carries only the access token string; the name, email and picture
					// fields stay empty.
					response.token = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
				}

				callback.Invoke(response);
			});
		}

		public void CheckLogin(Action<FacebookLoginResponse> callback)
		{
			if(!initialized)
			{
				StartCoroutine(VCo.WaitForFlag(()=>!initialized, ()=>{
					CheckLogin(callback);
				}));
				return;
			}
				
			Debug.Log("Checking Facebook login");

			FacebookLoginResponse response = new FacebookLoginResponse();

			// When not logged in the callback still runs, with a response whose token is null.
			if(Facebook.Unity.FB.IsLoggedIn)
			{
				response.token = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
			}

			callback.Invoke(response);
		}

		public void Logout()
		{
			if(!initialized)
			{
				StartCoroutine(VCo.WaitForFlag(()=>!initialized, ()=>{
					Logout();
				}));
				return;
			}

			if(Facebook.Unity.FB.IsLoggedIn)
			{
				Facebook.Unity.FB.LogOut();
			}
		}

		protected override void DoAuthentication ()
		{
		}

		protected override void WriteToPersistentData ()
		{
			GameController.Instance.persistentData.loginType = PersistentData.LoginType.FACEBOOK;
			GameController.Instance.persistentData.password = null;
			GameController.Instance.persistentData.username = null;
			GameController.Instance.persistentData.Commit();
		}

		public override PersistentData.LoginType HandlerType()
		{
			return PersistentData.LoginType.FACEBOOK;
		}
	}
}
