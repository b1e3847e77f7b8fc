/*
 * A single selectable row: SetData stores a display key and a data object, OnSelect reports the
 * key through the stored callback, and Selected shows or hides the highlight view.
 */
using CommonLib;
using UnityEngine;
using UnityEngine.UI;
using static CommonLib.CommonUtils;

public class ListSelectionItem : MonoBehaviour
{
	[SerializeField] private Text description;
	[SerializeField] private GameObject selectedView;
	[SerializeField] private Text selectedDescription;

	public object DataValue { get; private set; }
	private GenericCallbackWithData callback;

	public void SetData(string key, object dataValue, GenericCallbackWithData selectCallback)
	{
		DataValue = dataValue;
		// Both labels show the same key, so the row reads the same whether highlighted or not.
		description.text = selectedDescription.text = key;
		callback = selectCallback;
	}

	public void OnSelect()
	{
		AudioObject.Instance.PlayButtonClick();
		// The callback gets the key text, not DataValue, so the receiver has to find the row again
		// by key.
		callback?.Invoke(description.text);
	}

	public bool Selected
	{
		get
		{
			return selectedView.activeSelf;
		}
		set
		{
			selectedView.SetActive(value);
		}
	}

	public string Key
	{
		get
		{
			return description.text;
		}
	}
}
