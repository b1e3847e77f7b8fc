/*
 * Shows a paged, selectable list of chess games and course questions in a popup. The entries come
 * from a local .pgn file or from server data: a course question list or a set of coaching tasks.
 * Each loading coroutine refills dataList and totalData and resets the page to the first range.
 * setSelectedRange then passes a slice of the list to the scroll panel, and setSelectionMark
 * derives the select-all mark from each entry's IsSelected flag. Button visibility depends on the
 * mode. Actions gather the selected entries and either send messages or open secondary popups, and
 * response handlers later update dataList to match. storedFile and isLoadingCoachingData record
 * where the current list came from and decide when it is cleared.
 */
using CommonLib;
using Messages;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class PGNListPopup : BasePopup
{
    [SerializeField]
    private Transform warsListHolder;

    [SerializeField]
    private Text rangeText;

    [SerializeField]
    private GameObject rangeButton;

    [SerializeField]
    private GameObject rangeBackground;

    [SerializeField]
    private InputField searchField;

    [SerializeField]
    private GameObject selectAllButton;
    [SerializeField]
    private Text selectAllText;
    [SerializeField]
    private GameObject rightMark;
    [SerializeField]
    private GameObject halfSelectionMark;

    [SerializeField]
    private GameObject loadButton;
    [SerializeField]
    private GameObject shareButton;
    [SerializeField]
    private GameObject saveButton;
    [SerializeField]
    private GameObject newQuestionButton;
    [SerializeField]
    private GameObject deleteButton;
    [SerializeField]
    private GameObject endButton;

    /// <summary>
    /// Created once in Awake; every display, search and selection change goes through this panel.
    /// </summary>
    private WarsScrollPanel uploadedWarsList;
    /// <summary>
    /// Every accepted entry, in load order; rangeMin and rangeMax are 1-based inclusive positions
    /// into this list.
    /// </summary>
    private List<PGNLinkData> dataList = new List<PGNLinkData>();
    /// <summary>
    /// Non-null only while a server course file is shown; hidePopup clears the list only in that
    /// case, and delete and new-question use its file.
    /// </summary>
    private FileStructureNode storedFile;

    /// <summary>
    /// Page size. With 120 entries the pages are 1-50, 51-100 and 101-120.
    /// </summary>
    private const int RANGE = 50;
    private int rangeMin = 1;
    private int rangeMax = 50;
    /// <summary>
    /// Number of accepted entries; the loaders and the delete handler keep it equal to
    /// dataList.Count, and page arithmetic depends on that.
    /// </summary>
    private int totalData;
    /// <summary>
    /// True when dataList holds server questions rather than raw PGN games; CheckForData compares
    /// it with the requested mode to decide whether to reload, refresh or reuse the list.
    /// </summary>
    private bool isLoadingCoachingData;
    /// <summary>
    /// Set by the CourseAssignPopup callbacks, read once by AssignUnassignResponse and reset to 0
    /// there.
    /// </summary>
    private long assignGroupID;
    private long unassignGroupID;
    /// <summary>
    /// The entries the open assign popup works on; the response handler updates these entries, and
    /// the popup's close callback empties the list.
    /// </summary>
    private List<PGNLinkData> selectedQuestionsToAssignUnassign = new List<PGNLinkData>();



    /// <summary>
    /// Builds the list panel in uploaded-wars mode before any data arrives, so that later calls can
    /// assume uploadedWarsList exists.
    /// </summary>
    protected override void Awake()
    {
        uploadedWarsList = PrefabHandler.Instance.getNewPrefab<WarsScrollPanel>(warsListHolder.transform, true);
        uploadedWarsList.SetPanelType(Messages.MessageDataConstants.WarsListType.UploadedWars);
        uploadedWarsList.FlipArrow();
        base.Awake();
    }

    public void OnSearchInput(string searchString)
    {
        // Lowercases the query before passing it to the panel, which receives only the lowered
        // text.
        searchString = searchString.ToLower();
        uploadedWarsList.OnSearchInput(searchString);
    }

    /// <summary>
    /// Prepares the popup for local PGN mode (isCourseQuestionList false) or for reopening a course
    /// list. An empty list opens the file dialog. If the mode has changed, the existing list is
    /// redrawn in the new mode. Otherwise the current page is redrawn.
    /// </summary>
    public void CheckForData(bool isForNewFile, bool isCourseQuestionList)
    {
        bool isOnlineCoaching = BaseController.Instance is GameTableController && GameTableController.Instance.IsOnlineCoaching;
        deleteButton.SetActive(false);
        endButton.SetActive(false);
        loadButton.SetActive(true);
        shareButton.SetActive(isOnlineCoaching);
        saveButton.SetActive(isCourseQuestionList);
        selectAllButton.SetActive(isCourseQuestionList || (isOnlineCoaching && GameTableController.Instance.IsCoachingTask));

        storedFile = null;
        newQuestionButton.SetActive(false);

        // Leaving server-question mode for PGN mode drops the server entries, so the empty-list
        // branch below opens the file dialog.
        if (isLoadingCoachingData && !isCourseQuestionList)
        {
            ClearData();
        }
        if(dataList.Count <= 0)
        {
            rangeText.text = "";
            LoadPGN(false);
        }
        else if(isLoadingCoachingData != isCourseQuestionList)
        {
            uploadedWarsList.RefreshListView(isCourseQuestionList, searchField.text);
        }
        else
        {
            setSelectedRange();
        }
        // Stored after the branches, because those branches compare the previous mode with the
        // requested one.
        isLoadingCoachingData = isCourseQuestionList;
    }

    public void LoadPGN(bool playSound = true)
    {
        if (playSound)
            AudioObject.Instance.PlayButtonClick();

		// The chosen path, or an empty string, arrives in OnOpenFileSelected.
		UtilsLayer.Instance.ShowLoadFileDialog("Load PGN File", "PGN Files", new string[] { "pgn" }, OnOpenFileSelected);
    }

    void OnOpenFileSelected(object path)
    {
        string loadPath = path.ToString();
        // An empty path means nothing was chosen; the popup closes only if no earlier list exists,
        // so a cancel keeps the current games.
        if (loadPath.Length > 0)
        {
            int start, length;
            // The header is the file name without its folder or its last four characters. For
            // example, "/games/open.pgn" gives start 7 and length 15 - 4 - 7 = 4, which yields
            // "open".
            start = loadPath.LastIndexOf('/') + 1;
            length = loadPath.Length - 4 - start;
            rangeText.text = "Loading PGN Data";
            HeaderText = (loadPath.Substring(start, length));
            StartCoroutine(SetupPGNData(path != null ? path.ToString() : "", 0, 0));
        }
        else
        {
            if (dataList.Count <= 0)
                hidePopup();
        }
    }

    /// <summary>
    /// Parses a PGN file as a coroutine, yielding once per game so the busy cursor can keep drawing
    /// while a large file is processed.
    /// </summary>
    IEnumerator SetupPGNData(string loadPath, long pgnID, long fileID)
    {
        PopupLayer.Instance.ShowBusyCursor(0f, 0);
        // The first yield lets the busy cursor appear before the file is read.
        yield return null;

        FileInfo fileInfo = new FileInfo(loadPath);
        string allText = Utilities.ReadFileAsString(loadPath);
        dataList.Clear();
        // Each "[Event " tag starts a new game; RemoveEmptyEntries drops the empty fragment that
        // appears before a leading tag.
        string[] eventFragments = allText.Split(new string[] { "[Event " }, StringSplitOptions.RemoveEmptyEntries);
        int totalEvents = eventFragments.Length;
        totalData = 0;

        for (int i = 0; i < totalEvents; i++)
        {
            // Splitting removes the "[Event " delimiter from each fragment, so it must be re-added;
            // otherwise, the PGNData will throw raw data parse exceptions.
            PGNLinkData data = new PGNLinkData();
            yield return null;
            // The last argument is the file name cut at its last dot.
            data.SetData("[Event " + eventFragments[i], pgnID, fileID, fileInfo.Name.Substring(0, fileInfo.Name.LastIndexOf(".")));
            //#Manually set IsSelected for all questions when Loading.                        
            data.IsSelected = true;
            // Coaching
            bool isQuestionVisible = ((data.QuestionType != MessageDataConstants.CourseQuestionType.None && data.QuestionType != MessageDataConstants.CourseQuestionType.Video)
                || !(BaseController.Instance is GameTableController && GameTableController.Instance.IsOnlineCoaching));
            // A game is kept when HasData is true or when the board field of its FEN (the text
            // before the first space) differs from the standard starting board, as in a position
            // set up for a puzzle. In online coaching, the game must also have a question type
            // other than None or Video.
            if ((data.HasData ||
				data.FEN.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries)[0] !=
				"rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -".Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries)[0])
                && isQuestionVisible)
            {
                totalData++;
                dataList.Add(data);
                data.SetupMoves(PGNLinkData.LoadedDataTypeEnum.LoadingRawPGN);
            }
        }
        // Returns to the first page. With 30 games rangeMax becomes 30, and with 0 games it
        // becomes 0, which produces an empty slice.
        rangeMin = 1;
        rangeMax = RANGE < totalData ? RANGE : totalData;
        yield return null;
        setSelectedRange();
        setSelectionMark();
        PopupLayer.Instance.HideBusyCursor(0);
    }

    /// <summary>
    /// Switches the popup to a server course file: loading and saving are hidden, and delete and
    /// new-question appear only outside online coaching.
    /// </summary>
    public void OnCourseQuestionListResponse(CoachCourseQuestionListResponse listResponse)
    {
        endButton.SetActive(false);
        bool isOnlineCoaching = BaseController.Instance is GameTableController && GameTableController.Instance.IsOnlineCoaching;
        isLoadingCoachingData = true;
        loadButton.SetActive(false);
        saveButton.SetActive(false);
        deleteButton.SetActive(!isOnlineCoaching);
        // && binds before ||, so share appears in online coaching, or when the file path begins
        // with '0' and userType is above 1.
        shareButton.SetActive(isOnlineCoaching || listResponse.file.path[0] == '0' && PlayerInfo.Instance.userType > 1);

        // Stored so that hidePopup later clears these entries and so that new-question and delete
        // work on this file.
        storedFile = listResponse.file;
        HeaderText = storedFile.nodeName;
        newQuestionButton.SetActive(!isOnlineCoaching);
        selectAllButton.SetActive(true);
        StartCoroutine(LoadPGNGameList<CoachCourseQuestion>(listResponse.courseQuestionList));
    }

    /// <summary>
    /// Switches to editing coaching tasks, with delete and end shown; storedFile is left as it is.
    /// </summary>
    public void SetDataForTask(List<CoachingTaskMessage> coachingTaskList)
    {
		HeaderText = "Edit Questions";
        isLoadingCoachingData = true;
        loadButton.SetActive(false);
        shareButton.SetActive(false);
        saveButton.SetActive(false);
        newQuestionButton.SetActive(false);
        uploadedWarsList.DisableArrow = true;
        uploadedWarsList.DisableEmptyListHolder = false;
        deleteButton.SetActive(true);
        endButton.SetActive(true);
        StartCoroutine(LoadPGNGameList<CoachingTaskMessage>(coachingTaskList));
    }

    /// <summary>
    /// Rebuilds dataList from server questions, yielding every 25 items to spread the work over
    /// frames. Unlike raw PGN, only entries with HasData are kept, with no FEN fallback.
    /// </summary>
    IEnumerator LoadPGNGameList<T> (List<T> questionList) where T : BaseQuestion
    {
        PopupLayer.Instance.ShowBusyCursor(0f, 0);
        yield return null;
        dataList.Clear();
        totalData = 0;

        if (questionList != null)
        {
            for (int totalGames = questionList.Count, index = 0; index < totalGames; index++)
            {
                if (index % 25 == 0)
                    yield return null;

                bool isOnlineCoaching = BaseController.Instance is GameTableController && GameTableController.Instance.IsOnlineCoaching;
                PGNLinkData data = new PGNLinkData();
                data.SetData(questionList[index]);
                // In coaching-task mode entries start unselected; otherwise they start selected.
                data.IsSelected = !(BaseController.Instance is GameTableController && GameTableController.Instance.IsCoachingTask);
                // Coaching
                bool isQuestionVisible = ((data.QuestionType != MessageDataConstants.CourseQuestionType.None && data.QuestionType != MessageDataConstants.CourseQuestionType.Video)
                    || !isOnlineCoaching);
                if (data.HasData && isQuestionVisible)
                {
                    totalData++;
                    dataList.Add(data);                    
                    data.SetupMoves(PGNLinkData.LoadedDataTypeEnum.CourseQuestion);
                }
            }
        }
        rangeMin = 1;
        rangeMax = RANGE < totalData ? RANGE : totalData;
        yield return null;
        setSelectedRange();
        setSelectionMark();
        PopupLayer.Instance.HideBusyCursor(0);
    }

    /// <summary>
    /// Does nothing when all entries fit on one page.
    /// </summary>
    public void OnRangeChangeClick()
    {
        if (RANGE < totalData)
        {
            AudioObject.Instance.PlayButtonClick();

			string separator = " - ";
            List<string> rangeList = new List<string>();
            // Builds one label per page. For 120 entries: "1 - 50", "51 - 100", "101 - 120".
            for (int index = 0; index < totalData; index += RANGE)
            {
                int value = index + RANGE;
                if (value > totalData)
                    value = totalData;
                rangeList.Add((index + 1).ToString() + separator + value.ToString());
            }
            RangeSelectionPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<RangeSelectionPopup>(PopupLayer.Instance.Layer2, true);
            popup.SetData("Select Range", rangeMin.ToString() + separator + rangeMax.ToString(), rangeList, (selectedName, selectedIndex) =>
            {
                // Parses the chosen label back into its bounds; this depends on the same separator
                // used to build the labels.
                string[] strings = selectedName.Split(new string[] { separator }, StringSplitOptions.None);
                rangeMin = int.Parse(strings[0]);
                rangeMax = int.Parse(strings[1]);
                setSelectedRange();
            });
            popup.showPopup();
        }
    }

    /// <summary>
    /// Shows the current page. rangeMin 51 and rangeMax 100 give GetRange(50, 50). rangeMax must
    /// not exceed dataList.Count or GetRange throws.
    /// </summary>
    void setSelectedRange()
    {
		rangeText.text = rangeMin.ToString() + "-" + rangeMax.ToString() + " of " + totalData.ToString();
        int index = rangeMax - rangeMin + 1;
        List<PGNLinkData> list = dataList.GetRange(rangeMin - 1, index);
        // loadButton.activeSelf is passed as the local-PGN-mode flag; setSelectionMark and
        // onSingleQuestionAssignClick are passed as callbacks for the panel.
        uploadedWarsList.SetUploadedGameData(list, setSelectionMark, loadButton.activeSelf, isLoadingCoachingData, onSingleQuestionAssignClick, searchField.text);
    }

    public void OnSelectAllClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // A fully selected list is deselected; a half-selected or unselected list is selected.
        bool isSelected = !rightMark.activeSelf;
        uploadedWarsList.SelectAll(isSelected, searchField.text);

        // This applies to all of dataList, not just the visible page. In online coaching, None and
        // Video entries are always left unselected.
        for (int index = dataList.Count, i = 0; i < index; i++)
        {
            bool isOnlineCoaching = BaseController.Instance is GameTableController && GameTableController.Instance.IsOnlineCoaching;
            if (isOnlineCoaching && (dataList[i].QuestionType == MessageDataConstants.CourseQuestionType.None || dataList[i].QuestionType == MessageDataConstants.CourseQuestionType.Video))
                dataList[i].IsSelected = false;
            else
                dataList[i].IsSelected = isSelected;
        }
        halfSelectionMark.SetActive(false);
        rightMark.SetActive(isSelected);
    }
    
    /// <summary>
    /// Scans until it finds both a selected and an unselected entry. Finding both shows the half
    /// mark, only selected entries shows the full mark, and finding no selected entry (including an
    /// empty list) shows neither.
    /// </summary>
    void setSelectionMark()
    {
        bool isSelected = false;
        bool isNotSelected = false;
        for (int index = dataList.Count, i = 0; i < index; i++)
        {
            if (isSelected && isNotSelected)
            {
                break;
            }
            else
            {
                if(!isSelected && dataList[i].IsSelected)
                    isSelected = true;
                else if(!isNotSelected && !dataList[i].IsSelected)
                    isNotSelected = true;
            }
        }
        rightMark.SetActive(false);
        halfSelectionMark.SetActive(false);
        if (isSelected && isNotSelected)
            halfSelectionMark.SetActive(true);
        else if(isSelected)
            rightMark.SetActive(true);
    }

    public void OnNewQuestionClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.OpenCourseQuestionCreator(storedFile);
    }

    void onSingleQuestionAssignClick(object questionPrefab)
    {
        // Wraps the single clicked entry in a new list, so closing the assign popup later clears
        // only that list, not dataList.
        PGNLinkData data = (PGNLinkData)questionPrefab;
        List<PGNLinkData> list = new List<PGNLinkData>();
        list.Add(data);
        showAssignQuestionPopup(list);
    }

    /// <summary>
    /// Gathers the selected questions to assign. Entries of type None are games; they are always
    /// skipped, and any one of them changes the error text.
    /// </summary>
    public void OnShareClick()
    {
        AudioObject.Instance.PlayButtonClick();
        bool isGameFound = false;
        List<PGNLinkData> courseQuestionList = new List<PGNLinkData>();
        bool isOnlineCoaching = BaseController.Instance is GameTableController && GameTableController.Instance.IsOnlineCoaching;
        for (int index = 0; index < totalData; index++)
        {
            if (dataList[index].QuestionType == MessageDataConstants.CourseQuestionType.None)
            {
                isGameFound = true;
                continue;
            }
            if (dataList[index].IsSelected)
            {
                if (!isOnlineCoaching || ((dataList[index].QuestionType != MessageDataConstants.CourseQuestionType.None && dataList[index].QuestionType != MessageDataConstants.CourseQuestionType.Video)))
                    courseQuestionList.Add(dataList[index]);
            }
        }
        if(courseQuestionList.Count <= 0)
        {
			showErrorMessage(isGameFound ? "You cannot assign Games as Task." : "Select at least one question to Assign.", "No Questions Selected");
            return;
        }
        showAssignQuestionPopup(courseQuestionList);
    }

    private void showAssignQuestionPopup(List<PGNLinkData> courseQuestionList)
    {
        // Keeps a reference to the same list object, so the close callback's Clear empties this
        // list.
        selectedQuestionsToAssignUnassign = courseQuestionList;
        CourseAssignPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<CourseAssignPopup>(PopupLayer.Instance.Layer2, true);
        popup.SetData(storedFile, true, courseQuestionList, (assignID) =>
        {
            assignGroupID = (long)assignID;
        }, unassignID =>
        {
            unassignGroupID = (long)unassignID;
        });
        popup.showPopup();
        popup.PopupCloseCallback = () =>
        {
            selectedQuestionsToAssignUnassign.Clear();
        };
    }

    /// <summary>
    /// On success, adds the assigned group to each stored entry's SharedGroups if it is missing;
    /// otherwise it removes the unassigned group. Assign wins if both IDs are set. Both IDs are
    /// reset even on failure.
    /// </summary>
    public void AssignUnassignResponse(bool success)
    {
        if (success)
        {
            foreach (PGNLinkData data in selectedQuestionsToAssignUnassign)
            {
                if(assignGroupID > 0)
                {
                    if (!data.SharedGroups.Contains(assignGroupID))
                        data.SharedGroups.Add(assignGroupID);
                } 
                else if (unassignGroupID > 0)
                {
                    data.SharedGroups.Remove(unassignGroupID);
                }
            }
            uploadedWarsList.RefreshListView(true, searchField.text);
        }
        assignGroupID = 0;
        unassignGroupID = 0;
    }

    /// <summary>
    /// Applies only when the response is for the file currently shown.
    /// </summary>
    public void OnDeleteQuestionsResponse (DeleteQuestionsResponse response)
    {
        if (storedFile.fileID == response.fileID)
        {
            int total = dataList.Count;
            totalData = 0;
            for (int index = 0; index < total; index++)
            {
                // Removing at index and then decrementing index and total makes the loop re-check
                // the entry that shifted into this slot. For IDs [10, 11, 12] with 11 deleted, 10
                // keeps Index 1, 12 gets Index 2, and totalData becomes 2.
                if (response.questionIDList.Contains(dataList[index].QuestionID))
                {
                    dataList.RemoveAt(index);
                    index--;
                    total--;
                }
                else
                {
                    totalData++;
                    dataList[index].Index = index + 1;
                }
            }
            // Returns to the first page, because the old bounds may now go past the shortened
            // list.
            rangeMin = 1;
            rangeMax = RANGE < totalData ? RANGE : totalData;
            setSelectedRange();
            setSelectionMark();
        }
    }

    /// <summary>
    /// Checks that entries are loaded and some are selected. It requests the DB structure only in
    /// local PGN mode (storedFile null) and does nothing further here when a server file is shown.
    /// </summary>
    public void OnSaveClick()
    {
        AudioObject.Instance.PlayButtonClick();
        if(dataList.Count <= 0)
        {
			showErrorMessage("Please load a PGN File.", "No Games Loaded");
            return;
        }
        if(getTotallySelectedPGNs() <= 0)
        {
			showErrorMessage("Please Select one or more games to Save.", "No Games Selected");
            return;
        }
        if(storedFile == null)
        {
            BaseController.Instance.RequestMyDBStructure(Messages.MessageDataConstants.DBFileType.File);
        }
    }

    /// <summary>
    /// Counts selections across all of dataList, not just the visible page.
    /// </summary>
    int getTotallySelectedPGNs()
    {
        int selected = 0;
        for(int index = 0, dataLength = dataList.Count; index < dataLength; index++)
        {
            if (dataList[index].IsSelected)
            {
                selected++;
            }
        }
        return selected;
    }

    void showErrorMessage(string message, string header = "No Questions Selected")
    {
        InformationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
		popup.SetMessage(header, message, "Okay");
        popup.showPopup();
    }

    /// <summary>
    /// Local PGN lists survive hiding so that CheckForData can show them again; server file lists
    /// are dropped.
    /// </summary>
    public override void hidePopup()
    {
        base.hidePopup();
        if (storedFile != null)
        {
            ClearData();
        }
        storedFile = null;
    }

    /// <summary>
    /// Clears the search text and the entries but leaves totalData and the range unchanged;
    /// CheckForData looks only at dataList.Count.
    /// </summary>
    public void ClearData()
    {
        searchField.text = "";
        dataList.Clear();
    }

    public void StorePGNList(long fileID, bool append)
    {
        StartCoroutine(createPGNList(fileID, append));
    }

    /// <summary>
    /// Sends the selected entries two per message, yielding before each send. The first message
    /// replaces the file's questions unless append is set, later messages always append, and
    /// isLastMessage marks the final message. With 5 entries and append false: update [1,2], append
    /// [3,4], append [5] as last. If nothing is selected, no message is sent.
    /// </summary>
    IEnumerator createPGNList(long fileID, bool append)
    {
        PopupLayer.Instance.ShowBusyCursor(0f, 1);
        yield return null;

        int total = dataList.Count;
        List<PGNLinkData> selectedDataList = new List<PGNLinkData>();
        for (int index = 0; index < total; index++)
        {
            if (dataList[index].IsSelected)
            {
                selectedDataList.Add(dataList[index]);
            }
        }
        int totalSelectedPGNs = selectedDataList.Count;

        int itemsProcessed = 0;

        while (itemsProcessed < totalSelectedPGNs)
		{
            var questionList = new List<CoachCourseQuestion>();
            var chunkProcessed = 0;

            while (chunkProcessed < 2 && itemsProcessed < totalSelectedPGNs)
			{
                questionList.Add(selectedDataList[itemsProcessed].GetCoachCourseQuestion());
                chunkProcessed++;
                itemsProcessed++;
            }

            yield return null;

            if (append)
            {
                AppendCourseQuestionRequest appendRequest = new AppendCourseQuestionRequest();
                appendRequest.fileID = fileID;
                appendRequest.courseQuestionList = questionList;
                appendRequest.isLastMessage = itemsProcessed == totalSelectedPGNs;
                appendRequest.isLoadingFromPGN = true;

                MessageHandler.Instance.SendMessage(appendRequest, false, 1f);
            }
            else
            {
                UpdateCourseQuestionListRequest update = new UpdateCourseQuestionListRequest();
                update.fileID = fileID;
                update.courseQuestionList = questionList;
                update.isLastMessage = itemsProcessed == totalSelectedPGNs;
                MessageHandler.Instance.SendMessage(update, false, 1f);
            }
            // Forces every later chunk to be sent as an append.
            append = true;
        }
        PopupLayer.Instance.HideBusyCursor(1);
    }

    /// <summary>
    /// Sends the selected task IDs, narrowed to int, together with the coaching ID, then closes the
    /// popup; with nothing selected it shows an error instead.
    /// </summary>
    public void OnEndTaskClick()
    {
        AudioObject.Instance.PlayButtonClick();
        EndTask endTask = new EndTask();
        endTask.taskIDList = new List<int>();
        foreach (PGNLinkData data in dataList)
        {
            if (data.IsSelected)
                endTask.taskIDList.Add((int)data.QuestionID);
        }
        if (endTask.taskIDList.Count <= 0)
        {
            showErrorMessage("Select at least one question to End.");
            return;
        }
        endTask.coachingID = GameTableController.Instance.CoachingID;
        endTask.endType = 3;
        MessageHandler.Instance.SendMessage(endTask);

        hidePopup();
    }

    /// <summary>
    /// Online coaching deletes tasks; other contexts delete course questions from the stored file.
    /// </summary>
    public void OnDeleteClick()
    {
        AudioObject.Instance.PlayButtonClick();

        if (BaseController.Instance is GameTableController && GameTableController.Instance.IsOnlineCoaching)
        {
            deleteTask();
        }
        else
        {
            deleteCourseQuestionList();
        }
    }

    private void deleteTask()
    {
        DeleteTask deleteTask = new DeleteTask();
        deleteTask.taskIDList = new List<int>();
        foreach (PGNLinkData data in dataList)
        {
            if (data.IsSelected)
                deleteTask.taskIDList.Add((int)data.QuestionID);
        }
        // An empty selection shows an error and leaves the popup open.
        if(deleteTask.taskIDList.Count <= 0)
        {
            showErrorMessage("Select at least one question to Delete.");
            return;
        }
        deleteTask.coachingID = GameTableController.Instance.CoachingID;
        MessageHandler.Instance.SendMessage(deleteTask);

        hidePopup();
    }

    /// <summary>
    /// Validates the selection, then asks for confirmation before sending the delete request. The
    /// list itself changes only when OnDeleteQuestionsResponse arrives.
    /// </summary>
    private void deleteCourseQuestionList()
    {
        if (dataList.Count <= 0)
        {
			showErrorMessage("Please load a PGN File.", "No Games Loaded");
            return;
        }
        List<long> selectedQuestionIDs = new List<long>();
        foreach (PGNLinkData data in dataList)
        {
            if (data.IsSelected)
                selectedQuestionIDs.Add(data.QuestionID);
        }
        if (selectedQuestionIDs.Count <= 0)
        {
			showErrorMessage("Please Select one or more games to Delete.", "No Games Selected");
            return;
        }
        // Without a stored server file nothing is sent after the checks above.
        if (storedFile != null)
        {
            ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2, true);
			confirmationPopup.SetMessage("Delete Questions?", "You are about to Delete the Selected Questions. You cannot revert back.\nDo you want to continue?");
            confirmationPopup.SetCallback(() =>
            {
                DeleteQuestionsRequest deleteQuestionsRequest = new DeleteQuestionsRequest();
                // The lambda captures selectedQuestionIDs, so the IDs sent are those collected
                // when Delete was pressed.
                deleteQuestionsRequest.fileID = storedFile.fileID;
                deleteQuestionsRequest.questionIDList = selectedQuestionIDs;
                MessageHandler.Instance.SendMessage(deleteQuestionsRequest);
                confirmationPopup.hidePopup();
            }, confirmationPopup.hidePopup);
            confirmationPopup.showPopup();
        }
    }
}
