/*
 * Sizes, places and fills the tournament info panel shown on the game table. Awake fits the panel
 * to the table's bottom background in landscape or to the whole screen in portrait. It then
 * requests the current tournament's item from GameTableController and positions the text rows.
 * SetYPos puts the tournament name on one row and round, category, table, timer and more-info
 * together on a second row. It reads the orientation and IsGameComplete each time it runs. SetData
 * writes the texts from a TournamentGameInfo message.
 */
using UnityEngine;
using TMPro;

public class TournamentGameInfoView : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI         tournamentName;
    [SerializeField]
    private TextMeshProUGUI         currentRound;
    [SerializeField]
    private TextMeshProUGUI         ageCategory;
    [SerializeField]
    private TextMeshProUGUI         tableNumber;
    [SerializeField]
    private CountDownTimer          tournamentTimer;
    [SerializeField]
    private Transform               moreInfo;

    private void Awake()
    {
        if(GlobalData.Instance.IsLandscape)
        {
            var bottomBG = GameTableController.Instance.BottomBG;
            // In landscape the panel takes the bottom background's size minus 20 on each axis, so
            // 800x300 becomes 780x280, and it takes the same local position so it sits inside that
            // background.
            Vector2 size = new Vector2(bottomBG.sizeDelta.x - 20f, bottomBG.sizeDelta.y - 20f);
            Vector2 pos  = bottomBG.localPosition;

            ViewUtils.SetSize(transform, size);
            transform.localPosition = pos;
            ViewUtils.SetHeight(tournamentName.transform, 120f);
        }
        else
        {
            ViewUtils.SetSize(transform, new Vector2(GameConstants.TOTAL_SCREEN_WIDTH, GameConstants.TOTAL_SCREEN_HEIGHT));
            ViewUtils.SetPosition(transform, new Vector2(0, 0));
        }

        GameTableController.Instance.SendGetTournamentItem(GameTableController.Instance.TournamentID, null);
        SetYPos();
    }

    public void SetYPos()
    {
        // yPos1 is used only for the tournament name; yPos2 is shared by the five other elements
        // so they line up on one row.
        int yPos2, yPos1;

        if(GlobalData.Instance.IsLandscape)
        {
            yPos1 = GameConstants.TOP_END - 60;
            yPos2 = GameConstants.TOP_END - 150;
        }
        else if(GameTableController.Instance.IsGameComplete)
        {
            var bottomBG = GameTableController.Instance.BottomBG;
            yPos1 = GameConstants.TOTAL_SCREEN_HEIGHT;
            // With the game complete in portrait, the name is pushed up to TOTAL_SCREEN_HEIGHT and
            // the second row goes 50 below the bottom background's local y plus half its height,
            // then truncated to int: y -400 and height 300 give -400 + 150 - 50 = -300.
            yPos2 = (int)(bottomBG.localPosition.y + (bottomBG.sizeDelta.y * 0.5f) - 50f);
        }
        else
        {
            yPos1 = GameConstants.TOP_END - 60;
            yPos2 = GameConstants.BOTTOM_END + 150;
        }

        ViewUtils.SetYPos(tournamentName.transform, yPos1);
        ViewUtils.SetYPos(currentRound.transform, yPos2);
        ViewUtils.SetYPos(ageCategory.transform, yPos2);
        ViewUtils.SetYPos(tableNumber.transform, yPos2);
        ViewUtils.SetYPos(tournamentTimer.transform, yPos2);
        ViewUtils.SetYPos(moreInfo, yPos2);
    }

    public void SetData(Messages.TournamentGameInfo gameInfo)
    {
        // The timer is hidden on every SetData call and nothing here shows it again.
        tournamentTimer.gameObject.SetActive(false);
        tournamentName.text = gameInfo.name;
        currentRound.text = "Round\n<color=#F9DE77>" + gameInfo.roundNo.ToString() + "</color>";

        // A positive board number is appended in parentheses, so table 4 with board 2 shows "4
        // (2)"; a board number of zero or less shows the table number alone.
        if (gameInfo.boardNo > 0)
            tableNumber.text = "Table (Board)\n<color=#F9DE77>" + gameInfo.tableNo.ToString() +
                        " (" + gameInfo.boardNo.ToString() + ")</color>";
        else
            tableNumber.text = "Table No.\n<color=#F9DE77>" + gameInfo.tableNo.ToString() + "</color>";

        ageCategory.text = "Category\n<color=#F9DE77>" + gameInfo.categoryName + "</color>";
    }
}
