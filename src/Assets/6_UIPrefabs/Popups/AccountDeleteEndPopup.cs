/*
 * Final step of account deletion: the request is sent only when the password matches and the
 * confirmation phrase is typed exactly.
 */
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class AccountDeleteEndPopup : BasePopup {
	[SerializeField] private InputField passwordInput, deleteInput;
	public void OnDeleteAccountClick () {
		AudioObject.Instance.PlayButtonClick ();
		// Compares the MD5 hash of the typed text with the stored password; a wrong password
		// clears only the password field.
		if (!CommonLib.PlayerInfo.Instance.password.Equals (Utilities.MD5Hash (passwordInput.text))) {
			Toast.Instance.ShowToast ("Incorrect Password", 2, Toast.DisplayPosition.Middle);
			passwordInput.text = "";
		} else if (!deleteInput.text.Equals ("Permanently Delete")) {
			Toast.Instance.ShowToast ("Please check the spelling of\n\"Permanently Delete\".", 5, Toast.DisplayPosition.Middle);
			deleteInput.text = "";
		} else {
			MessageHandler.Instance.SendMessage (new DeleteAccountRequest (), true, 1);
		}
	}
}
