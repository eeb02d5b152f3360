/*
 * Logs in as a guest identified only by the device's unique identifier. Authenticate hands the raw
 * server response to its caller. DoAuthentication continues on success and otherwise shows an
 * error box that unblocks the UI. Saving the login records the guest type and clears the username
 * and password.
 */
using UnityEngine;
using System;
namespace Com.SelteTro.Loaded8s 
{
	public class GuestController : LoginHandler 
	{
		private static GuestController _instance;
		public static GuestController instance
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

		public void Authenticate(Action<AuthenticateUserResponse> callback)
		{
			string udid = SystemInfo.deviceUniqueIdentifier;
			NetworkController.instance.AuthenticateGuest(udid, callback);
		}

		protected override void DoAuthentication()
		{
			string udid = SystemInfo.deviceUniqueIdentifier;
			NetworkController.instance.AuthenticateGuest(udid, (AuthenticateUserResponse res) => {
				switch(res.error){
				case ErrorType.ALL_FINE:
						Continue();
					break;
				default:
					// Every non-success error type, network or server, gets this same message.
					MessageController.OKBox("network-error-1",UnBlockUI);
					break;
				}
			});
		}

		protected override void WriteToPersistentData ()
		{
			GameController.Instance.persistentData.loginType = PersistentData.LoginType.GUEST;
			GameController.Instance.persistentData.username = null;
			GameController.Instance.persistentData.password = null;
			GameController.Instance.persistentData.Commit();
		}

		public override PersistentData.LoginType HandlerType()
		{
			return PersistentData.LoginType.GUEST;
		}

	}
}
