/*
 * Renders line charts from a pool of Line segments and date labels, whose first entries are the
 * template objects from the inspector. Each render first resets the pool through clearAll, then
 * reuses pooled items and clones the templates for any extra points. The pool is never shrunk.
 * SetData plots homework statistics against dates, and ShowMoveTimeGraph plots per-move time spent
 * by one side of a game.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LineChart : BaseChart
{
    [SerializeField]
    private Image topBG;

    [SerializeField]
    private Image bottomBG;

    [SerializeField]
    private Text columnName;

    [SerializeField]
    private Line line;

    [SerializeField]
    private RectTransform panelSize;

    [SerializeField]
    private TextMeshProUGUI emptyGraphText;
    
    /// <summary>
    /// Pooled items stay in these lists for the object's lifetime and are reused by index.
    /// </summary>
    private List<Line> lineList = new List<Line>();

    private List<Text> columnNameList = new List<Text>();

    private float columnNameWidth;

    private float topEnd;

    private float bottomEnd;

    /// <summary>
    /// The plot band starts 40 units below the top edge and ends 20 units above the bottom edge.
    /// For a panel 400 high, topEnd is 160 and bottomEnd is -180.
    /// </summary>
    private void Awake()
    {
        lineList.Add(line);
        columnNameList.Add(columnName);
        columnNameWidth = columnName.rectTransform.sizeDelta.x;

        topEnd = panelSize.sizeDelta.y * 0.5f - 40;
        bottomEnd = panelSize.sizeDelta.y * -0.5f + 20;
        clearAll();
    }

    public override void SetData(HomeworkDataRange homeworkDataRange, Dictionary<string, HomeworkStatisticsItemDetails> statisticsItemDetails, CommonUtils.GenericCallbackWithData clickCallback)
    {
        base.SetData(homeworkDataRange, statisticsItemDetails, clickCallback);
    }

    public override void OnChartClick()
    {
        // Homework Time and Count line chart can't be zoom in.
    }

    /// <summary>
    /// dateList must not be empty, because the header reads its first and last entries, and
    /// currentValueList must be at least as long as dateList. The gap leaves equal space around
    /// every label. For example, width 1000, label width 100 and 4 dates give
    /// xGap=(1000-400)/5=120, with label centres at -330, -110, 110 and 330.
    /// </summary>
    public void SetData(List<int> currentValueList, int minValue, int maxValue, List<string> dateList, List<int> dateDiffList, HomeworkStatisticsItemDetails statisticsItemDetails, CommonUtils.GenericCallbackWithData clickCallback)
    {
        clearAll();
        int totalColumnView = columnNameList.Count;
        int totalColumnData = dateList.Count;
        this.clickCallback = clickCallback;
        chartHeaderText.text = statisticsItemDetails.label + " : " + Utilities.ConvertJavaDateToReadableDate(dateList[0], 2) + " - " + Utilities.ConvertJavaDateToReadableDate(dateList[totalColumnData - 1], 2);
        chartHeaderText.color = statisticsItemDetails.isTextWhite ? Color.white : Color.black;

        string[] values = statisticsItemDetails.color.Split(':');
        Color color = new Color(float.Parse(values[0]), float.Parse(values[1]), float.Parse(values[2]));
        topBG.color = color;
        bottomBG.color = color;
        
        int count = totalColumnView < totalColumnData ? totalColumnView : totalColumnData;
        float xGap = (panelSize.sizeDelta.x - (totalColumnData * columnNameWidth)) / (totalColumnData + 1);
        float xPos = xGap - (panelSize.sizeDelta.x * 0.5f) + (columnNameWidth * 0.5f);
        float dist = topEnd - bottomEnd;
        // When max equals min, the division yields infinity or NaN. Setting unit to 0 then puts
        // every point on bottomEnd.
        float unit = dist / (maxValue - minValue);
        if (float.IsInfinity(unit) || float.IsNaN(unit))
        {
            unit = 0;
        }
        // The first segment starts and ends at the first point, so it shows only its dot and
        // label.
        Vector2 lastCoord = new Vector2(xPos, unit * (currentValueList[0] - minValue) + bottomEnd);

        for (int i = 0; i < count; i++)
        {
            columnNameList[i].text = Utilities.ConvertJavaDateToReadableDate(dateList[i], 0);
            columnNameList[i].color = statisticsItemDetails.isTextWhite ? Color.white : Color.black;

            ViewUtils.SetXPos(columnNameList[i].transform, xPos);
            Vector2 currentCoord = new Vector2(xPos, unit * (currentValueList[i] - minValue) + bottomEnd);
            lineList[i].SetData(currentValueList[i].ToString(), lastCoord, currentCoord, statisticsItemDetails.color);

            xPos += (columnNameWidth + xGap);
            lastCoord = currentCoord;
        }

        // Continues with the same xPos and lastCoord for the points beyond the pool's size,
        // cloning a label and a segment for each and adding them to the pools.
        for (int i = totalColumnView; i < totalColumnData; i++)
        {
            Vector2 currentCoord = new Vector2(xPos, unit * (currentValueList[i] - minValue) + bottomEnd);

            Text newColumName = Instantiate(columnName);
            newColumName.transform.SetParent(columnName.transform.parent, false);
            newColumName.text = Utilities.ConvertJavaDateToReadableDate(dateList[i], 0);
            newColumName.color = statisticsItemDetails.isTextWhite ? Color.white : Color.black;
        
            Line newLine = Instantiate(line);
            newLine.transform.SetParent(line.transform.parent, false);
            newLine.SetData(currentValueList[i].ToString(), lastCoord, currentCoord, statisticsItemDetails.color);
            
            ViewUtils.SetXPos(newColumName.transform, xPos);
            xPos += (columnNameWidth + xGap);
            lastCoord = currentCoord;
            columnNameList.Add(newColumName);
            lineList.Add(newLine);
        }
        gameObject.SetActive(true);
    }

    /// <summary>
    /// The readings alternate between the two sides, so i steps by 2 from index 2 for white or 3
    /// for black, and each reading is compared with the same side's previous one. The time for a
    /// move is the previous reading minus the current one plus the increment. For example, readings
    /// 300 then 290 with an increment of 2 give 12.
    /// </summary>
    public void ShowMoveTimeGraph(List<long> moveTimeList, TournamentItem tournament, bool amIWhite)
    {
        clearAll();
        clickCallback = null;
        bottomBG.color = new Color(0.2235f, 0.6627f, 0.3686f);
        topBG.color = new Color(0.2274f, 0.4863f, 0.5176f);
        chartHeaderText.text = "Move Time Graph (in seconds)";
        chartHeaderText.color = new Color(0.9608f, 0.8706f, 0.5255f);
        int dataCount = moveTimeList.Count;
        if (dataCount < 2)
        {
            emptyGraphText.gameObject.SetActive(true);
            emptyGraphText.text = "No Moves are made in this game.";
            return;
        }

        List<long> diffList = new List<long>();
        long minValue = int.MaxValue;
        long maxValue = 0;
        for (int i = amIWhite ? 2 : 3; i < dataCount; i+=2)
        {
            long moveTime = moveTimeList[i - 2] - moveTimeList[i] + tournament.template.incrementTime;
            minValue = moveTime < minValue ? moveTime : minValue;
            maxValue = moveTime > maxValue ? moveTime : maxValue;
            diffList.Add(moveTime);
        }

        // This is reached when the side has no second reading, for example black with only three
        // entries.
        if (diffList.Count == 0)
        {
            emptyGraphText.gameObject.SetActive(true);
            emptyGraphText.text = "No Moves are made in this game.";
            return;
        }

        int totalLineView = lineList.Count;
        int totalLineData = diffList.Count;
        int total = totalLineView < totalLineData ? totalLineView : totalLineData;

        // Points are spaced evenly without room for label widths. For example, width 1000 and 9
        // points give xGap=100 and a first x of -400.
        float xGap = panelSize.sizeDelta.x / (totalLineData + 1);
        float xPos = xGap - (panelSize.sizeDelta.x * 0.5f);
        float dist = topEnd - bottomEnd;
        float unit = dist / (maxValue - minValue);
        if (float.IsInfinity(unit) || float.IsNaN(unit))
        {
            unit = 0;
        }
        Vector2 lastCoord = new Vector2(xPos, unit * (diffList[0] - minValue) + bottomEnd);

        // At most 6 labels are shown: a label goes on each point where (i-2)%gap is 0. With 20
        // points, gap is 3, so points 2, 5, 8 and so on are labelled. With gap 1, every point is
        // labelled, because C# gives -2%1 == 0. Each label shows the move number i+2 above the
        // formatted time.
        int maxTxt = 6;
        int showText = totalLineData < maxTxt ? totalLineData : maxTxt;
        int gap = totalLineData / showText;
        int columnNameIndex = 0;
        for (int i = 0; i < total; i++)
        {
            bool showMove = false;
            if ((i - 2) % gap == 0)
            {
                showMove = true;
                setupMoveColumn(string.Concat((i + 2).ToString(), "\n", Utilities.GetTimeDisplayInMinsAndSecs(diffList[i], false)), columnNameIndex++, xPos);
            }

            Vector2 currentCoord = new Vector2(xPos, unit * (diffList[i] - minValue) + bottomEnd);
            lineList[i].SetData("", lastCoord, currentCoord, Color.green, showMove);

            xPos += xGap;
            lastCoord = currentCoord;
        }

        for (int i = totalLineView; i < totalLineData; i++)
        {
            Vector2 currentCoord = new Vector2(xPos, unit * (diffList[i] - minValue) + bottomEnd);
            
            bool showMove = false;
            if ((i - 2) % gap == 0)
            {
                showMove = true;
                setupMoveColumn(string.Concat((i + 2).ToString(), "\n", Utilities.GetTimeDisplayInMinsAndSecs(diffList[i], false)), columnNameIndex++, xPos);
            }

            Line newLine = Instantiate(line);
            newLine.transform.SetParent(line.transform.parent, false);
            newLine.SetData("", lastCoord, currentCoord, Color.green, showMove);

            xPos += xGap;
            lastCoord = currentCoord;
            lineList.Add(newLine);
        }
    }

    /// <summary>
    /// Fills the label slot at columnIndex, or clones the template label when the pool has no slot
    /// at that index.
    /// </summary>
    private void setupMoveColumn(string columnName, int columnIndex, float xPos)
    {
        if (columnIndex < columnNameList.Count)
        {
            columnNameList[columnIndex].text = columnName;
            columnNameList[columnIndex].color = Color.black;
            ViewUtils.SetXPos(columnNameList[columnIndex].transform, xPos);
        }
        else
        {
            Text newColumName = Instantiate(this.columnName);
            newColumName.transform.SetParent(this.columnName.transform.parent, false);
            newColumName.text = columnName;
            newColumName.color = Color.black;
            columnNameList.Add(newColumName);
            ViewUtils.SetXPos(newColumName.transform, xPos);
        }
    }

    /// <summary>
    /// Lines are hidden, but labels are only blanked, so unused labels stay active with empty text
    /// wherever they were last placed.
    /// </summary>
    private void clearAll()
    {
        int totalLineData = lineList.Count;
        for (int i = 0; i < totalLineData; i++)
        {
            lineList[i].gameObject.SetActive(false);
        }

        int totalColumnData = columnNameList.Count;
        for (int i = 0; i < totalColumnData; i++)
        {
            columnNameList[i].text = "";
        }
        emptyGraphText.gameObject.SetActive(false);
    }
}
