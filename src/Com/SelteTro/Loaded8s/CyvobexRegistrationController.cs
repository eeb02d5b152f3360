/*
 * Drives standard username-and-password sign-up and sign-in as a LoginHandler. It reads the input
 * fields, checks them against regex patterns from GameController's init data, and calls
 * networkController.RegisterUser or AuthenticateUser. Each local failure and each error response
 * shows a message whose dismissal calls UnBlockUI, which returns control to the form. Register and
 * DoAuthentication keep the entered credentials in the username and password fields. After a
 * success, the base Continue runs WriteToPersistentData, which saves or clears those credentials
 * according to keepMeSignedIn.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;


namespace Com.SelteTro.Loaded8s{
	public class CyvobexRegistrationController : LoginHandler {

		#region SignupControls

		public InputField usernameField, passwordField, emailField, displayNameField, confirmPasswordField,
			authenticationUsernameField, authenticationPasswordField;
			
		public Checkbox keepMeSignedIn;

		/// <summary>
		/// Filled from the input fields at the start of Register or DoAuthentication and read later
		/// by WriteToPersistentData, so they hold whichever attempt ran last.
		/// </summary>
		private string username, password, email, displayName, confirmPassword;

		#endregion
		#region Methods
		/// <summary>
		/// Blocks the UI first, so every early return below must hand UnBlockUI to the message box
		/// or the form stays locked.
		/// </summary>
		public void Register() {

			BlockUI ();
			username = usernameField.text;
			password = passwordField.text;
			email = emailField.text;
			displayName = displayNameField.text;
			confirmPassword = confirmPasswordField.text;
			
			//Use Regex for validation
			
			if (GameController.Instance.initData.usernameRegex != null && GameController.Instance.initData.passwordRegex != null && GameController.Instance.initData.emailRegex != null) {
				// These checks run only when all three patterns are present; if any one is null,
				// none of them run. They stop at the first field that fails.
				if (!Regex.IsMatch (username, GameController.Instance.initData.usernameRegex)) {
					MessageController.OKBox ("invalid-username", UnBlockUI);
					return;
				} else if (!Regex.IsMatch (password, GameController.Instance.initData.passwordRegex)) {
					MessageController.OKBox ("invalid-password", UnBlockUI);
					
					return;
				} else if (!Regex.IsMatch (email, GameController.Instance.initData.emailRegex)) {
					MessageController.OKBox ("invalid-email", UnBlockUI);
					return;
				}
			}

			// Checked after the regex checks, so a bad username is reported before a mismatched
			// confirmation.
			if (confirmPassword != password) {
				MessageController.OKBox ("passwords-dont-match", UnBlockUI);
				return;
			}

			GameController.Instance.networkController.RegisterUser (username, password, displayName, email, (response) => {
				
				switch (response.error) {
				case ErrorType.ALL_FINE:
					
					MixpanelAnalytics.SignUp("Normal");
					// Continue follows and runs WriteToPersistentData, which rewrites username and
					// password from keepMeSignedIn and commits again.
					GameController.Instance.persistentData.loginType = PersistentData.LoginType.STANDARD;
					GameController.Instance.persistentData.username = username;
					GameController.Instance.persistentData.Commit();
					Continue ();
					break;
				case ErrorType.PERLIMINARY:
					MessageController.OKBox ("missing-parameters", UnBlockUI);
					Debug.Log ("Not all parameters were provided");
					break;
				case ErrorType.NETWORK:
					MessageController.OKBox ("network-error-1", UnBlockUI);
					Debug.Log ("Network error: " + response.errorMsg);
					break;
				case ErrorType.RESULT:
					
					// Each listed server code gets its own message; any code not listed shows the
					// generic network message.
					if (response.errorCode == 321) {
						MessageController.OKBox ("invalid-username", UnBlockUI);
					} else if(response.errorCode == 323){
						MessageController.OKBox ("Username already exists", UnBlockUI);
					}else if (response.errorCode == 320) {
						MessageController.OKBox ("invalid-password", UnBlockUI);
					} else if (response.errorCode == 322) {
						MessageController.OKBox ("invalid-email", UnBlockUI);
					} else if (response.errorCode == 324) {
						MessageController.OKBox ("Email already in use", UnBlockUI);
					}else {//network
						MessageController.OKBox ("network-error-1", UnBlockUI);
					}
					Debug.Log ("Serverside error on register: " + response.errorMsg);
					break;
				default:
					// Any other error type ends the attempt with no message and only unblocks the
					// form.
					UnBlockUI();
					break;
				}
			});
		}
		
		/// <summary>
		/// Does not block the UI itself; LoginHandler.Authenticate does that unless the login panel
		/// is hidden. Only username and password are matched here, but the email pattern must still
		/// be present for any check to run.
		/// </summary>
		protected override void DoAuthentication()
		{
			username = authenticationUsernameField.text;
			password = authenticationPasswordField.text;

			if (GameController.Instance.initData.usernameRegex != null && GameController.Instance.initData.passwordRegex != null && GameController.Instance.initData.emailRegex != null) {
				if (!Regex.IsMatch (username, GameController.Instance.initData.usernameRegex)) {
					MessageController.OKBox ("invalid", UnBlockUI);
					return;
				} else if (!Regex.IsMatch (password, GameController.Instance.initData.passwordRegex)) {
					MessageController.OKBox ("invalid", UnBlockUI);
					return;
				}
			}

			GameController.Instance.networkController.AuthenticateUser (username, password, (response) => {
				switch (response.error) {
				case ErrorType.ALL_FINE:
					MixpanelAnalytics.SignUp("Normal");
					Continue ();
					break;
				case ErrorType.PERLIMINARY:
					MessageController.OKBox ("empty", UnBlockUI);
					Debug.Log ("Username or password wasnt provided");
					break;
				case ErrorType.RESULT:
					
					if (response.errorCode == 30) {
						//Wrong username or password
						MessageController.OKBox ("failed-to-match", UnBlockUI);
					} else {
						//Network error
						MessageController.OKBox ("network-error-1", UnBlockUI);
					}
					
					
					Debug.Log ("Serverside error: " + response.errorMsg);
					break;
				default:
					// Also covers ErrorType.NETWORK, which has no case of its own here.
					MessageController.OKBox ("network-error-1", UnBlockUI);
					
					Debug.LogError (response.error + " " + response.errorMsg);
					break;
				}
			});
		}

		protected override void WriteToPersistentData(){
			GameController.Instance.persistentData.loginType = PersistentData.LoginType.STANDARD;
			// Unchecked clears the stored credentials, so a later Open finds no username and
			// leaves the standard form empty.
			if (keepMeSignedIn.isChecked) {
				GameController.Instance.persistentData.password =  password;
				GameController.Instance.persistentData.username = username;
			} else {
				GameController.Instance.persistentData.password = null;
				GameController.Instance.persistentData.username = null;
			}
			GameController.Instance.persistentData.Commit();
		}
		public override PersistentData.LoginType HandlerType ()
		{
			return PersistentData.LoginType.STANDARD;
		}
		#endregion
	}
}
