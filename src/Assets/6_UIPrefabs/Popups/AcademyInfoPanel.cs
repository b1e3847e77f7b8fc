/*
 * Fills the academy info panel from the current institution in GlobalData and leaves every field
 * untouched when there is none. The address joins the non-empty city, state and country parts. The
 * logo shows only once CommonSprites reports it downloaded.
 */
using System.Collections.Generic;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class AcademyInfoPanel : MonoBehaviour {
	[SerializeField] private Image academyLogo;
	[SerializeField] private Text academyNameText, joinedDateText, addressText, headNameText, headDesignationText;

	public void SetData () {
		Institution institution = GlobalData.Instance.CurrentInstitution;
		if (institution == null) {
			return;
		}
		academyNameText.text = institution.institutionName;
		joinedDateText.text = institution.joinedDate;
		List<string> address = new List<string> ();
		foreach (string part in new string[] { institution.city, institution.state, institution.country }) {
			if (!string.IsNullOrEmpty (part)) {
				address.Add (part);
			}
		}
		// Example: city "Pune", an empty state, country "India" and pincode 411001 give "Pune,
		// India - 411001"; a pincode of zero or less adds nothing.
		addressText.text = string.Join (", ", address) + (institution.pincode > 0 ? " - " + institution.pincode : "");
		headNameText.text = institution.headName;
		headDesignationText.text = institution.headDesignation;
		academyLogo.gameObject.SetActive (CommonSprites.Instance.LogoDownloaded);
		if (CommonSprites.Instance.LogoDownloaded) {
			academyLogo.sprite = CommonSprites.Instance.AcademyLogo;
		}
	}
}
