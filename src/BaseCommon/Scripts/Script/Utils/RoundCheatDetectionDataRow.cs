/*
 * Displays one player's cheat entries for a round as a stack of CheatCategoryRow items whose count
 * follows the data. SetData switches between a header with the player's name and picture and a
 * single-player layout that shows the round number with smaller offsets. createCategoryRows then
 * positions, creates or clears the category rows and sets the item height. The row list acts as a
 * pool that only grows, cloning extra rows from its first entry.
 */
using Messages;
using Mosframe;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RoundCheatDetectionDataRow : UIBehaviour, IDynamicScrollViewItem
{
    [SerializeField] private TextMeshProUGUI playerNameText = null;
    [SerializeField] private GameObject profilePicHolder = null;
    [SerializeField] private Image profilePic = null;
    [SerializeField] private TextMeshProUGUI roundNoText = null;
    /// <summary>
    /// Must hold at least one row, since the first one is both the template for clones and the
    /// source of the row height.
    /// </summary>
    [SerializeField] private List<CheatCategoryRow> cheatCategoryRowList = null;

    private Messages.PlayerRoundCheatDetection cheatDetectionData;

    private const int BASE_HEIGHT = 115;
    private const int ROW_TOP_POSITION = 130;
    private const int ROW_GAP = 5;

    private const int SINGLE_PLAYER_BASE_HEIGHT = 65;
    private const int SINGLE_PLAYER_ROW_TOP_POSITION = 80;

    public void onUpdateItem(int index, DynamicScrollViewData data)
    {
        CheatDetectionScrollerData scrollerData = data as CheatDetectionScrollerData;
        SetData(scrollerData.playerRoundCheatDetection);
    }

    public void SetData(Messages.PlayerRoundCheatDetection data)
    {
        cheatDetectionData = data;
        if(cheatDetectionData.isSinglePlayerList)
        {
            playerNameText.gameObject.SetActive(false);
            profilePicHolder.gameObject.SetActive(false);
            roundNoText.text = "Round : " + cheatDetectionData.roundNo.ToString();
        }
        else
        {
            roundNoText.text = "";
            playerNameText.gameObject.SetActive(true);
            profilePicHolder.gameObject.SetActive(true);
            playerNameText.text = data.name;
            ImageHandler.Instance.DownloadProfilePic(data.playerId, data.fbId, data.profilePicType, profilePic, false, true);
        }

        createCategoryRows();
    }

    private void createCategoryRows()
    {
        int dataRowCount = cheatDetectionData.roundCheatDetection != null ? cheatDetectionData.roundCheatDetection.Count : 0;
        int rowCount = cheatCategoryRowList.Count;

        int activeCount = dataRowCount < rowCount ? dataRowCount : rowCount;

        // Rows stack downward from this offset: with rows 80 tall in the normal layout, rows 0, 1
        // and 2 sit at -130, -215 and -300.
        float posY = -(cheatDetectionData.isSinglePlayerList ? SINGLE_PLAYER_ROW_TOP_POSITION : ROW_TOP_POSITION);
        RectTransform rectTransform;

        // Pooled rows are reused for as many entries as both counts allow.
        for (int i = 0; i < activeCount; i++)
        {
            rectTransform = cheatCategoryRowList[i].transform as RectTransform;
            rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, posY - (i * (rectTransform.sizeDelta.y + ROW_GAP)));
            cheatCategoryRowList[i].SetData(cheatDetectionData.roundCheatDetection[i], cheatDetectionData.roundCheatDetection[i].category, cheatDetectionData.name);
        }

        CheatCategoryRow row;
        // Entries beyond the pool get clones of the first row under the same parent, and each
        // clone joins the pool.
        for (int j = rowCount; j < dataRowCount; j++)
        {
            row = Instantiate(cheatCategoryRowList[0], cheatCategoryRowList[0].transform.parent, false);
            row.SetData(cheatDetectionData.roundCheatDetection[j], cheatDetectionData.roundCheatDetection[j].category, cheatDetectionData.name);
            rectTransform = row.transform as RectTransform;
            rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, posY - (j * (rectTransform.sizeDelta.y + ROW_GAP)));
            cheatCategoryRowList.Add(row);
        }

        // Surplus pooled rows are cleared rather than destroyed, so a later record can reuse them.
        for (int k = dataRowCount; k < rowCount; k++)
        {
            cheatCategoryRowList[k].ClearData();
        }

        // Height is the base plus every row and the gaps between them: three rows 80 tall give 115
        // + 240 + 10 = 365. With no entries the gap term is -5, giving 110.
        transform.SetHeight((cheatDetectionData.isSinglePlayerList ? SINGLE_PLAYER_BASE_HEIGHT : BASE_HEIGHT) 
                            + (dataRowCount * (cheatCategoryRowList[0].transform as RectTransform).sizeDelta.y) + ((dataRowCount - 1) * ROW_GAP));
    }

    public void ClickedOnMe()
    {
        AudioObject.Instance.PlayButtonClick();

        // A click does nothing in the single-player layout; otherwise the popup receives the
        // distinct categories found in the round entries.
        if (!cheatDetectionData.isSinglePlayerList)
        {
            List<string> cheatedCategories = new List<string>();
            foreach(RoundCheatDetection data in cheatDetectionData.roundCheatDetection)
            {
                if(!cheatedCategories.Contains(data.category))
                {
                    cheatedCategories.Add(data.category);
                }
            }

            BaseController.Instance.ShowPlayerCheatDetectionPopup(cheatDetectionData.playerId, cheatedCategories);
        }
    }
}
