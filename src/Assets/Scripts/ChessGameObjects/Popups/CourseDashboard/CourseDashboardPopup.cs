/*
 * Shows a course progress dashboard as a grid with three parts: a column of student rows, a row of
 * question headers and a grid of answer cells, each in its own ScrollRect and kept in step with
 * the others. Picking a node or a batch sends a folder or file dashboard request. The matching
 * response handler totals per-student results, sorts the students by score, fills pooled views and
 * then reruns the layout coroutine. Views are reused across responses: clearAllView hides them,
 * and the fill code takes inactive ones or clones the first entry of each list, so each list must
 * keep at least one template view. The layout coroutine picks folder, detailed-file or plain-file
 * mode from parentNode and the checkmark, then resizes the panels. Once per fresh student list, it
 * moves the header viewport toward the current player's row.
 */
using CommonLib;
using Messages;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CourseDashboardPopup : CourseListPopup
{
    [SerializeField]
    private RectTransform verticalScrollerSize;
    [SerializeField]
    private RectTransform contentScrollerPosition;
    [SerializeField]
    private RectTransform horizontalScrollerPosition;
    [SerializeField]
    private RectTransform horizontalScrollerViewPort;
    [SerializeField]
    private RectTransform folderPathHolder;
    [SerializeField]
    private TextMeshProUGUI totalStudentsText;
    [SerializeField]
    private TextMeshProUGUI totalQuestionsText;

    [SerializeField]
    private ScrollRect contentScroller;
    [SerializeField]
    private ScrollRect verticalScroller;
    [SerializeField]
    private ScrollRect horizontalScroller;
    [SerializeField]
    private HorizontalLayoutGroup horizontalLayoutGroup;
    [SerializeField]
    private GridLayoutGroup contentLayout;

    [SerializeField]
    private RectTransform topLeftPanel;
    [SerializeField]
    private List<DashboardStudentView> studentsListView;
    [SerializeField]
    private List<DashboardQuestionView> questionsListView;
    [SerializeField]
    private List<DashboardAnswerView> answerListView;
    [SerializeField]
    private QuestionBatchesView batchesSelector;
    [SerializeField]
    private GameObject bottomBar;
    [SerializeField]
    private GameObject detailedViewHolder;
    [SerializeField]
    private GameObject detailedViewCheckmark;
    [SerializeField]
    private TextMeshProUGUI detailedViewText;

    [SerializeField]
    private RectTransform ttAbbrevation;
    [SerializeField]
    private RectTransform ptAbbrevation;
    [SerializeField]
    private RectTransform uvAbbrevation;
    [SerializeField]
    private RectTransform waAbbrevation;

    /// <summary>
    /// Student row of the logged-in player, matched on PlayerInfo.Instance.playerId in the latest
    /// setStudentView pass; it is null when that player is not in the list, and then
    /// snapToMyPosition does nothing.
    /// </summary>
    private DashboardStudentView myView;

    /// <summary>
    /// Layout mode that handleDetailedViewCoroutine applies to every pooled view and to the panel
    /// sizes.
    /// </summary>
    public enum DashboardView
    {
        FolderDashboard = 0,
        FileDetailedDashboard = 1,
        FileNonDetailedDashboard = 2,
        /// <summary>
        /// Alias with the same value as FolderDashboard, so the two compare equal.
        /// </summary>
        OverAllProgress = FolderDashboard
    }

    /// <summary>
    /// Fixed local positions of the four bottom-bar labels in portrait, two per line at y = 17.5
    /// and -17.5; in landscape, Awake computes the positions instead.
    /// </summary>
    readonly Vector2 PORTRAIT_TT = new Vector2(135, 17.5f);
    readonly Vector2 PORTRAIT_PT = new Vector2(-180, 17.5f);
    readonly Vector2 PORTRAIT_WA = new Vector2(160, -17.5f);
    readonly Vector2 PORTRAIT_UV = new Vector2(-150, -17.5f);

    /// <summary>
    /// Bottom bar heights; handleDetailedViewCoroutine also uses them to lift the scroll panels
    /// above the bar in file modes.
    /// </summary>
    private const int PORTRAIT_BOTTOM_HEIGHT = 80;
    private const int LANDSCAPE_BOTTOM_HEIGHT = 60;

    /// <summary>
    /// Set by setStudentView after a new student list is filled and cleared by snapToMyPosition, so
    /// the snap to the player's row runs once per list and not on every layout change such as
    /// toggling detailed view.
    /// </summary>
    bool shouldSnap = false;
    /// <summary>
    /// Re-entry guards for the three scroll handlers: each is true only while one side is writing
    /// positions into the other, so a value-change callback raised during that write is ignored and
    /// does not echo back.
    /// </summary>
    private bool isContentScroll = false;
    private bool isNonContentScroll = false;

    protected override void Awake()
    {
        base.Awake();

        // Landscape splits the bar into five equal slots and centres pt, tt, uv, wa and the
        // detailed-view toggle in them, left to right. With a 1000-wide bar each slot is 200 wide,
        // and the centres are -400, -200, 0, 200 and 400.
        if(GlobalData.Instance.IsLandscape)
        {
            bottomBar.transform.SetHeight(LANDSCAPE_BOTTOM_HEIGHT);
            float barWidth = ((RectTransform)bottomBar.transform).rect.width;
            float partsWidth = barWidth / 5f;

            float currentPosition = barWidth * -0.5f;
            float newPosition = currentPosition + partsWidth * 0.5f;
            ptAbbrevation.SetPosition(newPosition, 0);

            currentPosition = currentPosition + partsWidth;
            newPosition = currentPosition + partsWidth * 0.5f;
            ttAbbrevation.SetPosition(newPosition, 0);

            currentPosition = currentPosition + partsWidth;
            newPosition = currentPosition + partsWidth * 0.5f;
            uvAbbrevation.SetPosition(newPosition, 0);

            currentPosition = currentPosition + partsWidth;
            newPosition = currentPosition + partsWidth * 0.5f;
            waAbbrevation.SetPosition(newPosition, 0);

            // The fifth slot starts one slot past the wa slot, so its centre is currentPosition +
            // partsWidth + half a slot.
            newPosition = currentPosition + partsWidth + partsWidth * 0.5f;
            detailedViewHolder.transform.SetPosition(newPosition, 0);

            // Detailed view is offered only in landscape and starts switched on there; in portrait
            // the checkmark is off, so file dashboards open in the non-detailed mode.
            detailedViewHolder.SetActive(true);
            detailedViewCheckmark.SetActive(true);
        }
        else
        {
            bottomBar.transform.SetHeight(PORTRAIT_BOTTOM_HEIGHT);
            ttAbbrevation.SetPosition(PORTRAIT_TT);
            ptAbbrevation.SetPosition(PORTRAIT_PT);
            uvAbbrevation.SetPosition(PORTRAIT_UV);
            waAbbrevation.SetPosition(PORTRAIT_WA);

            detailedViewHolder.SetActive(false);
            detailedViewCheckmark.SetActive(false);
        }

        // Batches are the institution's multi-member chat groups; selecting one re-sends the
        // request for the current node with the new batch id.
        var groups = SQLConnection.Instance.GetChatGroupList(SQLiteConstants.UserGroupType.OnlyNonSingleUserGroup,
                                          GlobalData.Instance.CurrentInstitutionID, -1, false);
        batchesSelector.SetBatchList(groups, (object selectedData) =>
        {
            requestDashboardData();
        }, null);
        // Applies the starting layout mode for the current parentNode and checkmark.
        handleDetailedView();
    }

    /// <summary>
    /// The content grid drives both side scrollers: its vertical position goes to the student
    /// column and its horizontal position to the question header strip. The handler is skipped
    /// while a side scroller is writing into the content.
    /// </summary>
    public void OnContentScroll(Vector2 scroll)
    {
        if (!isNonContentScroll)
        {
            isContentScroll = true;
            verticalScroller.verticalNormalizedPosition = scroll.y;
            horizontalScroller.horizontalNormalizedPosition = scroll.x;
            isContentScroll = false;
        }
    }

    /// <summary>
    /// The header strip drives only the content's horizontal position; this is ignored while the
    /// content is pushing its own position out.
    /// </summary>
    public void OnHorizontalScroll(Vector2 scroll)
    {
        if (!isContentScroll)
        {
            isNonContentScroll = true;
            contentScroller.horizontalNormalizedPosition = scroll.x;
            isNonContentScroll = false;
        }
    }

    /// <summary>
    /// The student column drives only the content's vertical position, with the same guard as
    /// OnHorizontalScroll.
    /// </summary>
    public void OnVerticalScroll(Vector2 scroll)
    {
        if (!isContentScroll)
        {
            isNonContentScroll = true;
            contentScroller.verticalNormalizedPosition = scroll.y;
            isNonContentScroll = false;
        }
    }

    /// <summary>
    /// Moves the header viewport so the player's own row comes into view, then clears shouldSnap
    /// whether or not anything moved.
    /// </summary>
    private void snapToMyPosition()
    {
        if (myView != null && shouldSnap)
        {
            RectTransform viewRect = (RectTransform)myView.transform;
            // Forces pending layout so the row's world position reflects the latest rebuild before
            // it is converted.
            Canvas.ForceUpdateCanvases();

            // Row position in the header scroller's local space, raised by one and a half row
            // heights.
            Vector2 verticalPosition = horizontalScroller.transform.InverseTransformPoint(viewRect.position);
            verticalPosition.y += viewRect.sizeDelta.y * 1.5f;

            isContentScroll = false;
            // Marks the write as coming from a non-content side, so OnContentScroll ignores any
            // callback it raises.
            isNonContentScroll = true;
            // The target is the viewport's local point minus the row offset. Only x comes from
            // that, since y is reset to the viewport's current y, and x is then shifted by half of
            // the header panel's rect.x.
            Vector2 targetLocalpoint = (Vector2)horizontalScroller.transform.InverseTransformPoint(horizontalScrollerViewPort.position) - verticalPosition;
            targetLocalpoint.y = horizontalScrollerViewPort.localPosition.y;
            targetLocalpoint.x = targetLocalpoint.x - horizontalScrollerPosition.rect.x * 0.5f;
            horizontalScrollerViewPort.anchoredPosition = targetLocalpoint;
            isContentScroll = false;
            isNonContentScroll = false;
        }
        shouldSnap = false;
    }

    /// <summary>
    /// Stores the tree used by the base list code and shows the starting folder; showing it also
    /// sends the first folder request.
    /// </summary>
    public void SetDashboardData(SortedDictionary<FileStructureNode, object> folderStructure, string initialFolderPath)
    {
        this.folderStructure = folderStructure;
        ShowFolders(initialFolderPath);
    }

    /// <summary>
    /// handleDetailedView is called before parentNode is updated, but its coroutine waits a frame
    /// first, so it reads the new node. It runs only when the mode can switch between folder and
    /// file, that is, when there was no node or the fileType differs.
    /// </summary>
    protected override void onNodeClick(object data)
    {
        if (parentNode == null || parentNode.fileType != ((FileStructureNode)data).fileType)
        {
            handleDetailedView();
        }
        var node = (FileStructureNode)data;
        parentNode = node;

        requestDashboardData();
    }

    /// <summary>
    /// A null or one-character path hides the back button, and the path label's left offset then
    /// becomes -offsetMax.x instead of 100. The request reads parentNode.path, so parentNode must
    /// be non-null after base.ShowFolders.
    /// </summary>
    public override void ShowFolders(string parentPath)
    {
        base.ShowFolders(parentPath);
        backButton.SetActive(parentPath != null && parentPath.Length > 1);
        folderPathHolder.offsetMin = new Vector2(backButton.activeSelf ? 100 : -folderPathHolder.offsetMax.x, folderPathHolder.offsetMin.y);
        MessageHandler.Instance.SendMessage(new FolderDashboardRequest()
        {
            batchID = batchesSelector.SelectedBatch.groupId,
            folderPath = parentNode.path
        }, true, 1f);
    }

    /// <summary>
    /// Folder nodes (fileType 0) go through ShowFolders, which sends a folder request. Any other
    /// type is a file: its header and path are updated, then a file dashboard request goes out for
    /// the selected batch and fileID. Nothing happens when no node is selected.
    /// </summary>
    private void requestDashboardData()
    {
        if (parentNode != null)
        {
            if (parentNode.fileType == 0)
            {
                ShowFolders(parentNode.path);
            }
            else
            {
                HeaderText = parentNode.nodeName;
                currentPath = parentNode.path;
                pathName = pathName + "/" + parentNode.nodeName;
                setPathName();
                BaseController.Instance.SendFileDashboardRequest(batchesSelector.SelectedBatch.groupId, parentNode.fileID);
            }
        }
    }

    /// <summary>
    /// Rebuilds the file view from a per-question response. Participants are merged into one
    /// DashboardPlayerCourse per player id, with myScore summed across questions and a question
    /// counted as solved when its record is published (publishTime &gt; 0) with status 3.
    /// </summary>
    public void OnFileDashboardResponse(FileDashboardResponse fileDashboard)
    {
        clearAllView();
        var playerDictionary = new Dictionary<long, DashboardPlayerCourse>();
        var perQuestionPlayerData = new List<Dictionary<long, PlayerCourse>>();
        var totalParticipants = 0;
        if (fileDashboard.questionList != null)
        {
            foreach (var questionResponse in fileDashboard.questionList)
            {
                bool hasParticipantRecords = false;
                // Per-question lookup of records by player id, used later to fill that question's
                // answer cells; Dictionary.Add throws if one question lists the same player twice.
                var players = new Dictionary<long, PlayerCourse>();
                foreach (var participant in questionResponse.participants)
                {
                    players.Add(participant.playerId, participant);
                    DashboardPlayerCourse playerData;
                    if (playerDictionary.ContainsKey(participant.playerId))
                    {
                        playerData = playerDictionary[participant.playerId];
                    }
                    else
                    {
                        playerData = new DashboardPlayerCourse()
                        {
                            playerId = participant.playerId,
                            appNo = participant.appNo,
                            institutionIdList = participant.institutionIdList,
                            fbId = participant.fbId,
                            isCoach = participant.isCoach,
                            name = participant.name,
                            profilePicType = participant.profilePicType,
                            rating = participant.rating,
                            status = participant.status
                        };
                        playerDictionary.Add(participant.playerId, playerData);
                    }
                    // publishTime > 0 marks a real record. Only those count toward solved
                    // questions and toward totalParticipants, while myScore is added for every
                    // record.
                    if (participant.publishTime > 0)
                    {
                        hasParticipantRecords = true;
                        if (participant.status == 3)
                            playerData.questionsSolved++;
                    }
                    playerData.myScore += participant.myScore;
                }
                perQuestionPlayerData.Add(players);
                // totalParticipants ends up as the number of questions with at least one published
                // record, and it is passed to setStudentView as the questions-assigned total. For
                // example, 5 questions of which 2 have none give 3.
                if (hasParticipantRecords)
                {
                    totalParticipants++;
                }
            }
        }
        var playerList = setStudentView(playerDictionary, totalParticipants);

        // Existing question headers are reused for the first min(old, new) questions, and
        // questionsListView[0] is cloned for the rest; surplus headers stay hidden from
        // clearAllView. With 3 views and 5 questions, indexes 0-2 are reused and 3-4 are cloned.
        var oldView = questionsListView.Count;
        var newView = fileDashboard.questionList != null ? fileDashboard.questionList.Count : 0;
        var minimum = oldView < newView ? oldView : newView;
        for (var i = 0; i < minimum; i++)
        {
            setFileDashboardView(questionsListView[i], fileDashboard.questionList[i], playerList, perQuestionPlayerData[i]);
        }
        for (var i = minimum; i < newView; i++)
        {
            var view = Instantiate(questionsListView[0], questionsListView[0].transform.parent, false);
            questionsListView.Add(view);
            setFileDashboardView(view, fileDashboard.questionList[i], playerList, perQuestionPlayerData[i]);
        }
        totalQuestionsText.text = "" + newView;
        handleDetailedView();
    }

    /// <summary>
    /// Fills one question header and then one answer cell per student, in the sorted order of
    /// playerList, so the cells line up with the student rows.
    /// </summary>
    private void setFileDashboardView(DashboardQuestionView questionView, DashboardQuestion questionData, List<DashboardPlayerCourse> playerList, Dictionary<long, PlayerCourse> questionPlayers)
    {
        // The side to move comes from field 1 of the FEN, the active-colour field: "w" gives true
        // and "b" gives false. A null FEN, or one with no "/", defaults to white.
        var whiteSide = questionData.question.fen != null && questionData.question.fen.Contains("/") ? 
                        questionData.question.fen.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries)[1].Equals("w") : true;
        questionView.SetData(questionData, whiteSide);
        var courseType = (MessageDataConstants.CourseQuestionType)questionData.question.type;
        var puzzleCalculation = Utilities.GetPuzzleRatingCalculation(questionData.question);
        if (playerList != null)
        {
            foreach (var player in playerList)
            {
                // Takes the first hidden answer cell as a free pool slot and clones
                // answerListView[0] when none is left. This works as a pool only if SetData makes
                // the cell active; otherwise the same cell would be picked again.
                DashboardAnswerView answerView = null;
                foreach (var view in answerListView)
                {
                    if (!view.gameObject.activeSelf)
                    {
                        answerView = view;
                        break;
                    }
                }
                if (answerView == null)
                {
                    answerView = Instantiate(answerListView[0], answerListView[0].transform.parent, false);
                    answerListView.Add(answerView);
                }
                // A student with no record for this question gets an empty PlayerCourse with
                // publishTime -1, so the cell is still placed and the grid stays aligned.
                PlayerCourse detailedData;
                if (questionPlayers.ContainsKey(player.playerId))
                {
                    detailedData = questionPlayers[player.playerId];
                }
                else
                {
                    detailedData = new PlayerCourse();
                    detailedData.publishTime = -1;
                }

                answerView.SetData(detailedData, puzzleCalculation, whiteSide, courseType, questionData.question.puzzleResult == 10);
            }
        }
    }

    /// <summary>
    /// Builds the folder view. For each displayed level, the response entry with the same path
    /// supplies questionsAssigned and per-student totals, while the level node supplies
    /// totalQuestions. Only the first matching entry per level is used, because of the break.
    /// </summary>
    public void OnFolderDashboardResponse(FolderDashboardResponse folderDashboard)
    {
        var playerDictionary = new Dictionary<long, DashboardPlayerCourse>();
        var questionsAssigned = 0;
        var totalQuestions = 0;
        if (displayLevel != null && folderDashboard.fileList != null)
        {
            foreach (var level in displayLevel)
            {
                foreach (var folder in folderDashboard.fileList)
                {
                    if (level.Key.path.Equals(folder.path))
                    {
                        totalQuestions += level.Key.totalQuestions;
                        questionsAssigned += folder.questionsAssigned;
                        if (folder.studentsList != null)
                        foreach (var player in folder.studentsList)
                        {
                            // The first sighting of a student copies all fields; later folders
                            // only add questionsSolved and myScore, so the other fields keep the
                            // first folder's values.
                            if (!playerDictionary.ContainsKey(player.playerId))
                            {
                                playerDictionary.Add(player.playerId, new DashboardPlayerCourse()
                                {
                                    playerId = player.playerId,
                                    appNo = player.appNo,
                                    fbId = player.fbId,
                                    institutionIdList = player.institutionIdList,
                                    isCoach = player.isCoach,
                                    myScore = player.myScore,
                                    name = player.name,
                                    packageType = player.packageType,
                                    profilePicType = player.profilePicType,
                                    questionsSolved = player.questionsSolved,
                                    rating = player.rating,
                                    sessionId = player.sessionId,
                                    status = player.status,
                                    timeTaken = player.timeTaken
                                });
                            }
                            else
                            {
                                playerDictionary[player.playerId].questionsSolved += player.questionsSolved;
                                playerDictionary[player.playerId].myScore += player.myScore;
                            }
                        }
                        break;
                    }
                }
            }
        }
        var playerList = setStudentView(playerDictionary, questionsAssigned);

        // The second pass fills one answer cell per level and student, in sorted student order, so
        // each level becomes one line of cells aligned with the student rows.
        if (displayLevel != null)
        {
            foreach (var level in displayLevel)
            {
                if (folderDashboard.fileList != null)
                {
                    foreach (var folder in folderDashboard.fileList)
                    {
                        if (level.Key.path.Equals(folder.path) && playerList != null)
                        {
                            foreach (var commonPlayer in playerList)
                            {
                                DashboardPlayerCourse player = null;
                                if (folder.studentsList != null)
                                {
                                    foreach (var sheetPlayer in folder.studentsList)
                                    {
                                        if (sheetPlayer.playerId == commonPlayer.playerId)
                                        {
                                            player = sheetPlayer;
                                            break;
                                        }
                                    }
                                }
                                // A student missing from this folder's list falls back to the
                                // aggregated entry from playerList, so the cell still exists and
                                // keeps the grid aligned.
                                if (player == null)
                                {
                                    player = commonPlayer;
                                }
                                DashboardAnswerView answer = null;
                                if (answerListView != null)
                                {
                                    foreach (var view in answerListView)
                                    {
                                        if (!view.gameObject.activeSelf)
                                        {
                                            answer = view;
                                            break;
                                        }
                                    }
                                }
                                if (answer == null)
                                {
                                    answer = Instantiate(answerListView[0], answerListView[0].transform.parent, false);
                                    answerListView.Add(answer);
                                }
                                // Each cell gets the folder's own questionsAssigned, while the
                                // student rows got the sum over all matched folders.
                                answer.SetData(player, folder.questionsAssigned);
                            }

                            break;
                        }
                    }
                }
            }
        }
        // The total shown is the sum of the levels' totalQuestions, not of questionsAssigned.
        totalQuestionsText.text = "" + totalQuestions;
        handleDetailedView();
    }

    /// <summary>
    /// Orders the merged players, fills or clones student rows and finds the current player's row.
    /// It sets the grid's constraint count to the number of students, so each question's or level's
    /// run of cells fills one grid line. Setting shouldSnap here arms one snap for the next layout
    /// pass.
    /// </summary>
    private List<DashboardPlayerCourse> setStudentView(Dictionary<long, DashboardPlayerCourse> playerDictionary, int questionsAssigned)
    {
        var playerList = new List<DashboardPlayerCourse>();
        if (playerDictionary != null)
        {
            foreach (var player in playerDictionary)
            {
                playerList.Add(player.Value);
            }
        }
        playerList.Sort(dashboardPlayerComparer);

        myView = null;
        shouldSnap = true;

        var oldView = studentsListView.Count;
        var newView = playerList.Count;
        var minimum = oldView < newView ? oldView : newView;
        for (var i = 0; i < minimum; i++)
        {
            studentsListView[i].SetData(playerList[i], questionsAssigned);
            if (playerList[i].playerId == PlayerInfo.Instance.playerId)
            {
                myView = studentsListView[i];
            }
        }
        for (var i = minimum; i < newView; i++)
        {
            var view = Instantiate(studentsListView[0], studentsListView[0].transform.parent, false);
            studentsListView.Add(view);
            view.SetData(playerList[i], questionsAssigned);
            if (playerList[i].playerId == PlayerInfo.Instance.playerId)
            {
                myView = view;
            }
        }
        contentLayout.constraintCount = newView;

        totalStudentsText.text = "" + playerList.Count;

        return playerList;
    }

    /// <summary>
    /// Higher myScore comes first, and ties sort by name, ordinal and case-insensitive. Scores 40
    /// and 25 put 40 first; two players on 30 named alice and Bob put alice first.
    /// </summary>
    private int dashboardPlayerComparer(DashboardPlayerCourse player1, DashboardPlayerCourse player2)
    {
        if (player1.myScore != player2.myScore)
        {
            return player2.myScore.CompareTo(player1.myScore);
        }
        return string.Compare(player1.name, player2.name,
                              System.StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Toggles between detailed and non-detailed file mode; the checkmark's active state is the
    /// stored setting.
    /// </summary>
    public void OnDetailedViewClick()
    {
        AudioObject.Instance.PlayButtonClick();
        detailedViewCheckmark.SetActive(!detailedViewCheckmark.activeSelf);
        handleDetailedView();
    }

    private void handleDetailedView()
    {
        StartCoroutine(handleDetailedViewCoroutine());
    }
    /// <summary>
    /// Waits one frame before reading state, so callers may change parentNode right after starting
    /// it. The busy cursor stays up until the end of the coroutine.
    /// </summary>
    private IEnumerator handleDetailedViewCoroutine()
    {
        yield return null;
        PopupLayer.Instance.ShowBusyCursor(0);

        var currentView = DashboardView.FolderDashboard;
        if (parentNode != null && parentNode.fileType != 0)
        {
            if (detailedViewCheckmark.activeSelf)
            {
                currentView = DashboardView.FileDetailedDashboard;
            }
            else
            {
                currentView = DashboardView.FileNonDetailedDashboard;
            }
        }
        // Folder mode hides the bottom bar. File modes show it and raise the panels' bottom edges
        // above it: in portrait, the student column goes to 80 + 40 = 120 and the grid to 80 + 10
        // = 90.
        if (currentView == DashboardView.FolderDashboard)
        {
            bottomBar.SetActive(false);
            verticalScrollerSize.offsetMin = new Vector2(verticalScrollerSize.offsetMin.x, 30);
            contentScrollerPosition.offsetMin = new Vector2(contentScrollerPosition.offsetMin.x, 0);
        }
        else
        {
            bottomBar.SetActive(true);
            var offset = GlobalData.Instance.IsLandscape ? LANDSCAPE_BOTTOM_HEIGHT : PORTRAIT_BOTTOM_HEIGHT;
            verticalScrollerSize.offsetMin = new Vector2(verticalScrollerSize.offsetMin.x, offset + 40);
            contentScrollerPosition.offsetMin = new Vector2(contentScrollerPosition.offsetMin.x, offset + 10);
        }
        // One counter shared by the three lists yields a frame after items 0, 25, 50 and so on,
        // spreading the SetDashboardView calls over frames for long lists.
        int index = 0;
        if (studentsListView != null)
        {
            foreach (var view in studentsListView)
            {
                view.SetDashboardView(currentView);
                if (index++ % 25 == 0) yield return null;
            }
        }
        if (questionsListView != null)
        {
            foreach (var view in questionsListView)
            {
                view.SetDashboardView(currentView);
                if (index++ % 25 == 0) yield return null;
            }
        }
        if (answerListView != null)
        {
            foreach (var view in answerListView)
            {
                view.SetDashboardView(currentView);
                if (index++ % 25 == 0) yield return null;
            }
        }

        // Detailed mode uses larger cells and a wider student column. The grid and header strip
        // start at x = 490 or 305, just right of the column, which is 480 or 295 wide.
        if (currentView == DashboardView.FileDetailedDashboard)
        {
            contentLayout.cellSize = new Vector2(580, 350);
            verticalScrollerSize.SetWidth(480);
            topLeftPanel.SetWidth(450);
            contentScrollerPosition.offsetMin = new Vector2(490, contentScrollerPosition.offsetMin.y);
            horizontalScrollerPosition.offsetMin = new Vector2(490, horizontalScrollerPosition.offsetMin.y);
        }
        else
        {
            contentLayout.cellSize = new Vector2(300, 270);
            verticalScrollerSize.SetWidth(295);
            topLeftPanel.SetWidth(255);
            contentScrollerPosition.offsetMin = new Vector2(305, contentScrollerPosition.offsetMin.y);
            horizontalScrollerPosition.offsetMin = new Vector2(305, horizontalScrollerPosition.offsetMin.y);
        }
        // After 0.1 s, toggling both layout groups forces a rebuild with the new sizes, and then
        // the content is scrolled to match the side scrollers.
        Scene0Controller.Instance.CallAfterDelay(0.1f, () =>
        {
            horizontalLayoutGroup.enabled = false;
            horizontalLayoutGroup.enabled = true;
            contentLayout.enabled = false;
            contentLayout.enabled = true;
            contentScroller.verticalNormalizedPosition = verticalScroller.verticalNormalizedPosition;
            contentScroller.horizontalNormalizedPosition = horizontalScroller.horizontalNormalizedPosition;
        });
        // The snap runs after 0.5 s, later than the 0.1 s rebuild; snapToMyPosition checks
        // shouldSnap again at that time.
        if (shouldSnap)
        {
            Scene0Controller.Instance.CallAfterDelay(0.5f, () =>
            {
                snapToMyPosition();
            });
        }
        PopupLayer.Instance.HideBusyCursor(0);
    }

    /// <summary>
    /// Hides every pooled view and clears the answer cells; the views stay in their lists for reuse
    /// by the fill methods.
    /// </summary>
    protected override void clearAllView()
    {
        base.clearAllView();
        if (studentsListView != null)
        {
            foreach (var view in studentsListView)
            {
                view.gameObject.SetActive(false);
            }
        }
        if (questionsListView != null)
        {
            foreach (var view in questionsListView)
            {
                view.gameObject.SetActive(false);
            }
        }
        if (answerListView != null)
        {
            foreach (var view in answerListView)
            {
                view.ClearAll();
                view.gameObject.SetActive(false);
            }
        }
    }
}
