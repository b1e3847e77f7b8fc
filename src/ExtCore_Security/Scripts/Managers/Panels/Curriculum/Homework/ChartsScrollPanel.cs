/*
 * Draws homework statistics as a scrolling list of charts: progress ratings become line charts,
 * and time taken or play counts become bar charts. The caller sets CurrentGraphType, then calls
 * SetChart, which sends the data to the line or bar builder. Both builders share chartList as a
 * pool: they hide every saved chart first, reuse saved charts in order, and ask PrefabHandler for
 * new ones only when more are needed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Messages;
using CommonLib;

public class ChartsScrollPanel : MonoBehaviour {
	#pragma warning disable 649
	[SerializeField]
	private Transform listHolder;
	[SerializeField]
	private ScrollRect scroll;
	[SerializeField]
	private Text emptyMessage;
	[SerializeField]
	private GameObject emptyListHolder;
	#pragma warning restore 649
    
    public enum GraphType {
		TimeTaken,
		RatingProgress,
		PlayCount
	}
    
    /// <summary>
    /// Pool shared by both chart kinds; entries are reused across SetChart calls and never removed.
    /// </summary>
    private List<BaseChart> chartList = new List<BaseChart>();
	private GraphType currentGraphType;

    /// <summary>
    /// Write-only; it must be set before SetChart, since both the builder choice and the bar
    /// charts' IsTimeTaken flag read it.
    /// </summary>
    public GraphType CurrentGraphType { set { currentGraphType = value; } }
    
	public void SetChart (List<HomeworkDataRange> homeworkDataRangeList, Dictionary<string, HomeworkStatisticsItemDetails> statisticsItemDetails, CommonUtils.GenericCallbackWithData graphClickCallback) {
		if (currentGraphType == GraphType.RatingProgress) {
			setLineChart (homeworkDataRangeList, statisticsItemDetails);
		} else {
			setBarChart (homeworkDataRangeList, statisticsItemDetails, graphClickCallback);
		}
	}

	private void setLineChart (List<HomeworkDataRange> homeworkDataRangeList, Dictionary<string, HomeworkStatisticsItemDetails> statisticsItemDetails) {
		int totalCharts = statisticsItemDetails.Count;
		int totalGraphValues = homeworkDataRangeList.Count;
		int totalSaved = chartList.Count;

		for (int j = 0; j < totalSaved; j++) {
			chartList [j].gameObject.SetActive (false);
		}

		//Getting data split into at most 7 points
		int duration = totalGraphValues / 7 + (totalGraphValues % 7 > 0 ? 1 : 0);

		int savedListIterator = 0;
		// One line chart is built per details entry whose hasRating is set; entries without a
		// rating get no chart.
		if (statisticsItemDetails != null) {
			foreach (KeyValuePair<string, HomeworkStatisticsItemDetails> pair in statisticsItemDetails) {
				//Checking if this type has rating
				HomeworkStatisticsItemDetails current = pair.Value;
				if (current.hasRating) {
					List<string> horizontalDayValues = new List<string> ();
					List<int> horizontalDateValues = new List<int> ();
					List<int> ratingsList = new List<int> ();

					int maxValue = 0, minValue = int.MaxValue;
					//Adding the first value
					HomeworkStatisticsItem itemStat = getHomeworkStatisticsItem (homeworkDataRangeList [0], current.type);
					maxValue = itemStat.rating > maxValue ? itemStat.rating : maxValue;
					minValue = itemStat.rating < minValue ? itemStat.rating : minValue;
					horizontalDayValues.Add (homeworkDataRangeList [0].startDate);
					horizontalDateValues.Add (homeworkDataRangeList [0].startDateDiff);
					ratingsList.Add (getHomeworkStatisticsItem (homeworkDataRangeList [0], current.type).rating);

					for (int i = 0; i < totalGraphValues; i += duration) {
						// Samples the last range of each bucket, clamped to the list end: with 10
						// ranges and duration 2 it reads indices 1, 3, 5, 7, 9.
						HomeworkDataRange dataRange = homeworkDataRangeList [((i + duration) > totalGraphValues ? totalGraphValues : (i + duration)) - 1];
						itemStat = getHomeworkStatisticsItem (dataRange, current.type);
						maxValue = itemStat.rating > maxValue ? itemStat.rating : maxValue;
						minValue = itemStat.rating < minValue ? itemStat.rating : minValue;
					}

					for (int i = 0; i < totalGraphValues; i += duration) {
						HomeworkDataRange dataRange = homeworkDataRangeList [((i + duration) > totalGraphValues ? totalGraphValues : (i + duration)) - 1];
						horizontalDayValues.Add (dataRange.endDate);
						horizontalDateValues.Add (dataRange.endDateDiff);
						ratingsList.Add (getHomeworkStatisticsItem (dataRange, current.type).rating);
					}

					LineChart currentChart;
					// Saved charts are taken in order and cast to LineChart; only once they run
					// out are new prefabs made and pooled.
					if (savedListIterator < totalSaved) {
						currentChart = (LineChart) chartList [savedListIterator++];
					} else {
						currentChart = PrefabHandler.Instance.getNewPrefab<LineChart> (listHolder, true);
						chartList.Add (currentChart);
					}
					currentChart.SetData (ratingsList, minValue, maxValue, horizontalDayValues, horizontalDateValues, current, null);
				}
			}
		}
	}

	/// <summary>
	/// Linear search that returns the first item whose type matches, or null when there is none.
	/// </summary>
	private HomeworkStatisticsItem getHomeworkStatisticsItem (HomeworkDataRange dataRange, int type) {
		int totalArrayItems = dataRange.dataList.Count;
		for (int i = 0; i < totalArrayItems; i++) {
			if (dataRange.dataList [i].type == type) {
				return dataRange.dataList [i];
			}
		}
		return null;
	}

	private void setBarChart (List<HomeworkDataRange> homeworkDataRangeList, Dictionary<string, HomeworkStatisticsItemDetails> statisticsItemDetails, CommonUtils.GenericCallbackWithData graphClickCallback) {
		int totalCharts = homeworkDataRangeList.Count;
		int totalSaved = chartList.Count;

		for (int j = 0; j < totalSaved; j++) {
			chartList [j].gameObject.SetActive (false);
		}

		// One bar chart per data range; the first min(saved, ranges) charts are refilled in place.
		int smaller = totalSaved < totalCharts ? totalSaved : totalCharts;
		for (int i = 0; i < smaller; i++) {
			chartList [i].SetData (homeworkDataRangeList [i], statisticsItemDetails, graphClickCallback);
		}

		// Asks for only the missing charts, e.g. 3 saved and 5 ranges give 2 new ones, filled from
		// ranges 3 and 4 by the i + totalSaved offset.
		List<BarChart> barChartList = PrefabHandler.Instance.getPrefabList<BarChart> (totalCharts - totalSaved, listHolder, true);
		int listLength = barChartList.Count;
		for (int i = 0; i < listLength; i++) {
			chartList.Add (barChartList [i]);
			barChartList [i].IsTimeTaken = currentGraphType == GraphType.TimeTaken;
			barChartList [i].SetData (homeworkDataRangeList [i + totalSaved], statisticsItemDetails, graphClickCallback);
		}
	}
}
