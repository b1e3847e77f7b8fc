/*
 * Shows and edits one prize category. SetData binds a PrizeCategory to the header, the count field
 * and a reusable list of CreatePrizeRow objects, then sizes the panel. Changing the count adds or
 * removes items in the category's own prizeList and notifies prizeListChangeCallback. The delete
 * button passes the category to deletePanelCallback and hides the panel. SetData must run before
 * the other handlers, and prizeRowList[0] serves as the template whenever rows are cloned.
 */
using UnityEngine;
using System.Collections.Generic;
using CommonLib;
using Messages;
using TMPro;

public class CreatePrizePanel : MonoBehaviour {

    [SerializeField]
    private TMP_Text headerText;
    [SerializeField]
    private RectTransform totalPrizesTransform;
    [SerializeField]
    private TMP_InputField totalPrizesInput;
    [SerializeField]
    private GameObject deleteButton;
    [SerializeField]
    private List<CreatePrizeRow> prizeRowList;

    /// <summary>
    /// The count field sits further left when the delete button is visible.
    /// </summary>
    private const int NUMBER_OF_PRIZES_X_WITH_DELETE_BUTTON = -270;
    private const int NUMBER_OF_PRIZES_X_WITHOUT_DELETE_BUTTON = -200;
    private const int BASE_PANEL_HEIGHT = 90;
    private const int ROW_HEIGHT = 110;
    private const int GAP = 10;

    private bool isMainPrizeList;
    private PrizeCategory prizeCategory;
    private CommonUtils.GenericCallback prizeListChangeCallback;
    private CommonUtils.GenericCallbackWithData deletePanelCallback;

    public void SetData(Messages.PrizeCategory prizeCategory, bool isMainPrizeList, CommonUtils.GenericCallback prizeListChangeCallback, CommonUtils.GenericCallbackWithData deletePanelCallback) {
        gameObject.SetActive(true);
        this.prizeCategory = prizeCategory;
        this.isMainPrizeList = isMainPrizeList;
        this.prizeListChangeCallback = prizeListChangeCallback;
        this.deletePanelCallback = deletePanelCallback;
        headerText.text = this.prizeCategory.prizeListName;
        totalPrizesInput.text = this.prizeCategory.prizeList.Count + "";
        int rowCount = prizeRowList.Count, total = this.prizeCategory.prizeList.Count;
        // Rows to rebind. For example, with 3 rows and 5 prizes, rows 0 to 2 are rebound, 2 clones
        // are added, and no rows are cleared.
        int maxLen = rowCount < total ? rowCount : total;
        for (int i = 0; i < maxLen; i++) {
            prizeRowList[i].SetData(this.prizeCategory.prizeList[i], this.prizeListChangeCallback);
        }
        for (int i = rowCount; i < total; i++) {
            // Clones land under the template's parent, so prizeRowList must hold at least one row.
            CreatePrizeRow row = Instantiate(prizeRowList[0], prizeRowList[0].transform.parent, false);
            row.SetData(this.prizeCategory.prizeList[i], this.prizeListChangeCallback);
            prizeRowList.Add(row);
        }
        for (int i = total; i < rowCount; i++) {
            prizeRowList[i].ClearData();
        }
        // The main list cannot be deleted, so its count field moves into the button's space.
        if (isMainPrizeList) {
            deleteButton.SetActive(false);
            totalPrizesTransform.anchoredPosition = new Vector2(NUMBER_OF_PRIZES_X_WITHOUT_DELETE_BUTTON, totalPrizesTransform.anchoredPosition.y);
        } else {
            deleteButton.SetActive(true);
            totalPrizesTransform.anchoredPosition = new Vector2(NUMBER_OF_PRIZES_X_WITH_DELETE_BUTTON, totalPrizesTransform.anchoredPosition.y);
        }
        // Each row takes 120 units, which is ROW_HEIGHT plus GAP, minus one trailing gap. For
        // example, 3 prizes give 90 + 360 - 10 = 440.
        ViewUtils.SetHeight(transform, BASE_PANEL_HEIGHT + ((total > 0) ? (total * 120 - GAP) : 0));
    }

    public void OnNumberOfPrizesChange() {
        int numberOfPrize;
        // Non-numeric or empty text is ignored and leaves the list unchanged.
        if (!int.TryParse(totalPrizesInput.text, out numberOfPrize)) {
            return;
        }
        if (numberOfPrize < 0) {
            Toast.Instance.ShowToast("You cannot select the number of prizes in negative.", 5.0f, Toast.DisplayPosition.Middle);
            // Restores the field to the real count.
            totalPrizesInput.text = prizeCategory.prizeList.Count + "";
            return;
        }
        int total = prizeCategory.prizeList.Count;
        for (int i = total; i < numberOfPrize; i++) {
            CreatePrizeRow row;
            // Uses pooled rows left hidden by earlier shrinks before cloning new ones.
            if (prizeRowList.Count > i) {
                row = prizeRowList[i];
            } else {
                row = Instantiate(prizeRowList[0], prizeRowList[0].transform.parent, false);
                prizeRowList.Add(row);
            }
            PrizeItem item = new PrizeItem {
                cashPrize = 0,
                trophy = true,
                goodiesName = "",
                goodiesImage = "",
                certificate = false,
                position = i + 1
            };
            prizeCategory.prizeList.Add(item);
            row.SetData(item, this.prizeListChangeCallback);
        }
        for (int i = numberOfPrize; i < total; i++) {
            prizeRowList[i].ClearData();
            // Removing at numberOfPrize shifts later items down. For example, going from 5 to 2
            // removes index 2 three times.
            prizeCategory.prizeList.RemoveAt(numberOfPrize);
        }
        ViewUtils.SetHeight(transform, BASE_PANEL_HEIGHT + ((numberOfPrize > 0) ? (numberOfPrize * 120 - GAP) : 0));
        // Runs only after the list has been changed.
        this.prizeListChangeCallback?.Invoke();
    }

    public void OnDeleteButtonClicked() {
        AudioObject.Instance.PlayButtonClick();
        // Runs before ClearData sets prizeCategory to null.
        this.deletePanelCallback?.Invoke(prizeCategory);
        ClearData();
    }

    /// <summary>
    /// Hides the panel but keeps every row object for reuse.
    /// </summary>
    public void ClearData() {
        gameObject.SetActive(false);
        prizeCategory = null;
        headerText.text = "";
        totalPrizesInput.text = "";
        foreach (CreatePrizeRow row in prizeRowList) {
            row.ClearData();
        }
    }
}
