/*
 * Collects a FEN string. The field is cleared each time the popup is shown. The update button
 * closes the popup only when the field has text, and otherwise shows an error popup on the second
 * layer; callers read the text through FEN.
 */
using UnityEngine;
using UnityEngine.UI;
using CommonLib;

public class FenUploadPopup : BasePopup
{
	[SerializeField] private InputField inputField;

	public override void showPopup(float autoCloseInSeconds = 0) {
		base.showPopup(autoCloseInSeconds);
		inputField.text = "";
	}

	public void OnUpdateClick() {
		// Only emptiness is checked here; the text is not parsed as FEN.
		if(inputField.text.Length == 0) {
			InformationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
			popup.SetMessage("Error", "Please enter a valid FEN.", "Okay");
			popup.showPopup();
			return;
		}

		hidePopup();
    }

	public string FEN {
		get {
			return inputField.text;
		}
	}
}
