/*
 * Works out the row height of a PGN link entry in a dynamic scroll list, storing it in the
 * inherited itemSize. The shared controller's window modes and a locally stored panel flag choose
 * between the two heights.
 */
using CommonLib;
using Messages;
using Mosframe;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PGNScrollLinkData : DynamicScrollViewData
{
    public const int BIG_PANEL_HEIGHT = 320;
    public const int SMALL_PANEL_HEIGHT = 230;
    public PGNLinkData pgnLinkData { get; set; }
    public CommonUtils.GenericCallback selectCallback { get; set; }
    public bool isCourseList { get; set; }
    public CommonUtils.GenericCallbackWithData assignClickCallback { get; set; }

    public override void SetItemSize()
    {
        // False in puzzle-creator mode; otherwise true for course lists or entries with a question
        // type. When isCourseList is false and not in puzzle-creator mode, pgnLinkData is
        // dereferenced, so it must be set.
        bool showSmallerSize = (!(BaseController.Instance is GameTableController) || !GameTableController.Instance.IsPuzzleCreator) && (isCourseList || (pgnLinkData.QuestionType != MessageDataConstants.CourseQuestionType.None));

        bool isCourseWindow = BaseController.Instance is GameTableController && GameTableController.Instance.IsCourseWindow;

        bool isOnlineCoaching = BaseController.Instance is GameTableController && GameTableController.Instance.IsOnlineCoaching;

        bool isAssignPanelOpened = isOnlineCoaching && LocalStorageUtils.getBooleanValue("AssigningTaskPanel");


        if (showSmallerSize && (isCourseWindow || isOnlineCoaching))
        {
            // Only online coaching with the assign-task panel flag set gets 230; a course window
            // always gets 320.
            itemSize = (isCourseWindow || (isOnlineCoaching && !isAssignPanelOpened)) ? BIG_PANEL_HEIGHT : SMALL_PANEL_HEIGHT;
        }
        else
        {
            itemSize = BIG_PANEL_HEIGHT;
        }
    }
}
