/*
 * Lists en passant choices as rows where only one checkmark is active at a time. A serialized pool
 * of rows is reused, and the first row is cloned when more rows are needed. SetData fills the rows
 * and checks the one equal to the chosen string, a row click checks only that row, and
 * SelectedEnPassant reads the choice back from the checkmarks.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnPassantOptionsPopup : BasePopup {

    [SerializeField]
    private List<EnPassantRow> enPassantList = null;

    const int POPUP_HEIGHT = 80;
    const int INCREMENT   = 65;

    public void SetData(List<string> enPassantData, string choosenEnPassant) {
        int sampleCount = enPassantData.Count;
        int srcCount = enPassantList.Count;

        int commonCount = (srcCount < sampleCount) ? srcCount : sampleCount;

        //			just update common rows
        for (int index = 0; index < commonCount; index++) {
            enPassantList[index].SetData(enPassantData[index], onEnPassantRowClick);
            enPassantList[index].SelectRow((enPassantData[index].Equals(choosenEnPassant)));
        }

        //create new data from common structure
        for (int index = srcCount; index < sampleCount; index++) {
            // Row 0 is the template, so cloning needs a pool of at least one row. Clones share its
            // parent and join the pool for later calls, while surplus rows below are only
            // deactivated until EnPassantRow.SetData reactivates them.
            EnPassantRow newPassantRow = Instantiate(enPassantList[0],enPassantList[0].transform.parent,false);
            newPassantRow.SetData(enPassantData[index], onEnPassantRowClick);
            newPassantRow.SelectRow((enPassantData[index].Equals(choosenEnPassant)));
            enPassantList.Add(newPassantRow);
        }

        //disable unused elements
        for (int index = sampleCount; index < srcCount; index++) {
            enPassantList[index].gameObject.SetActive(false);
        }

        // Height is 80 for one row plus 65 for each extra row: three rows give 80 + 2 * 65 = 210.
        popupSize.y = POPUP_HEIGHT + ((sampleCount - 1) * INCREMENT);
    }

    /// <summary>
    /// Each row's checkmark is set to whether that row is the clicked one, hidden rows included, so
    /// at most the clicked row stays checked.
    /// </summary>
    private void onEnPassantRowClick(object clickObject) {
        if (enPassantList != null) {
            foreach (EnPassantRow eachRow in enPassantList) {
                eachRow.SelectRow(eachRow.Equals(clickObject));
            }
        }
    }

    /// <summary>
    /// Returns the name of the first row in list order with an active checkmark, or an empty string
    /// when none is checked.
    /// </summary>
    public string SelectedEnPassant {
        get {
            if (enPassantList != null) {
                foreach (EnPassantRow eachRow in enPassantList) {
                    if (eachRow.IsSelected) {
                        return eachRow.RowName;
                    }
                }
            }
            return "";
        }
    }
}

/// <summary>
/// A single row whose displayed text is also the value reported back, and whose checkmark is its
/// selection state.
/// </summary>
public class EnPassantRow : MonoBehaviour {

    [SerializeField]
    private UnityEngine.UI.Text rowText = null;

    [SerializeField]
    private GameObject checkMark = null;

    private CommonLib.CommonUtils.GenericCallbackWithData selectCallback = null;

    public void SetData(string rowName, CommonLib.CommonUtils.GenericCallbackWithData clickCallback) {
        gameObject.SetActive(true);
        rowText.text = rowName;
        selectCallback = clickCallback;
    }

    public void SelectRow(bool select) {
        checkMark.SetActive(select);
    }

    /// <summary>
    /// Passes itself as the data, which the popup then compares against each row.
    /// </summary>
    public void OnRowClick() {
        AudioObject.Instance.PlayButtonClick();
        if(selectCallback != null) {
            selectCallback(this);
        }
    }

    public bool IsSelected {
        get {
            return checkMark.activeSelf;
        }
    }

    public string RowName {
        get {
            return rowText.text;
        }
    }
}
