/*
 * Fills one table of game results: played, won, lost and drawn totals, split into white and black.
 * SetData takes one format's statistics, including current and highest rating. SetTotalData takes
 * six raw counters, shows them under "All Time" and uses a shorter panel.
 */
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class StatisticsTable : MonoBehaviour
{
    [SerializeField] private RectTransform mySize, body, header;
    [SerializeField] private Image arrow;
    [SerializeField] private Text tableName;
    [SerializeField] private Text totalPlayed, totalWin, totalLose, totalDraw;
    [SerializeField] private Text whitePlayed, whiteWin, whiteLose, whiteDraw;
    [SerializeField] private Text blackPlayed, blackWin, blackLose, blackDraw;
    [SerializeField] private Text highestRating;
    private const int PANEL_HEIGHT_WITH_RATING = 375;
    private const int PANEL_HEIGHT_WITHOUT_RATING = 315;

    public void SetData(GameFormatStatistics statistics, string formatName)
    {
        WinRatioStatistics winRatio = statistics.winRatio;
        tableName.text = formatName + " (" + statistics.currentRating + ")";
        // The integers are added before the trailing "" turns the sum into a string. For example,
        // counters 3 and 2 give "5", not "32".
        totalPlayed.text = winRatio.ww + winRatio.wb + winRatio.lw + winRatio.lb + winRatio.dw + winRatio.db + "";
        totalWin.text = winRatio.ww + winRatio.wb + "";
        totalLose.text = winRatio.lw + winRatio.lb + "";
        totalDraw.text = winRatio.dw + winRatio.db + "";
        // White totals add the three counters ending in w, and black totals add the three ending
        // in b.
        whitePlayed.text = winRatio.ww + winRatio.lw + winRatio.dw + "";
        whiteWin.text = winRatio.ww + "";
        whiteLose.text = winRatio.lw + "";
        whiteDraw.text = winRatio.dw + "";
        blackPlayed.text = winRatio.wb + winRatio.lb + winRatio.db + "";
        blackWin.text = winRatio.wb + "";
        blackLose.text = winRatio.lb + "";
        blackDraw.text = winRatio.db + "";
        highestRating.text = statistics.highestRating + "";
        // Only the body is resized here, to 375 minus the header height; mySize keeps its layout
        // height. For example, with a 60-unit header the body becomes 315.
        ViewUtils.SetHeight(body, PANEL_HEIGHT_WITH_RATING - header.sizeDelta.y);
    }

    public void SetTotalData(int ww, int wb, int lw, int lb, int dw, int db)
    {
        tableName.text = "All Time";
        totalPlayed.text = ww + wb + lw + lb + dw + db + "";
        totalWin.text = ww + wb + "";
        totalLose.text = lw + lb + "";
        totalDraw.text = dw + db + "";
        whitePlayed.text = ww + lw + dw + "";
        whiteWin.text = ww + "";
        whiteLose.text = lw + "";
        whiteDraw.text = dw + "";
        blackPlayed.text = wb + lb + db + "";
        blackWin.text = wb + "";
        blackLose.text = lb + "";
        blackDraw.text = db + "";
        // Both the panel and its body are resized. With a 60-unit header the body becomes 255. The
        // highest-rating text is not set on this path.
        ViewUtils.SetHeight(mySize, PANEL_HEIGHT_WITHOUT_RATING);
        ViewUtils.SetHeight(body, PANEL_HEIGHT_WITHOUT_RATING - header.sizeDelta.y);
    }

    public void OnHeaderClick()
    {
    }
}
