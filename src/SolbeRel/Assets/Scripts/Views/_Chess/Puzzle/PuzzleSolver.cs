/*
 * Manages a pool of PuzzleVariationPanel objects, each holding one line of moves the user entered,
 * together with a board-view scroller used for board-option questions. Moves made on the board
 * arrive through RecordMove and go into the current variation, which is taken from the pool when
 * none is set. Saved data is restored through SetSavedData, which can pair each variation with the
 * recorded move table it matches. On submit, every active panel is validated against the puzzle
 * question, and the deduplicated list built by GetPuzzleVariations is passed to the callbacks
 * registered with SetCallbacks. Panels are reused rather than rebuilt, so being active marks a
 * panel as in use, and the mode flags set by the Set... methods decide labels, hints and layout.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using TMPro;
using UI.Animation;
using UI.Scene0;
using UnityEngine;
using UnityEngine.UI;

public class PuzzleSolver : MonoBehaviour
{
    [SerializeField] private RectTransform myTransform;
    [SerializeField] private Button submitButton;
    [SerializeField] private GameObject systemPuzzleButton;
    [SerializeField] private Transform variationParent;
    [SerializeField] private GameObject createVariationMessage, saveVariationMessage;
    [SerializeField] private BoardViewScroller boardViewScroller;
    [SerializeField] private GameObject initialBoardButton;
    [SerializeField] private ScrollRect scroller;
    [SerializeField] private RectTransform leftPanel, rightPanel;

    /// <summary>
    /// Every panel created so far. Inactive entries are free slots that getNewVariation reuses
    /// before it instantiates another prefab.
    /// </summary>
    private List<PuzzleVariationPanel> variationList = new List<PuzzleVariationPanel>();
    /// <summary>
    /// The panel that RecordMove appends to. Null means the next recorded move starts a new
    /// variation. Assign it through CurrentVariation so the hint messages refresh.
    /// </summary>
    private PuzzleVariationPanel currVariation;
    /// <summary>
    /// Stored by SetCallbacks. The save callback receives the variation list from
    /// SaveCurrentVariation, and the other two are run through postPuzzleWithCallback.
    /// </summary>
    private CommonUtils.GenericCallbackWithData onSaveCallback, onSubmitCallback, onSystemPuzzleCallback;
    /// <summary>
    /// When set, its puzzleId is passed to each recorded move, and each active panel is checked
    /// with CheckValidity before anything is posted.
    /// </summary>
    private Puzzle puzzleQuestion;
    /// <summary>
    /// Space-separated FEN fields that OnInitialBoardClick loads onto the board.
    /// </summary>
    private string initialBoardFen = "";

    public CommonUtils.GenericCallback OnDeleteMovesCallback { get; set; }

    /// <summary>
    /// Only Practice leaves out the "delete or correct" hint in the invalid-answer popup.
    /// </summary>
    private MessageDataConstants.GameQuestionType gameAnswerType = MessageDataConstants.GameQuestionType.Learn;

    #region Monobehav

    private void Awake()
    {
        boardViewScroller.gameObject.SetActive(false);
        initialBoardButton.SetActive(false);
        setInnerPanelPlacement();
    }

    private bool isPuzzleSolver, isCourseQuestion, isGameAnswer;

    public bool AddMultipleBoardViews { get; set; }

    /// <summary>
    /// The setter reruns CheckForVariationMessage, so clearing or replacing the current panel
    /// updates the hints at once.
    /// </summary>
    public PuzzleVariationPanel CurrentVariation
    {
        get => currVariation;
        set
        {
            currVariation = value;
            CheckForVariationMessage();
        }
    }

    /// <summary>
    /// Shows the "create" hint when there is no current panel or no active panel. Shows the "save"
    /// hint when a current panel exists and at least one panel is active. Both hints stay hidden in
    /// game-answer mode or while the board-view scroller is visible.
    /// </summary>
    public void CheckForVariationMessage()
    {
        createVariationMessage.SetActive(!isGameAnswer && !boardViewScroller.gameObject.activeSelf);
        saveVariationMessage.SetActive(false);
        if (currVariation != null)
        {
            var count = variationList.Count;
            for (var i = 0; i < count; i++)
                if (variationList[i].gameObject.activeSelf)
                {
                    createVariationMessage.SetActive(false);
                    saveVariationMessage.SetActive(!isGameAnswer && !boardViewScroller.gameObject.activeSelf);
                    return;
                }
        }
    }

    /// <summary>
    /// In landscape the height is forced to 500 for course questions or while board views are
    /// shown. Otherwise the size and position copy BottomBG exactly.
    /// </summary>
    public void SetPanelSizeToBottomBG()
    {
        float x = GameTableController.Instance.BottomBG.sizeDelta.x;
        float y = GameTableController.Instance.BottomBG.sizeDelta.y;
        if (GlobalData.Instance.IsLandscape)
        {
            if (isCourseQuestion || boardViewScroller.gameObject.activeSelf)
                y = 500;
        }
        (transform as RectTransform).sizeDelta = new Vector2(x, y);
        transform.localPosition = GameTableController.Instance.BottomBG.localPosition;
    }

    /// <summary>
    /// The width is read 0.2 seconds later through CallAfterDelay, not at call time. For example,
    /// with a width of 1000 the left panel gets 549 and x −225.5, and the right panel gets 449 and
    /// x 275.5, so each sits against its own edge. In game-answer mode both panels take 90% of the
    /// width, are centred, and the left panel's bottom is raised by 90. Every panel then takes the
    /// left panel's width.
    /// </summary>
    private void setInnerPanelPlacement()
    {
        Scene0Controller.Instance.CallAfterDelay(0.2f, () =>
        {
            var panelWidth = myTransform.rect.width;
            if (!isGameAnswer)
            {
                ViewUtils.SetWidth(leftPanel, panelWidth * 0.549f);
                ViewUtils.SetWidth(rightPanel, panelWidth * 0.449f);
                ViewUtils.SetXPos(leftPanel, (leftPanel.sizeDelta.x - panelWidth) * 0.5f);
                ViewUtils.SetXPos(rightPanel, (panelWidth - rightPanel.sizeDelta.x) * 0.5f);
                leftPanel.offsetMin = new Vector2(leftPanel.offsetMin.x, 0);
            }
            else
            {
                ViewUtils.SetWidth(leftPanel, panelWidth * 0.9f);
                ViewUtils.SetWidth(rightPanel, panelWidth * 0.9f);
                ViewUtils.SetXPos(leftPanel, 0);
                ViewUtils.SetXPos(rightPanel, 0);
                leftPanel.offsetMin = new Vector2(leftPanel.offsetMin.x, 90);
            }
            foreach (var v in variationList)
                v.MyWidth = leftPanel.rect.width;
        });
    }

    public void SetPuzzleQuestion(Puzzle puzzle)
    {
        puzzleQuestion = puzzle;
    }

    /// <summary>
    /// Switches into game-answer mode. It clears the old panels, stores the play callback that
    /// OnVariationPlayClick forwards to, redoes the layout for the new mode, and fills one pooled
    /// panel per supplied variation.
    /// </summary>
    public void PrepareGameAnsweringOptions<T>(List<T> puzzleVariations, MessageDataConstants.GameQuestionType gameAnswerType, CommonUtils.GenericCallbackWithData playCallback = null) where T : BasePuzzleVariation
    {
        ClearAllVariations();
        isGameAnswer = true;
        this.gameAnswerType = gameAnswerType;
        analyzeVariationPlayCallback = playCallback;
        setInnerPanelPlacement();
        foreach (var v in puzzleVariations)
        {
            var p = getNewVariation();
            p.SetPracticeGameAnswerData(v);
        }
    }

    private CommonUtils.GenericCallbackWithData analyzeVariationPlayCallback;
    public void OnVariationPlayClick(string variationName)
    {
        analyzeVariationPlayCallback?.Invoke(variationName);
    }

    /// <summary>
    /// Fills panels that already exist, matching them by name. Each panel takes the first supplied
    /// variation with an equal name, and panels with no match are left as they are. A status of 2
    /// or less counts as already answered.
    /// </summary>
    public void SetGameSavedData<T>(List<T> puzzleVariation, int puzzleStatus) where T : BasePuzzleVariation
    {
        var hasAnsweredAlready = puzzleStatus <= 2;
        foreach (var p in variationList)
            foreach (var v in puzzleVariation)
                if (p.VariationName.Equals(v.variationName))
                {
                    p.SetData(v, hasAnsweredAlready);
                    break;
                }
    }

    public void SetSavedData<T>(List<T> puzzleVariations, int puzzleStatus = 2, string initialFEN = "", bool hasBoardViews = false,
                                List<List<string[]>> recordList = null,
                                bool isGameAnalysis = false) where T : BasePuzzleVariation
    {
        // Rebuilds from scratch. When hasBoardViews is set, only the first entry becomes a panel
        // and the rest go to the board-view scroller, so the list must then hold at least one
        // entry.
        ClearAllVariations();

        var hasAnsweredAlready = puzzleStatus <= 2;
        var variationCount = hasBoardViews ? 1 : puzzleVariations.Count;
        for (var i = 0; i < variationCount; i++)
        {
            List<string[]> correspondingBoardList = null;
            if (recordList != null)
            {
                // Looks for the first recorded table whose moves match this variation's moves in
                // order. Each row is a pair of white and black cells, and the move name is the
                // eighth space-separated token of a cell. A table longer than the variation still
                // matches.
                var moveValues = puzzleVariations[i].moveNames.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
                foreach (var currList in recordList)
                {
                    var matches = true;
                    var count = 0;
                    var v = 0;
                    while (count < moveValues.Length)
                    {
                        if (v >= currList.Count)
                        {
                            matches = false;
                            break;
                        }
                        // A "..." white cell means the row begins with black's move, so no white
                        // move is used up. For example, moves "e5 Nf3" against rows ["...", "x
                        // e5"] and ["x Nf3", null] compare e5 with black in row 0, then Nf3 with
                        // white in row 1. After that count reaches 2, so the black cell is never
                        // read.
                        if (!currList[v][0].Equals("..."))
                        {
                            if (!currList[v][0].Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries)[7].Equals(moveValues[count++]))
                            {
                                matches = false;
                                break;
                            }
                        }
                        if (count < moveValues.Length)
                        {
                            if (currList[v][1] == null || !currList[v][1].Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries)[7].Equals(moveValues[count]))
                            {
                                matches = false;
                                break;
                            }
                        }
                        // The first count++ covers the black move just checked. Together with the
                        // one inside the white comparison, this advances two moves per row.
                        count++; v++;
                    }
                    if (matches)
                    {
                        correspondingBoardList = currList;
                        break;
                    }
                }
            }

            var v1 = getNewVariation();
            // For game analysis, a non-blank initial FEN is set up on the board before the panel
            // loads. White moves first when the FEN's second field is "w".
            if (isGameAnalysis && puzzleVariations[i].initialFen != null && !puzzleVariations[i].initialFen.Trim().Equals(""))
            {
                var fen = puzzleVariations[i].initialFen;
                Board.Instance.SetupInitialBoard(fen, "w".Equals(fen.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries)[1]));
            }
            v1.SetData(puzzleVariations[i], hasAnsweredAlready, correspondingBoardList);
        }
        if (hasBoardViews)
            setBoardViewData<T>(puzzleVariations.GetRange(1, puzzleVariations.Count - 1), initialFEN);
        // Status above 2 means the answer has not been given yet, so the right panel is hidden and
        // the board is locked.
        if (!hasAnsweredAlready)
        {
            rightPanel.gameObject.SetActive(false);
            Board.Instance.AlwaysDisableBoard = true;
        }
    }

    /// <summary>
    /// Loads the options into the scroller. Course questions stop the current panel, and other
    /// questions show the initial board without a click sound and offer a button to return to it.
    /// </summary>
    private void setBoardViewData<T>(List<T> boardViewList, string initialBoardView) where T : BasePuzzleVariation
    {
        boardViewScroller.SetBoardViewData(boardViewList);
        this.initialBoardFen = initialBoardView;
        initialBoardButton.SetActive(!isCourseQuestion);
        if (isCourseQuestion)
            currVariation.OnContinueStop(false);
        else
            OnInitialBoardClick(false);
    }

    public void SetSavedBoardViewAnswer(string selectedBoardView)
    {
        boardViewScroller.SetSelectedAnswer(selectedBoardView);
    }

    public bool IsCourseQuestion
    {
        get => isCourseQuestion;
        set
        {
            // The setter always hides the submit button; SetAsBoardOptionsDisplay shows it again.
            isCourseQuestion = value;
            submitButton.gameObject.SetActive(false);
            boardViewScroller.IsCourseQuestion = value;
        }
    }

    /// <summary>
    /// The label depends on isCourseQuestion, so that property must be set before this call.
    /// </summary>
    public void SetAsBoardOptionsDisplay(CommonUtils.GenericCallback onAnswerSelect)
    {
        submitButton.gameObject.SetActive(true);
        submitButton.GetComponentInChildren<Text>().text = isCourseQuestion ? "Add Board Views" : "Submit Answer";
        boardViewScroller.gameObject.SetActive(true);
        boardViewScroller.OnAnswerSelect = onAnswerSelect;
        systemPuzzleButton.SetActive(false);
    }

    /// <summary>
    /// The system-puzzle button appears only when the stored ABFeatures message enables puzzle
    /// upload.
    /// </summary>
    public void SetAsPuzzleUploader()
    {
        isPuzzleSolver = false;
        submitButton.GetComponentInChildren<Text>().text = "Challenge Friends";
        var showPuzzleUploadButton = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>().puzzleUploadEnabled;
        showSystemPuzzleButton(showPuzzleUploadButton);
    }

    public void SetAsPuzzleSolver()
    {
        isPuzzleSolver = true;
        submitButton.GetComponentInChildren<Text>().text = "Submit Answer";
        showSystemPuzzleButton(false);
    }

    /// <summary>
    /// Places both hint messages at y 90 when the button is visible and at y 40 otherwise, so they
    /// clear it.
    /// </summary>
    private void showSystemPuzzleButton(bool showButton)
    {
        systemPuzzleButton.SetActive(showButton);
        var yPos = showButton ? 90 : 40;
        ViewUtils.SetYPos(createVariationMessage.transform, yPos);
        ViewUtils.SetYPos(saveVariationMessage.transform, yPos);
    }

    public void SetCallbacks(CommonUtils.GenericCallbackWithData submitCallback, CommonUtils.GenericCallbackWithData saveCallback = null, CommonUtils.GenericCallbackWithData systemPuzzleCallback = null)
    {
        onSaveCallback = saveCallback;
        onSubmitCallback = submitCallback;
        onSystemPuzzleCallback = systemPuzzleCallback;
    }

    public bool IsValidAnswer
    {
        set
        {
            if (CurrentVariation != null)
                CurrentVariation.IsValidAnswer = value;
        }
    }

    /// <summary>
    /// Creates a pooled panel when none is current. With a name given, the panel is named name + "
    /// - " + n, where n starts at 1 and gains one for each active panel, the new one included,
    /// whose name contains that text.
    /// </summary>
    public void RecordMove(List<string[]> recordList, bool validate = false, string variationName = "")
    {
        if (CurrentVariation == null)
        {
            CurrentVariation = getNewVariation();
            if (variationName != null && variationName.Length > 0)
            {
                var size = variationList.Count;
                var variationCount = 1;
                for (var i = 0; i < size; i++)
                    if (variationList[i].gameObject.activeSelf && variationList[i].VariationName.Contains(variationName))
                        variationCount++;
                CurrentVariation.VariationName = variationName + " - " + variationCount;
            }
        }
        // Scrolls only when the list is already at the bottom, so a user who has scrolled up is
        // not moved.
        if (scroller.verticalNormalizedPosition < 0.01f) scrollDown();
        // −1 stands for "no puzzle question".
        CurrentVariation.RecordMove(recordList, validate, puzzleQuestion == null ? -1 : puzzleQuestion.puzzleId);
    }

    public void AutoCallRemoveLastMove()
    {
        CurrentVariation.AutoCallRemoveLastMove();
    }

    /// <summary>
    /// Returns an empty T when there is no current panel. The initial FEN is always read from the
    /// board, not from the panel.
    /// </summary>
    public T GetCurrentVariation<T>() where T : BasePuzzleVariation, new()
    {
        if (currVariation != null)
        {
            var t = new T
            {
                variationName = currVariation.VariationName,
                moveNames = currVariation.MoveValueListString,
                moveNotations = currVariation.MoveNotationListString,
                initialFen = Board.Instance.InitialFEN
            };
            return t;
        }
        return new T();
    }

    /// <summary>
    /// Reuses the first inactive panel, which keeps its earlier name. If none is free it
    /// instantiates one named "V-" + (count of panels + 1), since all existing ones are active.
    /// Making it the last sibling puts it at the end of the list.
    /// </summary>
    private PuzzleVariationPanel getNewVariation()
    {
        PuzzleVariationPanel v = null;
        var count = variationList.Count;
        var variationCount = 1;
        for (var i = 0; i < count; i++)
        {
            if (!variationList[i].gameObject.activeSelf)
            {
                v = variationList[i];
                break;
            }
            else
                variationCount++;
        }
        if (v == null)
        {
            v = PrefabHandler.Instance.getNewPrefab<PuzzleVariationPanel>(variationParent);
            ViewUtils.SetWidth(v.transform, leftPanel.sizeDelta.x);
            v.VariationName = "V-" + variationCount;
            variationList.Add(v);
        }
        v.MyPuzzleSolver = this;
        v.ClearAnswerValidation();
        v.gameObject.SetActive(true);
        v.transform.SetAsLastSibling();
        v.IsCourseQuestion = isCourseQuestion;
        v.IsBoardViewDisplay = boardViewScroller.gameObject.activeSelf;
        return v;
    }

    /// <summary>
    /// Stops every active panel except exceptMe and the current one with OnContinueStop(false). A
    /// failure on one panel is logged and the loop goes on. The current panel, unless it is
    /// exceptMe, then gets OnContinueStop(true). Passing null stops all panels in this way.
    /// </summary>
    public void StopAllOtherVariations(PuzzleVariationPanel exceptMe)
    {
        var count = variationList.Count;
        for (var i = 0; i < count; i++)
            try
            {
                var v = variationList[i];
                if (v.gameObject.activeSelf && !v.Equals(exceptMe))
                    if (CurrentVariation == null || !CurrentVariation.Equals(v))
                        v.OnContinueStop(false);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.Message);
            }
        if (CurrentVariation != null && !CurrentVariation.Equals(exceptMe))
            CurrentVariation.OnContinueStop(true);
    }

    public void EnableButtonsOnPlay(bool isPlaying)
    {
        var count = variationList.Count;
        for (var i = 0; i < count; i++)
        {
            var v = variationList[i];
            if (v.gameObject.activeSelf)
                v.EnableButtonsOnPlay(isPlaying);
        }
    }

    /// <summary>
    /// Only the current panel is saved.
    /// </summary>
    public void SaveAllVariations(bool sendSaveMessage)
    {
        if (CurrentVariation != null)
            CurrentVariation.ContinueSave(sendSaveMessage);
    }

    /// <summary>
    /// Passes every variation to the save callback, then clears the current panel so the next
    /// recorded move starts a new variation.
    /// </summary>
    public void SaveCurrentVariation(bool sendSaveMessage)
    {
        if (sendSaveMessage)
            onSaveCallback?.Invoke(GetPuzzleVariations<PuzzleVariation>());
        CurrentVariation = null;
    }

    public void OnInitialBoardClick(bool playSound)
    {
        if (playSound)
            AudioObject.Instance.PlayButtonClick();
        // Locks all board views before restoring the stored initial position.
        boardViewScroller.MakeAllViewsNonEditable();
        Board.Instance.setupBoard(initialBoardFen.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries), true, true);
    }

    public void OnSystemPuzzleClick()
    {
        AudioObject.Instance.PlayButtonClick();
        postPuzzleWithCallback(onSystemPuzzleCallback);
    }

    public bool WaitingForValidateResponse { get; set; }

    /// <summary>
    /// Ignored while a validation reply is pending. Posting is attempted first. For course
    /// questions the button then toggles between two states even if validation showed a popup. With
    /// board views present, it returns to editing the first panel and clears the views. Otherwise
    /// it disables that panel's play buttons and switches the scroller to adding board views.
    /// </summary>
    public void OnSubmitClick()
    {
        if (WaitingForValidateResponse) return;
        AudioObject.Instance.PlayButtonClick();
        if (isCourseQuestion || !HasAnyActiveBoardView)
            StopAllOtherVariations(null);
        postPuzzleWithCallback(onSubmitCallback);

        if (isCourseQuestion)
        {
            if (HasAnyActiveBoardView)
            {
                CurrentVariation = variationList[0];
                CurrentVariation.OnContinueStop(false);
                CurrentVariation.EnablePlayButtons = true;
                submitButton.GetComponentInChildren<Text>().text = "Add Board Views";
                boardViewScroller.ClearAll();
            }
            else
            {
                if (variationList.Count > 0)
                    variationList[0].EnablePlayButtons = false;
                submitButton.GetComponentInChildren<Text>().text = "Edit Moves";
                boardViewScroller.AddingBoardView();
            }
        }
    }
    public bool HasAnyActiveBoardView => boardViewScroller.HasAnyActiveBoardView;

    /// <summary>
    /// Does nothing without a callback. The first active panel that fails validation shows a popup
    /// and aborts; an empty CheckValidity message on an answer marked invalid still counts as
    /// failing. In solver mode an empty list also shows a popup instead of calling back.
    /// </summary>
    private void postPuzzleWithCallback(CommonUtils.GenericCallbackWithData callback)
    {
        if (callback != null)
        {
            if (puzzleQuestion != null)
            {
                var count = variationList.Count;
                for (var i = 0; i < count; i++)
                {
                    var v = variationList[i];
                    if (v.gameObject.activeSelf)
                    {
                        var msg = v.CheckValidity(puzzleQuestion);
                        if (msg.Length == 0 && !v.IsValidAnswer)
                            msg = "The given answer is Invalid.";
                        if (msg.Length > 0)
                        {
                            if (gameAnswerType != MessageDataConstants.GameQuestionType.Practice)
                                msg += "\nPlease either DELETE <0> or CORRECT it.".Replace("<0>", v.VariationName);
                            var ip = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
                            ip.SetMessage("Invalid '" + v.VariationName + "'", msg, "Okay");
                            ip.showPopup();
                            return;
                        }
                    }
                }
            }
            var pvList = GetPuzzleVariations<PuzzleVariation>();
            if (isPuzzleSolver && pvList.Count == 0)
            {
                var ip = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
                ip.SetMessage("No Solutions", "Please provide solution for the puzzle", "Okay");
                ip.showPopup();
            }
            else
                callback(pvList);
        }
    }

    public void OnSuccessfullAnswerSubmit()
    {
        CurrentVariation = null;
    }

    /// <summary>
    /// Collects active panels with non-empty moves in list order. A later panel with the same moves
    /// as an earlier one is skipped, so the first one wins. invalidMoveNo is 0 for a valid answer
    /// and 1 otherwise.
    /// </summary>
    public List<T> GetPuzzleVariations<T>(bool isQuestion = false, bool addBoardViewData = false) where T : BasePuzzleVariation, new()
    {
        var list = new List<T>();
        var movesCheck = new List<string>();
        var count = variationList.Count;
        for (var i = 0; i < count; i++)
        {
            var v = variationList[i];
            if (v.gameObject.activeSelf)
            {
                var moveNames = v.MoveNames;
                if (!movesCheck.Contains(moveNames))
                    if (moveNames != null && moveNames.Length > 0)
                    {
                        var t = new T
                        {
                            variationName = v.VariationName,
                            moveNames = moveNames,
                            moveNotations = v.MoveNotations,
                            invalidMoveNo = v.IsValidAnswer ? 0 : 1
                        };
                        list.Add(t);
                        movesCheck.Add(moveNames);
                    }
            }
        }
        // The board-view scroller adds its data to the list itself.
        if (addBoardViewData)
            boardViewScroller.GetBoardViewData(list);
        return list;
    }

    /// <summary>
    /// Uses the same filtering as GetPuzzleVariations but joins each toJSON result with the
    /// delimiter and trims the trailing one. For example, two entries with ";" give "A;B", and no
    /// entries give "".
    /// </summary>
    public string GetPuzzleVariationListString<T>(string delimiter) where T : BasePuzzleVariation, new()
    {
        var list = "";
        var movesCheck = new List<string>();
        var count = variationList.Count;
        for (var i = 0; i < count; i++)
        {
            var v = variationList[i];
            if (v.gameObject.activeSelf)
            {
                var moveNames = v.MoveNames;
                if (!movesCheck.Contains(moveNames))
                    if (moveNames != null && moveNames.Length > 0)
                    {
                        var t = new T
                        {
                            variationName = v.VariationName,
                            moveNames = moveNames,
                            moveNotations = v.MoveNotations
                        };
                        list += t.toJSON() + delimiter;
                        movesCheck.Add(moveNames);
                    }
            }
        }
        if (list.Length == 0)
            return list;
        return list.Substring(0, list.Length - delimiter.Length);
    }

    public bool HasBoardViewData => boardViewScroller.HasBoardViewData;

    public bool HasCorrectAnswerBoardView => boardViewScroller.HasCorrectAnswerBoardView;

    public string GetCorrectAnswerBoardView()
    {
        return boardViewScroller.GetCorrectAnswerBoardView();
    }

    /// <summary>
    /// The order is: clear board views, stop all panels, then call RemoveMe on each active panel.
    /// </summary>
    public void ClearAllVariations()
    {
        boardViewScroller.ClearAll();
        StopAllOtherVariations(null);
        var count = variationList.Count;
        for (var i = 0; i < count; i++)
        {
            if (variationList[i].gameObject.activeSelf)
                variationList[i].RemoveMe();
        }
    }

    public bool HasAnyVariation
    {
        get
        {
            var size = variationList.Count;
            for (var i = 0; i < size; i++)
                if (variationList[i].gameObject.activeSelf) return true;
            return false;
        }
    }

    /// <summary>
    /// True as soon as any active panel reports that it is not saved.
    /// </summary>
    public bool HasAnyUnsavedVariation
    {
        get
        {
            var count = variationList.Count;
            for (var i = 0; i < count; i++)
                if (variationList[i].gameObject.activeSelf && !variationList[i].IsSaved) return true;
            return false;
        }
    }

    /// <summary>
    /// Waits 0.1 seconds before jumping to the bottom (0 is the bottom of a vertical ScrollRect).
    /// </summary>
    private void scrollDown()
    {
        Scene0Controller.Instance.CallAfterDelay(0.1f, () =>
        {
            scroller.verticalNormalizedPosition = 0;
        });
    }

    #endregion
}
