/*
 * Connects the standard login and registration forms to LoginController. It checks the
 * registration fields before calling RegisterUser, and it passes the login fields and the
 * keep-signed-in box to Authenticate. ResetFields, which LoginController.Open calls, clears every
 * field.
 */
using UnityEngine;
using UnityEngine.UI;
using Com.SelteTro.Loaded8s;

public class RestApiConnectionContrroller : MonoBehaviour
{
	public InputField userName;
	public InputField password;
	public InputField passwordConfirm;
	public InputField displayName;
	public InputField email;

	public InputField loginUserName;
	public InputField loginPassword;

	public Checkbox keepSignedIn;

	public AudioSource audioSrc;

	public LoginController controller;

	public void RegisterUser ()
	{
		// All five registration fields must be non-empty and the two passwords equal. These
		// messages are shown without UnBlockUI because the UI is only blocked later, inside
		// LoginController.RegisterUser.
		if (!string.IsNullOrEmpty (userName.text) && !string.IsNullOrEmpty (password.text)
		    && !string.IsNullOrEmpty (passwordConfirm.text) && !string.IsNullOrEmpty (displayName.text)
		    && !string.IsNullOrEmpty (email.text)) {
			
			if (passwordConfirm.text != password.text) {
				MessageController.OKBox ("passwords-dont-match");
				return;
			}
			
			
			controller.RegisterUser (userName.text, password.text, displayName.text, email.text);			
		} else {
			MessageController.OKBox ("missing-parameters");
		}
	}
	
	public void AuthenticateUser () {
		audioSrc.Play();
		controller.Authenticate (loginUserName.text, loginPassword.text, keepSignedIn.isChecked);
	}



	public void ResetFields() {
		userName.text = string.Empty;
		password.text = string.Empty;
		passwordConfirm.text = string.Empty;
		displayName.text = string.Empty;
		email.text = string.Empty;

		loginUserName.text = string.Empty;
		loginPassword.text = string.Empty;

		keepSignedIn.isChecked =  false;
	}
}
