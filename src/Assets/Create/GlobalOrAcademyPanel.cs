/*
 * Shows a player's game statistics from a profile response and switches between its academy and
 * global lists. SetData stores the response and the full-details callback, then starts on the
 * academy view. The two tab handlers redraw the panel with the chosen list. Each redraw totals
 * wins, losses and draws over all game formats and puts each format's current rating on its own
 * line.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class GlobalOrAcademyPanel : MonoBehaviour
{
    [SerializeField] private GameObject academySelectedImage, globalSelectedImage;
    [SerializeField] private Text totalPlayed, totalWin, totalLose, totalDraw;
    [SerializeField] private Text ratingsText;

    private ProfileInfoResponse profileResponse;
    private CommonUtils.GenericCallbackWithData showFullDetailsCallback;

    public void SetData(ProfileInfoResponse profileResponse, CommonUtils.GenericCallbackWithData showFullDetailsCallback)
    {
        this.profileResponse = profileResponse;
        this.showFullDetailsCallback = showFullDetailsCallback;
        showStatistics(true);
    }

    public int GetDisplayCount
    {
        // Counts only the academy statistics entries, giving zero before SetData or when that list
        // is missing.
        get { return profileResponse != null && profileResponse.academyStatistics != null ? profileResponse.academyStatistics.Count : 0; }
    }

    public void OnAcademyClick()
    {
        AudioObject.Instance.PlayButtonClick();
        showStatistics(true);
    }

    public void OnGlobalClick()
    {
        AudioObject.Instance.PlayButtonClick();
        showStatistics(false);
    }

    public void OnShowFullDetailsClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // The callback is passed true; nothing happens when none was given.
        showFullDetailsCallback?.Invoke(true);
    }

    private void showStatistics(bool isAcademy)
    {
        academySelectedImage.SetActive(isAcademy);
        globalSelectedImage.SetActive(!isAcademy);
        // A missing list is treated as empty, which shows zero totals and no ratings.
        List<GameFormatStatistics> statisticsList = (isAcademy ? profileResponse.academyStatistics : profileResponse.globalStatistics) ?? new List<GameFormatStatistics>();
        ABFeatures features = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();
        int won = 0, lost = 0, drawn = 0;
        string ratings = "";
        foreach (GameFormatStatistics statistics in statisticsList)
        {
            WinRatioStatistics winRatio = statistics.winRatio;
            // Wins add the ww and wb counts of each format, losses lw and lb, draws dw and db; the
            // played total is the sum of all three.
            won += winRatio.ww + winRatio.wb;
            lost += winRatio.lw + winRatio.lb;
            drawn += winRatio.dw + winRatio.db;
            // gameFormat is 1-based against the feature list: format 2 takes the second name,
            // while 0, a value past the list or absent features fall back to the number itself.
            int formatIndex = winRatio.gameFormat - 1;
            string formatName = features != null && features.gameFormatList != null && formatIndex >= 0 && formatIndex < features.gameFormatList.Count
                ? features.gameFormatList[formatIndex] : winRatio.gameFormat.ToString();
            ratings += (ratings.Length > 0 ? "\n" : "") + formatName + ": " + statistics.currentRating;
        }
        totalPlayed.text = (won + lost + drawn).ToString();
        totalWin.text = won.ToString();
        totalLose.text = lost.ToString();
        totalDraw.text = drawn.ToString();
        ratingsText.text = ratings;
    }
}
