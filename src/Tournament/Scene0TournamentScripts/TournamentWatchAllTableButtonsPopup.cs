/*
 * Lets the user pick a from and a to table number for one category from two scrollable columns of
 * numbered buttons. SetData fills both columns with buttons 1 to maxTables, marks the current
 * picks and scrolls to them. Picking a from value rebuilds the to column starting at that value
 * and raises the to pick if it was lower. Select runs the caller's callback, which can then read
 * SelectedFrom and SelectedTo, and Cancel only hides the popup.
 */
using CommonLib;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TournamentWatchAllTableButtonsPopup : BasePopup
{
    [SerializeField]
    private ScrollRect toScroller;
    [SerializeField]
    private RectTransform toContent;
    [SerializeField]
    private List<Button> toTablesList;

    [SerializeField]
    private ScrollRect fromScroller;
    [SerializeField]
    private RectTransform fromContent;
    [SerializeField]
    private List<Button> fromTablesList;

    public int SelectedTo {  get; private set; }
    public int SelectedFrom { get; private set; }

    private CommonUtils.GenericCallback selectCallback;

    /// <summary>
    /// Kept so the to column can be rebuilt up to the same last table after each from pick.
    /// </summary>
    private int totalTables;

    public void SetData(string categoryName, int maxTables, int selectedFrom, int selectedTo, CommonUtils.GenericCallback selectCallback)
    {
        HeaderText = "Select Tables for " + categoryName;
        totalTables = maxTables;
        SelectedTo = selectedTo;
        SelectedFrom = selectedFrom;
        this.selectCallback = selectCallback;
        createButtons(toTablesList, 1, maxTables, selectedTo, toScroller, toContent);
        createButtons(fromTablesList, 1, maxTables, selectedFrom, fromScroller, fromContent);
    }

    /// <summary>
    /// Labels buttons startIndex..endIndex, reusing existing buttons, cloning the first one for
    /// extras and hiding the surplus. The button whose label equals selectedButtonName becomes
    /// selected. Example: 5 buttons and range 3..10 relabel five as 3-7 and clone three as 8-10;
    /// range 1..3 relabels three and hides two. The list must not be empty.
    /// </summary>
    private void createButtons(List<Button> buttonList, int startIndex, int endIndex, int selectedButtonName, ScrollRect scroller, RectTransform content)
    {
        int totalButtonToBeCreated = endIndex - startIndex + 1;
        int existingButtons = buttonList.Count;
        int reusableButtons = existingButtons < totalButtonToBeCreated ? existingButtons : totalButtonToBeCreated;
        Button selectedTable = null;
        for (int i = 0; i < reusableButtons; i++)
        {
            buttonList[i].GetComponentInChildren<Text>().text = startIndex.ToString();
            buttonList[i].gameObject.SetActive(true);
            if (startIndex == selectedButtonName)
            {
                selectedTable = buttonList[i];
            }
            startIndex++;
        }

        for (int i = existingButtons; i < totalButtonToBeCreated; i++)
        {
            Button roundOption = Instantiate<Button>(buttonList[0], buttonList[0].transform.parent, false);
            roundOption.GetComponentInChildren<Text>().text = startIndex.ToString();
            roundOption.gameObject.SetActive(true);
            buttonList.Add(roundOption);
            if (startIndex == selectedButtonName)
            {
                // Here i equals the clone's index, since it was just added at the end.
                selectedTable = buttonList[i];
            }
            startIndex++;
        }

        for (int i = totalButtonToBeCreated; i < existingButtons; i++)
        {
            buttonList[i].gameObject.SetActive(false);
        }
        selectedTableButton(buttonList, selectedTable, scroller, content, .1f);
    }

    public void OnFromTableButtonClick(Button selectedButton)
    {
        AudioObject.Instance.PlayButtonClick();
        // The picked value is read back from the button's label.
        SelectedFrom = int.Parse(selectedButton.GetComponentInChildren<Text>().text);
        selectedTableButton(fromTablesList, selectedButton, fromScroller, fromContent );
        if (SelectedTo < SelectedFrom)
        {
            SelectedTo = SelectedFrom;
        }
        // The to column restarts at the new from value, so a lower to table can't be picked.
        createButtons(toTablesList, SelectedFrom, totalTables, SelectedTo, toScroller, toContent);
    }

    public void OnToTableButtonClick(Button selectedButton)
    {
        AudioObject.Instance.PlayButtonClick();
        SelectedTo = int.Parse(selectedButton.GetComponentInChildren<Text>().text);
        selectedTableButton(toTablesList, selectedButton, toScroller, toContent);
    }

    /// <summary>
    /// Only the selected button's first child is turned on as its marker. With no match, none is
    /// marked and the delayed snap does nothing.
    /// </summary>
    private void selectedTableButton(List<Button> buttonList, Button selectedTable, ScrollRect scroller, RectTransform content, float delay = 0)
    {
        foreach (Button button in buttonList)
        {
            button.transform.GetChild(0).gameObject.SetActive(button.Equals(selectedTable));
        }
        Scene0Controller.Instance.CallAfterDelay(delay, () => {
            snapToMyPosition(selectedTable, scroller, content);
        });
    }

    /// <summary>
    /// Scrolls so the selected button is centred, clamped to the content. Example: button at y
    /// -500, viewport 300 and content 1000 give 500 - 150 = 350, which lies within 0..700. A button
    /// at -100 gives -50, clamped to 0.
    /// </summary>
    private void snapToMyPosition(Button selectedRound, ScrollRect scroller, RectTransform content)
    {
        if (selectedRound != null)
        {
            RectTransform selectedRectTransform = (RectTransform)selectedRound.transform;

            float roundHeight = content.rect.height;
            float moveAmountY = (-selectedRectTransform.anchoredPosition.y);


            float scrollHeight = ((RectTransform)content.transform.parent.transform).rect.height;
            float centeredY = moveAmountY - (scrollHeight * .5f);

            if (centeredY < 0)
            {
                centeredY = 0;
            }
            else if (centeredY > (roundHeight - scrollHeight))
            {
                centeredY = roundHeight - scrollHeight;
            }
            content.DOAnchorPosY(centeredY,.5f);
        }
    }

    public void OnSelectClick()
    {
        AudioObject.Instance.PlayButtonClick();
        if (selectCallback != null)
        {
            selectCallback();
        }
        hidePopup();
    }

    public void OnCancelClick()
    {
        AudioObject.Instance.PlayButtonClick();
        hidePopup();
    }
}
