/*
 * A selectable notation button that reports its text to a callback on each click.
 */
using static CommonLib.CommonUtils;
using UnityEngine;
using UnityEngine.UI;

public class NotationButton : MonoBehaviour
{
	[SerializeField]
	private GameObject selectedImage;

	[SerializeField]
	private Text notationText;

	private GenericCallbackWithData selectCallback;

	private bool canSelect;

	public bool IsSelected => selectedImage.activeSelf;

	public string NotationText => notationText.text;

	public void SetData(string notationValue, GenericCallbackWithData callback, bool selectMe)
	{
		notationText.text = notationValue;
		selectCallback = callback;
		selectedImage.SetActive(selectMe);
		// A button set up as selected cannot be toggled by clicks, only through Select; other
		// buttons flip their mark on each click.
		canSelect = !selectMe;
	}

	public void OnNotationSelect()
	{
		AudioObject.Instance.PlayButtonClick();
		bool activeSelf = selectedImage.activeSelf;
		if (selectCallback != null)
		{
			// The callback receives the text before the mark changes.
			selectCallback(notationText.text);
		}
		if (canSelect)
		{
			selectedImage.SetActive(!activeSelf);
		}
	}

	public void Select(bool select)
	{
		selectedImage.SetActive(select);
	}
}
