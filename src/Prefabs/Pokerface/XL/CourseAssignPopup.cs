/*
 * Sets up a popup that shares course questions, files or folders with chat groups, or sends
 * questions as timed coaching tasks to selected students at an online coaching table. One of the
 * two SetData overloads must run first. The question-list overload collects question IDs, builds
 * the selected-questions text and preselects groups. The node overload shows the settings panel
 * for a single file or folder. Toggling a group row in batchesList sends an assign or unassign
 * request built from the stored fileID, fileType, folderPath and question IDs, and keeps
 * selectedGroupList in step. In coaching mode, player row changes drive the select-all mark, and
 * OnAssignClick turns the questions into coaching tasks for the chosen students.
 */
using CommonLib;
using static CommonLib.CommonUtils;
using Messages;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CourseAssignPopup : BasePopup
{
    [SerializeField] private CourseFolderSettings settingsPanel;
    [SerializeField] private Transform groupHolder;
    [SerializeField] private RectTransform listGroupBase;
    [SerializeField] private GameObject selectedQuestionsHolder;
    [SerializeField] private TextMeshProUGUI selectedQuestionsText;

    [SerializeField] private GameObject bottomBar;
    [SerializeField] private GameObject rightMark, halfSelectionMark;

    [SerializeField] private BatchesScrollList batchesList;
    [SerializeField] private GameObject timeToSolveHolder;
    [SerializeField] private HorizontalButtonScroller timeToSolveScoller;

    private FileStructureNode nodeData;
    /// <summary>
    /// Group IDs shown as selected in the group list. The question overload seeds it from every
    /// question's shared groups, so a group shared by several questions appears once per question.
    /// </summary>
    private List<long> selectedGroupList = new List<long>();
    /// <summary>
    /// Sent as idList in every assign and unassign request. It stays empty after the node overload
    /// clears it.
    /// </summary>
    private List<long> questionIDList = new List<long>();
    private GenericCallback deleteCallback;
    private GenericCallbackWithData assignCallback, unassignCallback;
    private List<PGNLinkData> courseQuestionList;
    private long fileID;
    private int fileType;
    /// <summary>
    /// Set only when a folder node is given. The question overload leaves whatever value it already
    /// had.
    /// </summary>
    private string folderPath = "";
    private bool isLoadingFromPGNFile;

    public void SetData(FileStructureNode courseFile, bool isLoadingFromPGN, List<PGNLinkData> courseQuestionList, GenericCallbackWithData assignCallback = null, GenericCallbackWithData unassignCallback = null)
    {
        // Both lists are cleared first so a reused popup does not carry IDs over from an earlier
        // call.
        questionIDList.Clear();
        selectedGroupList.Clear();
        this.assignCallback = assignCallback;
        this.unassignCallback = unassignCallback;
        this.isLoadingFromPGNFile = isLoadingFromPGN;
        string questionList = "<b>Selected Questions :</b>";
        if (courseQuestionList != null)
        {
            foreach (var courseQuestion in courseQuestionList)
            {
                questionIDList.Add(courseQuestion.QuestionID);
                // For example, a question with Index 3 and title "Mate in two" appends the line
                // "3: Mate in two" under the bold heading.
                questionList += "\n" + courseQuestion.Index.ToString() + ": " + courseQuestion.QuestionTitle;
                for (int j = 0; j < courseQuestion.SharedGroups.Count; j++)
                {
                    selectedGroupList.Add(courseQuestion.SharedGroups[j]);
                }
            }
        }
        this.courseQuestionList = courseQuestionList;
        // With no course file, fileID is 0, and requests then carry 0 as the file ID.
        fileID = courseFile != null ? courseFile.fileID : 0;
        fileType = (int)MessageDataConstants.DBFileType.Question;
        selectedQuestionsHolder.SetActive(true);
        settingsPanel.gameObject.SetActive(false);
        selectedQuestionsText.text = questionList;

        batchesList.Initialize();
        // At an online coaching table, the group list is replaced by a student list with a bottom
        // bar and a time picker. The list area's offsets are moved so that it fits between them.
        if (BaseController.Instance is GameTableController && GameTableController.Instance.IsOnlineCoaching)
        {
            bottomBar.SetActive(true);
            timeToSolveHolder.SetActive(true);
            listGroupBase.offsetMin = new Vector2(listGroupBase.offsetMin.x, 110);
            listGroupBase.offsetMax = new Vector2(listGroupBase.offsetMax.x, -400);
            refreshCoachingPlayers();

            // Choices are minutes; OnAssignClick converts the selected one to seconds, and "10"
            // starts selected.
            List<string> timeList = new List<string>() { "1", "2", "3", "5", "10", "15", "20", "30", "45", "60" };
            timeToSolveScoller.SetupButtonList(timeList);
            timeToSolveScoller.SelectButton("10", true);
        }
        else
        {
            bottomBar.SetActive(false);
            timeToSolveHolder.SetActive(false);
            listGroupBase.offsetMin = new Vector2(listGroupBase.offsetMin.x, 10);
            listGroupBase.offsetMax = new Vector2(listGroupBase.offsetMax.x, -260);
            refreshGroups();
        }
    }

    /// <summary>
    /// Settings mode for a single file or folder node. The node itself carries the shared groups,
    /// so no question IDs are kept.
    /// </summary>
    public void SetData(FileStructureNode node, bool isLoadingFromPGN, GenericCallbackWithData renameCallback, GenericCallback deleteCallback)
    {
        nodeData = node;
        isLoadingFromPGNFile = isLoadingFromPGN;
        // Folders are identified by path and files by ID. The other field keeps its earlier value.
        if (node.fileType == (int)MessageDataConstants.DBFileType.Folder)
        {
            folderPath = node.path;
        }
        else
        {
            fileID = node.fileID;
        }
        courseQuestionList = null;
        questionIDList.Clear();
        selectedGroupList.Clear();
        fileType = node.fileType;
        this.deleteCallback = deleteCallback;
        selectedQuestionsHolder.SetActive(false);
        settingsPanel.gameObject.SetActive(true);
        // The settings panel gets hidePopup to close and onDeleteCallback, so a delete from the
        // panel both runs the caller's callback and closes this popup.
        settingsPanel.SetData(nodeData, renameCallback, hidePopup, onDeleteCallback);
        listGroupBase.offsetMin = new Vector2(listGroupBase.offsetMin.x, 10);
        bottomBar.SetActive(false);

        batchesList.Initialize();
        refreshGroups();
    }

    private void refreshGroups()
    {
        batchesList.RefreshView(selectedGroupList, false, GroupSelectionRow.OnlineCheckboxDisplay.CHECKBOX, "", onGroupSelection);
    }

    private void refreshCoachingPlayers()
    {
        batchesList.RefreshCoachingPlayers("", onPlayerSelection);
    }

    /// <summary>
    /// Drives a three-state select-all mark. For example, 3 of 5 rows selected shows the half mark,
    /// 5 of 5 shows the right mark, and 0 shows neither.
    /// </summary>
    private void onPlayerSelection(object selectedPlayer)
    {
        int selectedPlayerCount = batchesList.GetSelectedRowList.Count;
        bool hasSelectedPlayers = selectedPlayerCount > 0;
        bool hasUnselectedPlayers = batchesList.GetAllRowsList.Count > selectedPlayerCount;

        if(hasSelectedPlayers && hasUnselectedPlayers)
        {
            rightMark.SetActive(false);
            halfSelectionMark.SetActive(true);
        }
        else if(hasSelectedPlayers)
        {
            rightMark.SetActive(true);
            halfSelectionMark.SetActive(false);
        }
        else
        {
            rightMark.SetActive(false);
            halfSelectionMark.SetActive(false);
        }
    }

    public void OnAssignClick()
    {
        AudioObject.Instance.PlayButtonClick();

        List<long> selectedPlayer = batchesList.GetSelectedPlayers;
        // Without at least one selected student, an information popup is shown and nothing is
        // sent.
        if (selectedPlayer.Count <= 0)
        {
            InformationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
            popup.SetMessage("No Students", "Please select at least one student to assign the question.", "Okay");
            popup.showPopup();
            return;
        }

        List<CoachingTaskMessage> coachingTaskList = new List<CoachingTaskMessage>();

        // In the node overload courseQuestionList is null, so the message goes out with an empty
        // task list.
        if (courseQuestionList != null)
        {
            string timeInMin = timeToSolveScoller.GetSelectedItem;

            // Converts minutes to seconds: "10" gives 600. An empty selection falls back to 2
            // minutes, giving 120 seconds.
            int coachingTime = ((timeInMin.Length > 0 ? int.Parse(timeInMin) : 2) * 60);

            foreach (var courseQuestion in courseQuestionList)
            {
                var coachingTask = courseQuestion.GetCoachingTaskMessage();
                coachingTask.taskID = 0;
                // Every task gets the same list instance of selected students and the same solve
                // time.
                coachingTask.assignedUsers = selectedPlayer;
                coachingTask.idealTimeToSolve = coachingTime;
                coachingTaskList.Add(coachingTask);
            }
        }

        // While a task is running, the new tasks are appended to the current coaching session;
        // otherwise they are sent as a fresh assignment.
        if (GameTableController.Instance.IsTaskRunning)
        {
            MessageHandler.Instance.SendMessage(new AppendCoachingTask
            {
                coachingID = GameTableController.Instance.CoachingID,
                taskList = coachingTaskList,
                isLoadingFromPGN = isLoadingFromPGNFile
            }, tryAndResend: true, timeout: 1f);
        }
        else
        {
            MessageHandler.Instance.SendMessage(new AssignCoachingTask
            {
                coachingID = GameTableController.Instance.CoachingID,
                taskList = coachingTaskList,
                isLoadingFromPGN = isLoadingFromPGNFile
            }, tryAndResend: true, timeout: 1f);
        }

        // Closes every open popup, not only this one.
        PopupUtils.Instance.CloseAllPopups();
    }

    public void OnSelectAllClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // If the half mark is showing or no mark is on, everything is selected. Only when the full
        // right mark alone is on does a click deselect all.
        bool selectAll = halfSelectionMark.activeSelf || !rightMark.activeSelf;
        selectPlayers(selectAll);
    }

    private void selectPlayers(bool selectAll)
    {
        rightMark.SetActive(selectAll);
        halfSelectionMark.SetActive(false);

        batchesList.SelectPlayers(selectAll);
    }

    /// <summary>
    /// Decides whether a group starts selected. For a question list it is true only if every
    /// question shares the group, and it is also true for an empty list. For a node it checks the
    /// node's shared groups, and returns true when those are null.
    /// </summary>
    private bool selectGroupByDefault(long groupID, bool isQuestionList)
    {
        if (isQuestionList)
        {
            foreach (var courseQuestion in courseQuestionList)
            {
                if (!courseQuestion.SharedGroups.Contains(groupID))
                {
                    return false;
                }
            }
        }
        else if (nodeData.sharedGroups != null)
        {
            return nodeData.sharedGroups.Contains(groupID);
        }
        return true;
    }

    private void onGroupSelection(object selectedGroup)
    {
        // Row callbacks pass a GroupSelectionRowData whose IsSelected already reflects the new
        // checkbox state.
        GroupSelectionRowData selectedGroupData = (GroupSelectionRowData)selectedGroup;
        BaseMessage assignMessage;
        if (selectedGroupData.IsSelected)
        {
            assignMessage = new AssignCourseQuestionRequest
            {
                fileID = fileID,
                fileType = fileType,
                folderPath = folderPath,
                idList = questionIDList,
                selectedGroupId = selectedGroupData.chatGroup.groupId
            };
            // Guarded so that repeated selections do not add the same group twice.
            if (!selectedGroupList.Contains(selectedGroupData.chatGroup.groupId))
            {
                selectedGroupList.Add(selectedGroupData.chatGroup.groupId);
            }
            assignCallback?.Invoke(selectedGroupData.chatGroup.groupId);
        }
        else
        {
            assignMessage = new UnassignCourseQuestionRequest
            {
                fileID = fileID,
                fileType = fileType,
                folderPath = folderPath,
                idList = questionIDList,
                selectedGroupId = selectedGroupData.chatGroup.groupId
            };
            if (selectedGroupList.Contains(selectedGroupData.chatGroup.groupId))
            {
                selectedGroupList.Remove(selectedGroupData.chatGroup.groupId);
            }
            unassignCallback?.Invoke(selectedGroupData.chatGroup.groupId);
        }
        // A single send covers both branches, with resend enabled and a one-second timeout.
        MessageHandler.Instance.SendMessage(assignMessage, tryAndResend: true, timeout: 1f);
    }

    /// <summary>
    /// Runs the caller's delete callback before closing, so the caller sees the deletion while the
    /// popup still exists.
    /// </summary>
    private void onDeleteCallback()
    {
        deleteCallback?.Invoke();
        hidePopup();
    }
}
