/*
 * Shows one academy row in a list: it fills the logo, name and joined date from an Institution and
 * marks whether the row is the current academy. Choosing another academy asks for confirmation,
 * then stores that academy as current and restarts login. AcademyViewData gives every row a fixed
 * size of 150.
 */
using CommonLib;
using Messages;
using Mosframe;
using UnityEngine;
using UnityEngine.UI;

public class AcademyView : MonoBehaviour {
	[SerializeField] private GameObject myAcademyBG;
	[SerializeField] private Image academyLogo;
	[SerializeField] private Text academyName;
	[SerializeField] private Text joinedDate;
	[SerializeField] private GameObject switchButton;
	private Institution institution;

	/// <summary>
	/// The data object is cast straight to Institution, so any other type throws
	/// InvalidCastException here.
	/// </summary>
	public void onUpdateItem (int index, object data) {
		Institution institution = ((Institution) data);
		SetData (institution);
	}

	public void SetData (Institution institution) {
		this.institution = institution;
		// The logo stays hidden until the download callback supplies a sprite, which is then shown
		// at its native size.
		academyLogo.gameObject.SetActive (false);
		ImageHandler.Instance.DownloadAcademyLogo (this.institution.institutionId, (sprite) => {
			academyLogo.gameObject.SetActive (true);
			academyLogo.sprite = sprite;
			academyLogo.SetNativeSize ();
		}, true);
		// Takes the date part before the first space and splits it on '-', which expects
		// year-month-day order; a month of "07" parses to 7 and picks MONTH_LIST[6].
		string[] date = this.institution.joinedDate.Split (' ') [0].Split ('-');
		academyName.text = this.institution.institutionName;
		joinedDate.text = "Joined : " + date [2] + "-" + ValueConstants.MONTH_LIST [int.Parse (date [1]) - 1] + "-" + date [0];
		// The switch button and the highlight background are opposites, so exactly one of them is
		// shown.
		switchButton.SetActive (this.institution.institutionId != GlobalData.Instance.CurrentInstitutionID);
		myAcademyBG.SetActive (this.institution.institutionId == GlobalData.Instance.CurrentInstitutionID);
	}

	public void OnSwitchClick () {
		// An active highlight means this is already the current academy, so the click does
		// nothing.
		if (!myAcademyBG.activeSelf) {
			AudioObject.Instance.PlayButtonClick ();
			ConfirmationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup> (PopupLayer.Instance.Layer2, true);
			popup.SetMessage ("Switch Academy", "Do you want to switch to '" + institution.institutionName + "'?");
			// Confirming stores the academy as current before login restarts; cancelling only
			// hides the popup.
			popup.SetCallback (() => {
				GlobalData.Instance.CurrentInstitution = institution;
				LoginHandler.Instance.StartLogin (true);
				popup.hidePopup ();
			}, popup.hidePopup);
			popup.showPopup ();
		}
	}
}

public class AcademyViewData : DynamicScrollViewData {
	public Institution institution;

	public override void SetItemSize () {
		base.itemSize = 150;
	}
}
