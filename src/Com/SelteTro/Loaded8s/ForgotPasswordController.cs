/*
 * Drives a two-step password reset inside a sliding panel. Step 1 checks the e-mail against the
 * server-supplied regex, remembers it and asks the server for a PIN; on success the panel reopens
 * on step 2. Step 2 validates the new password and PIN and sends them with the remembered e-mail,
 * so step 1 must have succeeded on this same component first. Opening a step blocks the login UI
 * and Close unblocks it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;

namespace Com.SelteTro.Loaded8s
{
	public class ForgotPasswordController : MonoBehaviour {

		public GameObject step1;
		public GameObject step2;
		public SlidingUIElement slider;

		public InputField email;

		public InputField validation;
		public InputField newPassword;
		public InputField confirmPassword;

		public LoginController loginController;

		/// <summary>
		/// Set in SendStep1 and reused by SendStep2, so the password change targets the address the
		/// PIN was requested for, even if the field was edited since.
		/// </summary>
		string emailString;

		public void OpenStep1()
		{
			step2.SetActive( false );
			step1.SetActive( true );

			loginController.BlockUI();
			slider.SlideIn(null);
		}
			
		public void OpenStep2()
		{
			step2.SetActive( true );
			step1.SetActive( false );

			loginController.BlockUI();
			slider.SlideIn(null);
		}

		public void Close()
		{
			loginController.UnBlockUI();
			slider.SlideOut(null);
		}

		public void SendStep1()
		{
			if(!Regex.IsMatch(email.text, GameController.Instance.initData.emailRegex)){
				MessageController.OKBox("invalid-email", Close);
				return;
			}

			emailString = email.text;

			// The panel slides out before the request; each error box then calls Close, which
			// unblocks the login UI.
			slider.SlideOut(null);

			GameController.Instance.networkController.ForgotPassword(email.text, (ForgotPasswordResponse res)=>
				{
					switch (res.error){
					case ErrorType.ALL_FINE:
						// The PIN goes to the account's e-mail; the player types it here.
						validation.text = string.Empty;
						Debug.Log("PIN sent");
						OpenStep2();
						break;
					case ErrorType.PERLIMINARY:
						MessageController.OKBox("empty-email", Close);
						break;
					case ErrorType.NETWORK:
						MessageController.OKBox(res.errorMsg, Close);
						break;
					case ErrorType.RESULT:
						if(res.errorCode == 2)
						{
							MessageController.OKBox("no-user-found", Close);
						}
						else
						{
							MessageController.OKBox(res.errorMsg, Close);
						}
						break;
					}
				});
		}

		public void SendStep2()
		{
			// A null passwordRegex skips the format check entirely.
			if(GameController.Instance.initData.passwordRegex != null && !Regex.IsMatch(newPassword.text, GameController.Instance.initData.passwordRegex)){
				MessageController.OKBox("invalid-password",Close);
				return;
			}

			if(!newPassword.text.Equals(confirmPassword.text)){
				// A mismatch keeps the panel open so the player can retype, unlike the other
				// errors, which close it.
				MessageController.OKBox("Passwords don't match", null);
				return;
			}

			int pin;
			// The PIN must parse as an int: "0123" becomes 123, while anything containing letters
			// fails here.
			if(!int.TryParse(validation.text, out pin)){
				MessageController.OKBox("invalid-pin", Close);
				return;
			}

			slider.SlideOut(null);

			GameController.Instance.networkController.ChangePassword(newPassword.text, pin, emailString, (NetworkResponse res)=>
				{
					switch (res.error){
					case ErrorType.ALL_FINE:
						MessageController.OKBox("password-changed", Close);
						break;
					case ErrorType.PERLIMINARY:
						MessageController.OKBox("empty-email", Close);
						break;
					case ErrorType.NETWORK:
						MessageController.OKBox(res.errorMsg, Close);
						break;
					case ErrorType.RESULT:
						if(res.errorCode == 340)
						{
							MessageController.OKBox("invalid-pin", Close);
						}
						else if(res.errorCode == 341)
						{
							MessageController.OKBox("pin-expired", Close);
						}
						else
						{
							MessageController.OKBox(res.errorMsg, Close);
						}
						break;
					}
				});
		}

	}
}
