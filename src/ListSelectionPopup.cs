/*
 * Fills a single-choice list from chat groups or state details. The template row takes the first
 * entry and is cloned under the same parent for the rest; then the popup is sized and the
 * preselected entry is marked. Each row reports its key to setSelected, which highlights the
 * matching rows, passes that row's data to the stored callback and closes the popup shortly
 * afterwards.
 */
using CommonLib;
using Messages;
using System.Collections.Generic;
using UnityEngine;
using static CommonLib.CommonUtils;

public class ListSelectionPopup : BasePopup
{
	[SerializeField] private ListSelectionItem listItem;
	private GenericCallbackWithData selectCallback;

	public void SetData(List<ChatGroup> chatGroupList, ChatGroup selectedGroup,
		GenericCallbackWithData selectCallback, string header = "Select the Batch")
	{
		HeaderText = header;
		int count = chatGroupList.Count;
		// The list must hold at least one entry, since element 0 is read directly and fills the
		// template row itself.
		listItem.SetData(chatGroupList[0].groupName, chatGroupList[0], setSelected);
		for (int i = 1; i < count; i++)
		{
			ListSelectionItem item = Instantiate(listItem);
			// Passing false keeps the clone's local layout values rather than preserving its world
			// position under the new parent.
			item.transform.SetParent(listItem.transform.parent, false);
			item.SetData(chatGroupList[i].groupName, chatGroupList[i], setSelected);
		}
		// Base height plus 70 per extra row, capped at 1000: five rows give 175 + 4*70 = 455, and
		// thirteen rows give 1015, which is clamped.
		int popupHeight = 175 + (count - 1) * 70;
		popupSize.y = popupHeight > 1000 ? 1000 : popupHeight;
		updateView();
		setSelected(selectedGroup != null ? selectedGroup.groupName : "");
		// The callback is stored only after the initial setSelected, so marking the preselected
		// entry neither fires it nor closes the popup.
		this.selectCallback = selectCallback;
	}

	public void SetData(List<StateDetails> stateDetailList, StateDetails selectedState,
		GenericCallbackWithData selectCallback, string header = "Select Item")
	{
		HeaderText = header;
		int count = stateDetailList.Count;
		listItem.SetData(stateDetailList[0].stateName, stateDetailList[0], setSelected);
		for (int i = 1; i < count; i++)
		{
			ListSelectionItem item = Instantiate(listItem);
			item.transform.SetParent(listItem.transform.parent, false);
			item.SetData(stateDetailList[i].stateName, stateDetailList[i], setSelected);
		}

		int popupHeight = 175 + (count - 1) * 70;
		popupSize.y = popupHeight > 1000 ? 1000 : popupHeight;
		updateView();
		setSelected(selectedState != null ? selectedState.stateName : "");
		this.selectCallback = selectCallback;
	}

	private void setSelected(object selectedKey)
	{
		string key = selectedKey.ToString();
		Transform parent = listItem.transform.parent;
		int count = parent.childCount;
		object dataValue = null;
		for (int i = 0; i < count; i++)
		{
			// Every child under the template's parent is expected to carry a ListSelectionItem.
			ListSelectionItem selectionItem = parent.GetChild(i).GetComponent<ListSelectionItem>();
			// With duplicate keys every matching row is highlighted and dataValue holds the last
			// match; with no match the callback receives null.
			if (key.Equals(selectionItem.Key))
			{
				dataValue = selectionItem.DataValue;
				selectionItem.Selected = true;
			}
			else
			{
				selectionItem.Selected = false;
			}
		}

		if (selectCallback != null)
		{
			selectCallback(dataValue);
			Scene0Controller.Instance.CallAfterDelay(0.1f, () => { hidePopup(); }); // delay for toggle animation to complete
		}
	}
}
