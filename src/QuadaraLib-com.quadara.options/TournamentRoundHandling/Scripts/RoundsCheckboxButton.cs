/*
 * Displays one selectable tournament round row: a "Round N" label, a selected icon and a blocker
 * overlay. SetData fills the row and stores the owner's callback, so it must run before any click.
 * A click on an unblocked row flips the selected icon and then invokes that callback so the owner
 * can refresh its summary.
 */
using CommonLib;
using TMPro;
using UnityEngine;
using static CommonLib.CommonUtils;

public class RoundsCheckboxButton : MonoBehaviour
{
	[SerializeField]
	private TMP_Text roundText = null;
	[SerializeField]
	private GameObject selectedIcon = null;
	[SerializeField]
	private GameObject blocker = null;

	private int roundNo = 0;
	private GenericCallback selectionChangeCallback = null;

	//INITIALISATION
	public void SetData(int roundNo, bool selectThis, bool blockThis, GenericCallback selectionChangeCallback)
	{
		gameObject.SetActive(true);
		this.roundNo = roundNo;
		roundText.text = "Round " + this.roundNo;
		this.selectionChangeCallback = selectionChangeCallback;
		selectedIcon.SetActive(selectThis);
		blocker.SetActive(blockThis);
	}

	//HANDLING EVENTS
	public void OnButtonClick()
	{
		if (!blocker.activeSelf)
		{
			AudioObject.Instance.PlayButtonClick();
			selectedIcon.SetActive(!selectedIcon.activeSelf);
			selectionChangeCallback?.Invoke();
		}
	}

	/// <summary>
	/// A blocked round counts as selected here, so the owning popup's "all rounds" summary ignores
	/// rounds that can no longer change.
	/// </summary>
	public bool IsBlockedOrSelected => blocker.activeSelf || selectedIcon.activeSelf;
	public bool IsBlocked => blocker.activeSelf;
	public bool IsSelected
	{
		get => selectedIcon.activeSelf;
		set => selectedIcon.SetActive(value);
	}
	public int RoundNo => roundNo;
}
