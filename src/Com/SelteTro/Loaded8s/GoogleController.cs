/*
 * Signs in through Google Play Games and then authenticates with the game server. Start configures
 * and activates the Play Games platform once per process, since the flag is static, and clears the
 * singleton on game reset. Authenticate retries Unity's Social sign-in until a real user id
 * appears. PerformServerProtocol then sends the id, first without the server auth code and then
 * with it if the server asks. Callers get the server response, or null when sign-in fails or no id
 * arrives.
 */
using UnityEngine;
using System;

using GooglePlayGames;
using GooglePlayGames.BasicApi;

namespace Com.SelteTro.Loaded8s
{
    public class GoogleController : LoginHandler {

        private static GoogleController _instance;
        public static GoogleController instance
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

        /// <summary>
        /// Static, so a new instance created after a game reset skips re-initializing the platform.
        /// </summary>
        static bool initialized = false;

        private enum AuthState 
        {
            Unauthenticated,
            Authenticated,
            SilentPending
        }
 
        public class AuthResponse
        {
            public bool result;
            public string data;

            public AuthResponse(bool result, string data)
            {
                this.result = result;
                this.data = data;
            }
        }
        void Start()
        {
            // Only the surviving singleton registers the reset hook, which lets a later instance
            // become the singleton after a reset.
            if (this == _instance) Toolbox.game.DoOnGameReset(() => { _instance = null; } );

            if(!initialized)
            {
                PlayGamesClientConfiguration config = new
                    PlayGamesClientConfiguration.Builder()
                    .RequestServerAuthCode(false)
                    .RequestIdToken()
                    .AddOauthScope("profile")
                    .Build();
                PlayGamesPlatform.InitializeInstance(config);
                PlayGamesPlatform.DebugLogEnabled = true;
                // Activate the Google Play Games platform
                PlayGamesPlatform.Activate();
                initialized = true;
            }
        }

        public void Authenticate(Action<AuthenticateUserResponse> callback)
        {
            DoAuthentication(callback, 0);
        }

        private void DoAuthentication(Action<AuthenticateUserResponse> callback, int tries)
        {
            Social.localUser.Authenticate((success) => {

                if(success)
                {
                    var userId = PlayGamesPlatform.Instance.GetUserId();
                    // An empty id or "0" counts as not ready yet, even though the sign-in reported
                    // success.
                    if(string.IsNullOrEmpty(userId) || userId == "0")
                    {
                        Debug.Log("No user id, try #"+tries);
                        // tries starts at 0 and is incremented before each retry, so sign-in runs
                        // at most 11 times: the first call plus 10 retries spaced by
                        // VCo.WaitFor(2). After that the callback gets null.
                        if (tries < 10)
                        {
                            StartCoroutine(VCo.WaitFor(2, ()=>{
                                DoAuthentication(callback, ++tries);
                            }));
                          
                        }
                        else
                        {
                            callback.Invoke(null);
                        }
                        return;
                    }

                    Debug.Log("Authentication Successful\n"+
                        "User Id: "+PlayGamesPlatform.Instance.GetUserId());
                    PerformServerProtocol(PlayGamesPlatform.Instance.GetUserId(), PlayGamesPlatform.Instance.GetServerAuthCode(), callback);
                }
                else
                {
                    Debug.Log("Authentication Failed");
                    callback.Invoke(null);
                }
            });
        }

        /// <summary>
        /// The second request's result replaces the first, so the caller sees exactly one response
        /// either way.
        /// </summary>
        private void PerformServerProtocol(string userId, string authorizationCode, Action<AuthenticateUserResponse> callback)
        {
            NetworkController.instance.AuthenticateGooglePlus(userId,null, SystemInfo.deviceUniqueIdentifier, (AuthenticateUserResponse response) => {
                // Only error code 8003 with a non-empty auth code triggers the second request;
                // every other result, good or bad, goes straight to the callback.
                if(response.error != ErrorType.ALL_FINE && response.errorCode == 8003 && !string.IsNullOrEmpty(authorizationCode))
                {
                    NetworkController.instance.AuthenticateGooglePlus(userId,authorizationCode, SystemInfo.deviceUniqueIdentifier, (AuthenticateUserResponse codeResponse) => {
                        callback.Invoke(codeResponse);
                    });
                }
                else
                {
                    callback.Invoke(response);
                }
            });
        }

        public void Logout()
        {
            PlayGamesPlatform.Instance.SignOut();
        }


        protected override void DoAuthentication ()
        {
        }

        protected override void WriteToPersistentData ()
        {
        }


        public override PersistentData.LoginType HandlerType()
        {
            return PersistentData.LoginType.GOOGLEPLUS;
        }

    }
}
