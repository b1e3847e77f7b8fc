/*
 * One row of a multiple-choice editor, with a header, a text input, add and delete buttons, and a
 * mark for the correct answer. The owning window supplies callbacks through SetCallback and reacts
 * to add, delete and select clicks.
 */
using System;
using static CommonLib.CommonUtils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MultiChoiceAnswerOption : MonoBehaviour
{
	[SerializeField]
	private Text optionHeader;

	[SerializeField]
	private InputField optionInput;

	[SerializeField]
	private GameObject addButton;

	[SerializeField]
	private GameObject deleteButton;

	[SerializeField]
	private GameObject selectedMark;

	private GenericCallback addCallback;

	private GenericCallbackWithData deleteCallback;

	private GenericCallback onOptionSelectCallback;

	private EventSystem eventSystem;

	public string OptionName => optionHeader.text;

	public string OptionValue
	{
		get
		{
			return optionInput.text;
		}
		set
		{
			optionInput.text = value;
		}
	}

	public bool OptionSelected
	{
		get
		{
			return selectedMark.activeSelf;
		}
		set
		{
			selectedMark.SetActive(value);
		}
	}

	private void Awake()
	{
		eventSystem = UnityEngine.Object.FindObjectOfType<EventSystem>();
	}

	public void SetCallback(GenericCallback onAddClick, GenericCallbackWithData onDeleteCallback, GenericCallback onOptionSelect)
	{
		addCallback = onAddClick;
		deleteCallback = onDeleteCallback;
		onOptionSelectCallback = onOptionSelect;
	}

	public void OnAddButtonClick()
	{
		AudioObject.Instance.PlayButtonClick();
		if (addCallback != null)
		{
			addCallback();
		}
		// After adding, this row swaps its add button for a delete button, so the add button moves
		// on to the newest row.
		ActivateAddButton(false);
	}

	public void OnAddNewOption(int index)
	{
		base.gameObject.SetActive(true);
		SetIndex(index);
		optionInput.text = "";
		OptionSelected = false;
		ActivateAddButton(true);
	}

	public void SetIndex(int index)
	{
		base.transform.SetAsLastSibling();
		// The index is zero-based, so index 2 shows "Option 3 - ". Moving the row to the last
		// sibling means that calling this in list order also restores the on-screen order.
		optionHeader.text = "Option " + (index + 1) + " - ";
	}

	public void ActivateAddButton(bool activateAdd)
	{
		if (addButton != null)
		{
			addButton.SetActive(activateAdd);
		}
		if (deleteButton != null)
		{
			deleteButton.SetActive(!activateAdd);
		}
	}

	public void OnDeleteButtonClick()
	{
		AudioObject.Instance.PlayButtonClick();
		if (deleteCallback != null)
		{
			deleteCallback(this);
		}
	}

	public void OnSelectButtonClick()
	{
		AudioObject.Instance.PlayButtonClick();
		if (!selectedMark.activeSelf)
		{
			if (onOptionSelectCallback != null)
			{
				// The callback runs before this row is marked, so if it clears every mark, only
				// this row ends up selected; clicking a row that is already selected does nothing.
				onOptionSelectCallback();
			}
			selectedMark.SetActive(true);
		}
	}

	public void OnOptionInputClick()
	{
		// Sends a synthetic pointer click, built with the EventSystem found in Awake, to the input
		// field.
		optionInput.OnPointerClick(new PointerEventData(eventSystem));
	}
}
