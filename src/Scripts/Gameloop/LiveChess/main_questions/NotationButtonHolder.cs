/*
 * Shows a list of notation strings on a reusable pool of NotationButton objects and passes each
 * click to a caller-supplied callback. SetNotationList fills the pool in order, hides spare
 * buttons and clones the first button for any shortfall. The single-selection flag it stores
 * controls both how clicks clear selection and how SelectButtons applies names.
 */
using static CommonLib.CommonUtils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NotationButtonHolder : MonoBehaviour
{
    [SerializeField]
    private List<NotationButton> buttonList;

    private GenericCallbackWithData selectCallback;

    private bool singleButtonSelection;

    public List<string> SelectedButtonList
    {
        get
        {
            List<string> list = new List<string>();
            int count = buttonList.Count;
            for (int i = 0; i < count; i++)
            {
                // Hidden buttons are skipped, so leftovers from a longer earlier list never appear
                // in the result.
                if (buttonList[i].gameObject.activeSelf && buttonList[i].IsSelected)
                {
                    list.Add(buttonList[i].NotationText);
                }
            }
            return list;
        }
    }

    public void SetNotationList(string[] notationNameList, GenericCallbackWithData selectCallback, bool singleSelection)
    {
        this.selectCallback = selectCallback;
        singleButtonSelection = singleSelection;
        int count = buttonList.Count;
        int num = notationNameList.Length;
        // Smaller of pool size and name count; e.g. 5 buttons and 3 names fill buttons 0–2, the
        // next loop hides 3–4, and no clones are made.
        int num2 = (count < num) ? count : num;
        for (int i = 0; i < num2; i++)
        {
            buttonList[i].gameObject.SetActive(true);
            buttonList[i].SetData(notationNameList[i], onButtonSelect, !singleButtonSelection);
        }
        for (int k = num; k < count; k++)
        {
            buttonList[k].gameObject.SetActive(false);
        }
        for (int j = count; j < num; j++)
        {
            // Requires at least one button in the serialized list to act as the clone template.
            NotationButton notationButton = Object.Instantiate(buttonList[0]);
            notationButton.transform.SetParent(buttonList[0].transform.parent, false);
            notationButton.SetData(notationNameList[j], onButtonSelect, !singleButtonSelection);
            buttonList.Add(notationButton);
        }
    }

    private void onButtonSelect(object selectedText)
    {
        if (selectCallback != null)
        {
            selectCallback(selectedText);
        }
        // Runs after the callback and clears every button in the pool, hidden ones included.
        if (singleButtonSelection)
        {
            int count = buttonList.Count;
            for (int i = 0; i < count; i++)
            {
                buttonList[i].Select(false);
            }
        }
    }

    public void SelectButtons(List<string> buttonNameList)
    {
        foreach (NotationButton button in buttonList)
        {
            if (button.gameObject.activeSelf)
            {
                // Single mode makes each visible button match the list exactly, while multi mode
                // only adds selections and leaves existing ones set.
                if (singleButtonSelection)
                {
                    button.Select(buttonNameList.Contains(button.NotationText));
                }
                else if (buttonNameList.Contains(button.NotationText))
                {
                    button.Select(true);
                }
            }
        }
    }
}
