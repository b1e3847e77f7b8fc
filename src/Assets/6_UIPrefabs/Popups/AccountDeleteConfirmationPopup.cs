/*
 * Asks the user to confirm account deletion: going ahead opens the final AccountDeleteEndPopup,
 * while backing out only hides this popup.
 */
using Messages;
using UnityEngine;

public class AccountDeleteConfirmationPopup : BasePopup {
	public void OnDeleteAccountClick () {
		AudioObject.Instance.PlayButtonClick ();
		PrefabHandler.Instance.getSingleTonPrefabs<AccountDeleteEndPopup> (PopupLayer.Instance.Layer2, true).showPopup ();
	}
	public void OnChangeMyMindClick () {
		AudioObject.Instance.PlayButtonClick ();
		hidePopup ();
	}
}
