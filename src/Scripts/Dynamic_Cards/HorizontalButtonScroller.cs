/*
 * Keeps a row of selectable text buttons inside a horizontal scroll view. SetupButtonList resizes
 * the row to match a list of names, cloning the first button as a template, and then clears any
 * selection. Clicks arrive through SelectedButton and lookups by text through SelectButton. Both
 * go through selectButton, which updates the selection flags, slides the content so the chosen
 * button comes into view, and reports the button's text to the stored callback. The current
 * selection is read back from the buttons' IsSelected flags.
 */
using CommonLib;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HorizontalButtonScroller : MonoBehaviour {
	[SerializeField]
	ScrollRect scroller;

	[SerializeField]
	RectTransform contentTransform;

	[SerializeField]
	bool selectMultipleButtons;

	[SerializeField]
    List<SingleSelectionButton> buttonList;

	/// <summary>
	/// Is set to snap the round button to my position when selected after 
	/// scrolling using the mouse for example.
	/// </summary>
	public bool SnapToMyPosition { get; set; } = true;

	public CommonUtils.GenericCallbackWithData buttonSelectCallback;

	/// <summary>
	/// Needs at least one entry in buttonList, because the first entry is the template for clones.
	/// Each call replaces the previous callback, including with null.
	/// </summary>
	public void SetupButtonList(List<string> buttonNames, CommonUtils.GenericCallbackWithData selectCallback = null) {
		buttonSelectCallback = selectCallback;

        int requiredBnCount = buttonNames.Count;
		int prevBnCount = buttonList.Count;
		int minBnCount = (requiredBnCount < prevBnCount) ? requiredBnCount : prevBnCount;
		//Existing widget.
		for (int i = 0; i < minBnCount; i++) {
			buttonList[i].SetData(buttonNames[i], false, false);
			buttonList[i].gameObject.SetActive(true);
		}
		if (requiredBnCount > prevBnCount) {
			for (int i = prevBnCount; i < requiredBnCount; i++) {
				// Clones the first button under the same parent, so new buttons join the same
				// layout as the existing ones.
				SingleSelectionButton Bn = Instantiate(buttonList[0], buttonList[0].transform.parent, false);
				Bn.SetData(buttonNames[i], false, false);
				Bn.gameObject.SetActive(true);
                buttonList.Add(Bn);
			}
		} else if (requiredBnCount < prevBnCount) {
			// One button is always kept as a template. For example, 5 buttons and 2 names keeps 2,
			// and the loop removes index 2 three times; 0 names keeps 1 and hides it.
			int keepBnCount = (requiredBnCount > 0) ? requiredBnCount : 1;
			for (int i = keepBnCount; i < prevBnCount; i++) {
                Destroy(buttonList[keepBnCount].gameObject);
                buttonList.RemoveAt(keepBnCount);
			}
			if (requiredBnCount == 0) {
				buttonList[0].gameObject.SetActive(false);
			}
		}
        // Clears every selection without invoking the callback.
        selectButton(null, false);
	}

	/// <summary>
	/// Matches on exact button text. Only the first match is selected, and an unknown name does
	/// nothing.
	/// </summary>
	public void SelectButton(string buttonName, bool callback = true) {
		foreach (SingleSelectionButton bn in buttonList) {
			if (bn.ButtonText.Equals(buttonName)) {
				selectButton(bn, callback);
                return;
			}
		}
	}
	
	/*
	 * Used for SingleSelection Buttons
	 */
	public void SelectedButton(SingleSelectionButton selectedButton) {
		if (!selectedButton.DisableButton) {
			AudioObject.Instance.PlayButtonClick();
			selectButton(selectedButton, true);
		}
	}

	/*
	 * Used for Checkboxes
	 */
	public void DisableButtons(List<string> buttonNames, bool disable) {
		foreach (SingleSelectionButton sb in buttonList) {
			if (buttonNames.Contains(sb.ButtonText)) {
				sb.DisableButton = disable;
			}
		}
	}

	#region Private Functions
	private void selectButton(SingleSelectionButton selectedButton, bool callback) {
		if (selectedButton == null) {
			foreach (SingleSelectionButton bn in buttonList) {
				bn.IsSelected = false;
			}
			return;
		}

		if (!selectMultipleButtons) {
			foreach (SingleSelectionButton bn in buttonList) {
				bn.IsSelected = bn.Equals(selectedButton);
			}
		} else {
			// In multi-select mode a press toggles the button, and the callback below still fires
			// with its text when it turns off.
			selectedButton.IsSelected = !selectedButton.IsSelected;
		}

        if (selectedButton != null) {
            snapToMyPosition(selectedButton);
            if (callback) {
                buttonSelectCallback?.Invoke(selectedButton.ButtonText);
            }
        }
	}

	private void snapToMyPosition(SingleSelectionButton selectedRound) {
		if (selectedRound != null && SnapToMyPosition) {
			RectTransform buttonTransform = (RectTransform)selectedRound.transform;
			// Forces a layout pass so the button's position is current before it is measured.
			Canvas.ForceUpdateCanvases();
			Vector2 buttonPos = scroller.transform.InverseTransformPoint(buttonTransform.position);
			// Takes the content's X minus the button's X, both measured in the scroller's local
			// space, and tweens the content's anchored X to that value over half a second.
			contentTransform.DOAnchorPosX(((Vector2)scroller.transform.InverseTransformPoint(contentTransform.position)-buttonPos).x, 0.5f);
		}
	}
    #endregion Private Functions

	#region Public Properties
	/// <summary>
	/// Returns the text of the first selected button in list order, or an empty string when none is
	/// selected.
	/// </summary>
	public string GetSelectedItem {
		get {
			foreach (SingleSelectionButton bn in buttonList) {
				if (bn.IsSelected) {
					return bn.ButtonText;
				}
			}
			return "";
		}
	}

	public List<string> GetSelectedButtonList {
		get {
			List<string> items = new List<string>();
			foreach (SingleSelectionButton bn in buttonList) {
				if (bn.IsSelected) {
					items.Add(bn.ButtonText);
				}
			}
			return items;
		}
	}
	#endregion Public Properties
}
