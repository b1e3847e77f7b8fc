/*
 * Shows a chess game's move tree as clickable rich text, keeps the board in step with the selected
 * move, and edits the tree (new moves, variations, comments, symbols, deletions), sending each
 * change as a coaching message when GameTableController asks for it. The tree lives in
 * pgnLinkData.MovesList as three parallel lists per level: an entry kind ("Moves", "SubVariation"
 * or "Annotation"), its value (a link ID string, a nested tree of the same shape, or comment text)
 * and a NodeVisitState. htmlMoveList is rendered from that tree and then patched in place to
 * highlight the selection; edits change the tree, then regenerate or patch the HTML. A selection
 * goes through SelectNotation (board) and then ShowSelection (highlight, coaching messages,
 * selectedVariation), and arrow keys, playback and edits all read selectedVariation and
 * pgnText.SelectedLinkID, so SetPGNData has to run before any of them.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using DG.Tweening;
using Messages;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PGNHolder : MonoBehaviour
{
    [SerializeField] private OpenHyperlinks pgnText;
    [SerializeField] private GameObject refreshButton;
    [SerializeField] private GameObject textBeforeButton;
    [SerializeField] private GameObject textAfterButton;
    [SerializeField] private GameObject annotationButton;
    [SerializeField] private GameObject leftMoveButton;
    [SerializeField] private GameObject playButton;
    [SerializeField] private GameObject stopButton;
    [SerializeField] private GameObject rightMoveButton;
    [SerializeField] private GameObject deleteVariationButton;
    [SerializeField] private GameObject flipButton;
    [SerializeField] private GameObject exportButton;
    [SerializeField] private Image disabledLayer;
    [SerializeField] private GameObject bottomBar;
    
    [SerializeField] private ScrollRect scroller;
    [SerializeField] private RectTransform contentTransform;

    /// <summary>
    /// The game being shown. It is null after clearPGNData until SetPGNData stores new data, and
    /// most members use it without a null check, so they need SetPGNData to have run first.
    /// </summary>
    private PGNLinkData pgnLinkData;
    /// <summary>
    /// Link IDs of the "Moves" entries at the one tree level that holds the current selection, in
    /// order, filled by setSelectedVariation. Empty means nothing is selected. Arrow keys and
    /// playback step through this list, so the moves of a nested variation are never part of it.
    /// </summary>
    private List<string> selectedVariation = new List<string>();
    /// <summary>
    /// The rich text given to pgnText. Besides what PGNLinkData generates, it can hold the
    /// selection markup added by ShowSelection and the green markup for moves shown to students,
    /// and several methods find links in it by plain string search.
    /// </summary>
    private string htmlMoveList = "";
    /// <summary>
    /// Set by createVisitedMoveList when it marks the selected move, then read by ShowSelection to
    /// choose the green highlight and the selectForStudents flag. SelectNotation and ShowSelection
    /// reset it to NotVisited so a stale value does not carry over to the next selection.
    /// </summary>
    private PGNLinkData.NodeVisitState newNodeVisitState = PGNLinkData.NodeVisitState.NotVisited;
    /// <summary>
    /// Cleared by ShowSelection and set by createVisitedMoveList when a student-visited variation
    /// follows the selected move. ShowSelection passes it on as the broadcast flag and to
    /// updateStudentPGN.
    /// </summary>
    private bool visitedMainLineAfterSub;
    
    /// <summary>
    /// An annotation received through OnMoveAnnotation. While it is set, iterateToAddText writes
    /// its text directly instead of opening the text popup, and clears it once the target move is
    /// found.
    /// </summary>
    private MoveAnnotation moveAnnotation = null;

    /// <summary>
    /// Run by OnRefreshClick only while the refresh button is shown, which SetAsCourseGameAnswer
    /// does for Learn questions.
    /// </summary>
    private CommonUtils.GenericCallback refreshClickCallback = null;
    /// <summary>
    /// Invoked by link clicks and by the arrow handlers before they change the selection;
    /// SetPGNData sets it for each game.
    /// </summary>
    private CommonUtils.GenericCallback onNotationClickCallback = null;

    private void Awake()
    {
        if (GameTableController.Instance.IsOnlineCoaching)
        {
            flipButton.gameObject.SetActive(false);
        }
        // Alpha is 0 in online coaching on the game table, so the layer is invisible when it is
        // later shown there; elsewhere it dims the list at 0.25.
        ViewUtils.SetAlpha(disabledLayer, (BaseController.Instance is GameTableController) && GameTableController.Instance.IsOnlineCoaching ? 0 : 0.25f);
        // Setting false registers the keyboard shortcuts and the link-click callback and hides the
        // disabled layer.
        DisablePGNHolder = false;
    }
    
    /// <summary>
    /// Registers eleven key combinations. removeShortcuts lists the same eleven, so the two lists
    /// have to be kept in step.
    /// </summary>
    private void addShortcuts()
    {
        List<ShortcutsLayer.ShortcutCallback> shortcutList = new List<ShortcutsLayer.ShortcutCallback>()
        {
            new ShortcutsLayer.ShortcutCallback()
            {
                callback = OnRefreshClick,
                keyCombinations = new List<KeyCode>
                {
                    KeyCode.LeftControl,
                    KeyCode.R
                },
                description = "Refresh the Game"
            },
            new ShortcutsLayer.ShortcutCallback()
            {
                callback = OnLeftArrowClick,
                keyCombinations = new List<KeyCode>
                {
                    KeyCode.LeftArrow
                },
                description = "Previous Move"
            },
            new ShortcutsLayer.ShortcutCallback()
            {
                callback = OnRightArrowClick,
                keyCombinations = new List<KeyCode>
                {
                    KeyCode.RightArrow
                },
                description = "Next Move"
            },
            new ShortcutsLayer.ShortcutCallback()
            {
                callback = OnDownArrowClick,
                keyCombinations = new List<KeyCode>
                {
                    KeyCode.DownArrow
                },
                description = "Get Into Variation"
            },
            new ShortcutsLayer.ShortcutCallback()
            {
                callback = OnTextBeforeClick,
                keyCombinations = new List<KeyCode>
                {
                    KeyCode.LeftAlt,
                    KeyCode.LeftArrow
                },
                description = "Add Text before"
            },
            new ShortcutsLayer.ShortcutCallback()
            {
                callback = OnTextAfterClick,
                keyCombinations = new List<KeyCode>
                {
                    KeyCode.LeftAlt,
                    KeyCode.RightArrow
                },
                description = "Add Text after"
            },
            new ShortcutsLayer.ShortcutCallback()
            {
                callback = OnAnnotationClick,
                keyCombinations = new List<KeyCode>
                {
                    KeyCode.LeftAlt,
                    KeyCode.UpArrow
                },
                description = "Add Annotation Symbol"
            },
            new ShortcutsLayer.ShortcutCallback()
            {
                callback = OnExportClick,
                keyCombinations = new List<KeyCode>
                {
                    KeyCode.LeftControl,
                    KeyCode.S
                },
                description = "Export to a PGN file"
            },
            new ShortcutsLayer.ShortcutCallback()
            {
                callback = OnDeleteVariationClick,
                keyCombinations = new List<KeyCode>
                {
                    KeyCode.Delete
                },
                description = "Delete Moves"
            },
            new ShortcutsLayer.ShortcutCallback()
            {
                callback = () =>
                {
                    // Ctrl+Delete deletes from the selected move onward with no confirmation
                    // popup, unlike the Delete key, which goes through OnDeleteVariationClick.
                    DeleteVariation(false, pgnText.SelectedLinkID);
                },
                keyCombinations = new List<KeyCode>
                {
                    KeyCode.LeftControl,
                    KeyCode.Delete
                },
                description = "Delete all the moves from the selection"
            },
            new ShortcutsLayer.ShortcutCallback()
            {
                callback = () =>
                {
                    // Shift+Delete removes the whole line that holds the selection, also without
                    // confirmation.
                    DeleteVariation(true, pgnText.SelectedLinkID);
                },
                keyCombinations = new List<KeyCode>
                {
                    KeyCode.LeftShift,
                    KeyCode.Delete
                },
                description = "Delete full variation"
            }
        };
        ShortcutsLayer.Instance.AddShortcutCallback(shortcutList);
    }

    /// <summary>
    /// Removes by key combination, mirroring the eleven entries registered in addShortcuts. It is
    /// called when the holder is disabled and from OnDisable.
    /// </summary>
    private void removeShortcuts()
    {
        List<List<KeyCode>> removeKeyCombinations = new List<List<KeyCode>>()
        {
            new List<KeyCode>
            {
                KeyCode.LeftControl,
                KeyCode.R
            },
            new List<KeyCode>
            {
                KeyCode.LeftArrow
            },
            new List<KeyCode>
            {
                KeyCode.RightArrow
            },
            new List<KeyCode>
            {
                KeyCode.DownArrow
            },
            new List<KeyCode>
            {
                KeyCode.LeftAlt,
                KeyCode.LeftArrow
            },
            new List<KeyCode>
            {
                KeyCode.LeftAlt,
                KeyCode.RightArrow
            },
            new List<KeyCode>
            {
                KeyCode.LeftAlt,
                KeyCode.UpArrow
            },
            new List<KeyCode>
            {
                KeyCode.LeftControl,
                KeyCode.S
            },
            new List<KeyCode>
            {
                KeyCode.Delete
            },
            new List<KeyCode>
            {
                KeyCode.LeftControl,
                KeyCode.Delete
            },
            new List<KeyCode>
            {
                KeyCode.LeftShift,
                KeyCode.Delete
            }
        };
        ShortcutsLayer.Instance.RemoveShortcutCallback(removeKeyCombinations);
    }
    
    /// <summary>
    /// Shows or hides toolbar buttons by question type. Every course answer hides export. Learn
    /// hides flip, text and symbol buttons but keeps delete and shows refresh; Analyze hides those
    /// and delete too; any other type shows all editing buttons including delete and hides refresh.
    /// Outside courses export is shown and refresh hidden. The refresh callback is stored in every
    /// case but fires only while refresh is visible.
    /// </summary>
    public void SetAsCourseGameAnswer(bool isCourseAnswer, MessageDataConstants.GameQuestionType gameQuestionType, CommonUtils.GenericCallback refreshCallback = null)
    {
        refreshClickCallback = refreshCallback;
        if (isCourseAnswer)
        {
            exportButton.SetActive(false);
            bool isLearn = gameQuestionType == MessageDataConstants.GameQuestionType.Learn;
            bool isAnalyze = gameQuestionType == MessageDataConstants.GameQuestionType.Analyze;
            
            flipButton.SetActive(!(isLearn || isAnalyze));
            textAfterButton.SetActive(!(isLearn || isAnalyze));
            textBeforeButton.SetActive(!(isLearn || isAnalyze));
            annotationButton.SetActive(!(isLearn || isAnalyze));
            
            deleteVariationButton.SetActive(!isAnalyze);
            
            refreshButton.SetActive(isLearn);
        }
        else
        {
            exportButton.SetActive(true);
            refreshButton.SetActive(false);
        }
    }
    
    /// <summary>
    /// Loads a game and rebuilds all state: clearPGNData wipes the previous game, the HTML is
    /// regenerated, and selectedVariation is emptied before a selection is made according to
    /// selection. SelectNone, or a game with no moves, resets the board to the initial FEN and
    /// sends the setup message. AsItIs makes no selection and leaves the board alone, for callers
    /// such as insertMove that highlight a move themselves.
    /// </summary>
    public void SetPGNData(PGNLinkData data, bool hideExportButton, SelectionType selection = SelectionType.SelectLast, CommonUtils.GenericCallback onNotationClickCallback = null)
    {
        clearPGNData();
        pgnLinkData = data;
        htmlMoveList = data.GetHtmlMoveListString();
        this.onNotationClickCallback = onNotationClickCallback;
        
        selectedVariation.Clear();
        
        // Export is shown unless the caller hides it; in a tournament game (TournamentID above 0)
        // it is further limited to arbiters and non-spectators.
        exportButton.SetActive(!hideExportButton && (GameTableController.Instance.TournamentID <= 0 || Utilities.IsTournamentArbiter(GameTableController.Instance.GetTournamentItem()) || !GameTableController.Instance.IsSpectator));
        // While disabled, links render without a click callback, so clicking cannot change the
        // selection.
        if (DisablePGNHolder)
        {
            pgnText.SetData(htmlMoveList);
        }
        else
        {
            pgnText.SetData(htmlMoveList, onNotationClicked);    
        }

        if (selection == SelectionType.SelectNone || !HasAnalysisMove)
        {
            clearAllSelection(true);
        }
        else if (selection == SelectionType.SelectFirst)
        {
            // The move is not played: the board is set up from the link, and its line is marked
            // explicitly.
            selectFirstNotation(false, true);
        }
        else if (selection == SelectionType.SelectLast)
        {
            // selectLastNotation looks only at the top level, so this selects the last main-line
            // move, not the end of a variation.
            selectLastNotation();
        }
    }
    
    /// <summary>
    /// True when some move is selected, because selectedVariation is filled only when a selection
    /// is marked.
    /// </summary>
    public bool HasSelectedAnalysisMove
    {
        get { return selectedVariation != null && selectedVariation.Count > 0; }
    }
    
    /// <summary>
    /// True when there is a selection and it is not the first main-line move, so a selection inside
    /// a variation also counts.
    /// </summary>
    public bool HasSelectedAboveFirstMove
    {
        get
        {
            if (HasSelectedAnalysisMove)
            {
                for(int i = 0, size = pgnLinkData.MovesList[0].Count; i < size; i++)
                {
                    if ("Moves".Equals(pgnLinkData.MovesList[0][i]))
                    {
                        // Only the first top-level move is compared; the loop returns as soon as
                        // it reaches it.
                        return !pgnText.SelectedLinkID.Equals(pgnLinkData.MovesList[1][i]);
                    }
                }
            }

            return false;
        }
    }
    
    /// <summary>
    /// True when the top level has at least one entry; every nested entry sits inside a top-level
    /// variation, so an empty top level means an empty tree.
    /// </summary>
    public bool HasAnalysisMove
    {
        get { return pgnLinkData != null && pgnLinkData.MovesList != null && pgnLinkData.MovesList.Count > 0 && pgnLinkData.MovesList[0].Count > 0; }
    }

    /// <summary>
    /// Checks the top level only. A nested variation exists only inside a top-level one, so the
    /// result still answers whether the tree has any variation.
    /// </summary>
    public bool HasVariations
    {
        get
        {
            if (HasAnalysisMove)
            {
                for (int i = 0, size = pgnLinkData.MovesList[0].Count; i < size; i++)
                {
                    if ("SubVariation".Equals(pgnLinkData.MovesList[0][i]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// A null or empty linkID falls back to the current selection. The search goes two levels deep:
    /// a top-level move gives false, a move directly inside a top-level variation gives true, and
    /// any deeper or unknown link gives false.
    /// </summary>
    public bool IsSubVariation(string linkID = "")
    {
        if (linkID == null || linkID.Length == 0)
        {
            linkID = pgnText.SelectedLinkID;
        }

        if (HasAnalysisMove && (linkID != null && linkID.Length > 0))
        {
            for(int i = 0, size = pgnLinkData.MovesList[0].Count; i < size; i++)
            {
                if ("Moves".Equals(pgnLinkData.MovesList[0][i]))
                {
                    if (linkID.Equals(pgnLinkData.MovesList[1][i]))
                    {
                        return false;
                    }
                }
                else if ("SubVariation".Equals(pgnLinkData.MovesList[0][i]))
                {
                    // The value of a "SubVariation" entry is itself a three-list tree of the same
                    // shape.
                    List<List<object>> subList = (List<List<object>>)pgnLinkData.MovesList[1][i];
                    for (int j = 0, subSize = subList[0].Count; j < subSize; j++)
                    {
                        if ("Moves".Equals(subList[0][j]) && linkID.Equals(subList[1][j]))
                        {
                            return true;
                        }
                    }
                }
            }
        }
        
        return false;
    }

    public string CoachingSelectedLink
    {
        get { return pgnText.SelectedLinkID; }
    }

    /// <summary>
    /// Resets the board to InitialFEN with the current orientation, passing sendFenSetup through as
    /// the board's last argument.
    /// </summary>
    private void setInitialSetup(bool sendFenSetup)
    {
        Board.Instance.SetupInitialBoard(Board.Instance.InitialFEN, Board.Instance.AmIWhite, 0, true, sendFenSetup);
    }

    /// <summary>
    /// Selects the first top-level move. With playMove true the move is played on the board from
    /// its current position instead of setting up the board from the link, and ShowSelection then
    /// skips marking the line, which is what markVariation makes up for.
    /// </summary>
    private void selectFirstNotation(bool playMove, bool markVariation)
    {
        List<List<object>> moveList = pgnLinkData.MovesList;
        if (moveList.Count > 0)
        { 
            for(int i = 0, size = moveList[0].Count; i < size; i++)
            { 
                if ("Moves".Equals(moveList[0][i]))
                { 
                    string linkID = "" + moveList[1][i];
                    SelectNotation(linkID, playMove);
                    if (markVariation)
                    {
                        // Needed when playMove is true; when it is false, ShowSelection has
                        // already marked the same line.
                        markSelectedVariation(-1, linkID, pgnLinkData.MovesList);
                    }
                    break;
                }
            }
        }
    }
    
    /// <summary>
    /// Walks backwards to the last top-level "Moves" entry, skipping trailing variations and
    /// comments, and selects it by setting up the board rather than playing it.
    /// </summary>
    private void selectLastNotation()
    {
        List<List<object>> moveList = pgnLinkData.MovesList;
        if (moveList.Count > 0)
        {
            for (int i = moveList[0].Count - 1; i >= 0; i --)
            {
                if ("Moves".Equals(moveList[0][i]))
                {
                    string linkID = "" + moveList[1][i];
                    SelectNotation(linkID, false);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The link ID comes from the TMP link info and is used as it is; the click callback runs
    /// first.
    /// </summary>
    private void onNotationClicked(TMP_LinkInfo linkInfo)
    {
        onNotationClickCallback?.Invoke();
        SelectNotation(linkInfo.GetLinkID(), false);
    }

    /// <summary>
    /// Moves the board to the given link and highlights it. With no moves it resets the board and
    /// returns true. When the link is empty, is not in htmlMoveList, or there is no Board, it
    /// clears the selection, resets the board and returns false. Otherwise it returns the result of
    /// ShowSelection. The link ID is a space-separated record: field 1 holds "w" or "b", and field
    /// 7 is what the board gets when the move is played.
    /// </summary>
    public bool SelectNotation(string fenString, bool isPlaying = false)
    {
        if (!HasAnalysisMove)
        {
            clearAllSelection();
            return true;
        }
        
        if (fenString != null && fenString.Length > 0)
        {
            // A plain substring test on the rendered HTML, so any text that contains fenString
            // passes here; ShowSelection then looks for the exact link tag and returns false if it
            // is absent.
            if (!htmlMoveList.Contains(fenString))
            {
                clearAllSelection();
                return false;
            }
            
            if (Board.Instance != null)
            { 
                if (Board.Instance.IsAnalysis)
                {
                    Board.Instance.ClearRecordList();
                }
            
                // The board work below runs with ControllingCoachID set to -1, and the saved value
                // is restored before SaveAllVariations, so this assignment and the restore below
                // stay paired.
                long coachID = GameTableController.Instance.ControllingCoachID;
            
                GameTableController.Instance.ControllingCoachID = -1;
                if (!isPlaying)
                { 
                    string[] fen = fenString.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries);
                    // For a move inside a variation of an Analyze question, field 1 is flipped and
                    // the board is set up as a new start position. Example: "w" in field 1 becomes
                    // "b" and the board gets false for its white flag; "b" becomes "w" and the
                    // board gets true.
                    if (IsSubVariation(fenString) && GameTableController.Instance.GetGameQuestionType == MessageDataConstants.GameQuestionType.Analyze)
                    {
                        fen[1] = "w".Equals(fen[1]) ? "b" : "w";
                        Board.Instance.SetupInitialBoard(Utilities.GetFENStringFromArray(fen), "w".Equals(fen[1]), 0, true, true);
                    }
                    else
                    {
                        Board.Instance.setupBoard(fen, true, true);
                    }
                }
                else
                {
                    // This split uses a single space, unlike the others, and field 7 is handed to
                    // the board as the move to play.
                    Board.Instance.makeMovePawnRequest(fenString.Split(' ')[7], true, true);
                }
            
                GameTableController.Instance.ControllingCoachID = coachID;
                GameTableController.Instance.SaveAllVariations();
                // Reset before ShowSelection so that only a value set by createVisitedMoveList
                // during this selection reaches the highlight logic.
                newNodeVisitState = PGNLinkData.NodeVisitState.NotVisited;

                return ShowSelection(fenString, isPlaying);
            }
        }
        
        clearAllSelection();
        return false;
    }
    
    /// <summary>
    /// Clears selectedVariation and the highlight, re-renders the list, resets the board to the
    /// initial position and sends an empty-link selection with broadcast and selectForStudents both
    /// true.
    /// </summary>
    private void clearAllSelection(bool sendSetupFenMessage = false)
    {
        selectedVariation.Clear();
        clearCurrentSelection(true);
        setInitialSetup(sendSetupFenMessage);
        sendSelectMoveMessage("", true, true);
    }
    
    /// <summary>
    /// Highlights the link in htmlMoveList and, in coaching, updates visit states and sends the
    /// selection. The HTML is edited by position: any old highlight is stripped, the index is found
    /// again, and then the link's inner text is wrapped, so &lt;link="X"&gt;e4&lt;/link&gt; becomes
    /// &lt;link="X"&gt;&lt;color=#FFFFFF&gt;&lt;b&gt;&lt;size=27&gt;e4&lt;/size&gt;&lt;/b&gt;&lt;/color&gt;&lt;/link&gt;.
    /// When not playing, the line that holds the move is marked into selectedVariation.
    /// </summary>
    private bool ShowSelection(string linkID, bool isPlaying)
    {
        if (linkID == null || linkID.Length < 5)        //Instead of FEN "EMPTY" allow to have empty links
        {
            return false;
        }
        
        // With no moves there is nothing to highlight, and returning true lets callers treat it as
        // success.
        if (!HasAnalysisMove)
        {
            return true;
        }
        
        // The search uses the full opening tag, so an ID that is a prefix of another ID does not
        // match the longer one.
        string linkIDHtmlString = "<link=\"" + linkID + "\">";
        int selectedIndex = htmlMoveList.IndexOf(linkIDHtmlString);
        if (selectedIndex < 0)
        {
            return false;
        }

        // Cleared before createVisitedMoveList, which may set it, so each selection starts from
        // false.
        visitedMainLineAfterSub = false;
        
        // Only an online coach outside a coaching task marks visit states. The walk starts at the
        // top level with the initial FEN as the previous link and VisitedForStudents as the
        // previous state.
        if (GameTableController.Instance.AmIOnlineCoach && !GameTableController.Instance.IsCoachingTask)
        {
            createVisitedMoveList(linkID, Board.Instance.InitialFEN, PGNLinkData.NodeVisitState.VisitedForStudents, false, false, pgnLinkData.MovesList);
        }
        
        // Passing false means the HTML is re-rendered once at the end instead of twice.
        clearCurrentSelection(false);
        selectedIndex = htmlMoveList.IndexOf(linkIDHtmlString);       //Updating the index as required after removing selection HTML tags

        string textColor = "<color=#FFFFFF>";
        string textSize = "<size=27>";
        string textSizeEnd = "</size></b></color>";
        string closingLink = "</link>";

        // In a coaching task both the student highlight and the select messages are skipped.
        if (!GameTableController.Instance.IsCoachingTask)
        {
            string prevHtmlString = htmlMoveList.Substring(0, selectedIndex);
            // Searches only the last 15 + 2 characters before the link (the green tag's length
            // plus 2) to tell whether this link is already wrapped in the green student highlight.
            // Example: with the link at index 100 the search starts at 100 - 15 - 2 = 83.
            int closingHighlightIndex = prevHtmlString.IndexOf("<color=#00FF00>", prevHtmlString.Length - "<color=#00FF00>".Length - 2);
            if (closingHighlightIndex < 0)
            {
                // A move first shown to students in live coaching gets the green wrap around its
                // whole link element up to </link>, and the student PGN is sent.
                if (newNodeVisitState == PGNLinkData.NodeVisitState.VisitedForStudents && GameTableController.Instance.IsLiveCoaching)
                {
                    int index = htmlMoveList.IndexOf(closingLink, selectedIndex) + closingLink.Length;
                    string subString = htmlMoveList.Substring(selectedIndex, index - selectedIndex);
                    htmlMoveList = prevHtmlString + "<color=#00FF00>" + subString + "</color>" + htmlMoveList.Substring(index);
                    // The inserted tag moved the link to the right by its length, and the
                    // insertion below relies on this index.
                    selectedIndex += "<color=#00FF00>".Length;
                    updateStudentPGN(visitedMainLineAfterSub);
                }
                // selectForStudents is true only when createVisitedMoveList has just made the move
                // visible to students.
                sendSelectMoveMessage(linkID, visitedMainLineAfterSub, newNodeVisitState == PGNLinkData.NodeVisitState.VisitedForStudents);

                newNodeVisitState = PGNLinkData.NodeVisitState.NotVisited;
            }
            else
            {
                // The link is already green, so the selection goes out with broadcast and
                // selectForStudents both true.
                sendSelectMoveMessage(linkID, true, true);
            }
        }
        
        // The selection markup goes inside the link tag, around the text up to the first </link>
        // after it.
        int insertIndex = selectedIndex + linkIDHtmlString.Length;
        int closingIndex = htmlMoveList.IndexOf(closingLink, insertIndex, StringComparison.InvariantCultureIgnoreCase);
        
        string start = htmlMoveList.Substring(0, insertIndex);
        string insert = htmlMoveList.Substring(insertIndex, closingIndex - insertIndex);
        string end = htmlMoveList.Substring(closingIndex);
        
        htmlMoveList = start + textColor + "<b>" + textSize + insert + textSizeEnd + end;
        
        pgnText.SetData(htmlMoveList);
        pgnText.SelectedLinkID = linkID;
        
        // During playback selectedVariation is left as it is, so stepping continues through the
        // same line.
        if (!isPlaying)
        {
            markSelectedVariation(-1, linkID, pgnLinkData.MovesList);
        }
        
        return true;
    }

    /// <summary>
    /// Removes the selection markup added by ShowSelection and clears pgnText.SelectedLinkID even
    /// when no markup is found. Only the first white colour tag is handled, so the HTML is expected
    /// to hold at most one selection.
    /// </summary>
    private void clearCurrentSelection(bool setHtmlMoveList)
    {
        string textColor = "<color=#FFFFFF>";
        string textSize = "<size=27>";
        string textSizeEnd = "</size></b></color>";
        
        int currentSelectionStart = htmlMoveList.IndexOf(textColor, StringComparison.InvariantCultureIgnoreCase);
        if (currentSelectionStart > - 1)
        {
            // The first </color> after the start is the one that closes the selection markup,
            // because the tags opened after the colour are <b> and <size>.
            int textColorEnd = htmlMoveList.IndexOf("</color>", currentSelectionStart, StringComparison.InvariantCultureIgnoreCase) + "</color>".Length;
            
            string start = htmlMoveList.Substring(0, currentSelectionStart);
            string insert = htmlMoveList.Substring(currentSelectionStart, textColorEnd - currentSelectionStart);
            string end = htmlMoveList.Substring(textColorEnd);

            // Removes only the opening and closing markup trios and leaves the move text in place.
            insert = insert.Replace(textColor + "<b>" + textSize, "").Replace(textSizeEnd, "");
            htmlMoveList = start + insert + end;
            if (setHtmlMoveList)
            {
                pgnText.SetData(htmlMoveList);
            }
        }
        pgnText.SelectedLinkID = "";
    }

    /// <summary>
    /// Sends SelectAMove only when the controller asks for coaching messages; an empty linkID
    /// announces that nothing is selected.
    /// </summary>
    private void sendSelectMoveMessage(string linkID, bool broadcast, bool selectForStudents)
    {
        if (GameTableController.Instance.SendCoachingChangesMessage)
        {
            SelectAMove select = new SelectAMove();
            select.coachingID = GameTableController.Instance.CoachingID;
            select.selectedLink = linkID;
            select.broadcast = broadcast;
            select.selectForStudents = selectForStudents;
            MessageHandler.Instance.SendMessage(select, false, 1f);
        }
    }
    
    /// <summary>
    /// Depth-first search for linkID. currentIndex counts the "Moves" entries seen so far in
    /// document order, and -1 is returned once the link is found, after its level's moves have been
    /// copied into selectedVariation. Callers start with -1, so the first move counts as 0.
    /// </summary>
    private int markSelectedVariation(int currentIndex, string linkID, List<List<object>> moveList)
    {
        int totalMoves = moveList[0].Count;
        for (int i = 0; i < totalMoves; i ++)
        {
            if ("SubVariation".Equals(moveList[0][i]))
            {
                // A -1 from the nested level means the link was found there, so this level stops
                // too.
                currentIndex = markSelectedVariation(currentIndex, linkID, (List<List<object>>) moveList[1][i]);
                if (currentIndex == -1)
                {
                    return -1;
                }
            }
            else if ("Moves".Equals(moveList[0][i]))
            {
                currentIndex ++;
                if (linkID.Equals(moveList[1][i]))
                {
                    // Records only the level that holds the link, not the path from the start, so
                    // selectedVariation is a single line.
                    setSelectedVariation(moveList);
                    return -1;
                }
            }
        }
        return currentIndex;
    }

    /// <summary>
    /// Replaces selectedVariation with the link IDs of this level's own moves; comments and the
    /// contents of nested variations are skipped.
    /// </summary>
    private void setSelectedVariation(List<List<object>> moveList)
    {
        selectedVariation.Clear();
        for (int i = 0, size = moveList[0].Count; i < size; i++)
        {
            if ("Moves".Equals(moveList[0][i]))
            {
                selectedVariation.Add("" + moveList[1][i]);
            }
        }
    }

    /// <summary>
    /// Works only when the refresh button is visible and a callback was set through
    /// SetAsCourseGameAnswer.
    /// </summary>
    public void OnRefreshClick()
    {
        if (refreshButton.activeSelf && refreshClickCallback != null)
        {
            AudioObject.Instance.PlayButtonClick();
            refreshClickCallback();
        }
    }

    /// <summary>
    /// Applies an annotation received from elsewhere: with moveAnnotation set, iterateToAddText
    /// writes its text straight into the tree, without the popup and without an outgoing annotation
    /// message.
    /// </summary>
    public void OnMoveAnnotation(MoveAnnotation moveAnnotation)
    {
        this.moveAnnotation = moveAnnotation;
        iterateToAddText(-1, this.moveAnnotation.selectedLink, pgnLinkData.MovesList, this.moveAnnotation.isBeforeMove);
    }

    /// <summary>
    /// Opens the text editor for the comment before the selected move. The button must be visible,
    /// which also gates the Alt+Left shortcut.
    /// </summary>
    public void OnTextBeforeClick()
    {
        if (textBeforeButton.activeSelf)
        {
            AudioObject.Instance.PlayButtonClick();
            string linkID = pgnText.SelectedLinkID;
            
            iterateToAddText(-1, linkID, pgnLinkData.MovesList, true);
        }
    }
    
    public void OnTextAfterClick()
    {
        if (textAfterButton.activeSelf)
        {
            AudioObject.Instance.PlayButtonClick();
            string linkID = pgnText.SelectedLinkID;
            
            iterateToAddText(-1, linkID, pgnLinkData.MovesList, false);
        }
    }

    /// <summary>
    /// Finds linkID with the same depth-first counting as markSelectedVariation, then edits the
    /// comment on one side of it. An existing comment is the "Annotation" entry directly before the
    /// move (left) or directly after it (right). Returns -1 once the move is found, which also
    /// stops the outer levels.
    /// </summary>
    private int iterateToAddText(int currentIndex, string linkID, List<List<object>> moveList, bool isLeftText)
    {
        // Guards against an empty or missing level, such as a game with no moves yet.
        if (moveList == null || moveList.Count == 0 || moveList[0] == null)
        {
            return currentIndex;
        }
        
        int totalMoves = moveList[0].Count;
        for (int i = 0; i < totalMoves; i++)
        {
            if ("SubVariation".Equals(moveList[0][i]))
            {
                currentIndex = iterateToAddText(currentIndex, linkID, (List<List<object>>) moveList[1][i], isLeftText);
                if (currentIndex == -1)
                {
                    return -1;
                }
            }
            else if ("Moves".Equals(moveList[0][i]))
            {
                currentIndex ++;
                if (linkID.Equals(moveList[1][i]))
                {
                    string text = "";
                    if (isLeftText && i > 0 && "Annotation".Equals(moveList[0][i - 1]))
                    {
                        text = "" + moveList[1][i - 1];
                    }
                    else if (!isLeftText && i < totalMoves - 1 && "Annotation".Equals(moveList[0][i + 1]))
                    {
                        text = "" + moveList[1][i + 1];
                    }
                    
                    // Where the comment is or will go. Example with [m1, Annotation "x", m2]:
                    // right of m1 gives i 0 and insertIndex 1, the existing entry; left of m2
                    // gives i 2, text "x" and insertIndex 1; left of m1 gives insertIndex 0, so a
                    // new entry pushes m1 to the right.
                    int insertIndex = i + (isLeftText ? (text.Length > 0? -1 : 0): 1);
                    
                    // A received annotation is applied with NotVisited and without the popup, then
                    // cleared so that a later button press opens the popup again.
                    if (moveAnnotation != null)
                    {
                        addAnnotationText(text, moveAnnotation.text, moveList, insertIndex, linkID, PGNLinkData.NodeVisitState.NotVisited);
                        moveAnnotation = null;
                        return -1;
                    }

                    // The popup receives the current text, the side and field 6 of the selected
                    // link.
                    PGNAddTextPopup addTextPopup = PrefabHandler.Instance.getSingleTonPrefabs<PGNAddTextPopup>(PopupLayer.Instance.Layer2, true);
                    addTextPopup.SetData(text, isLeftText, pgnText.SelectedLinkID.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries)[6]);
                    addTextPopup.showPopup(0);
                    // Runs after the popup closes and uses moveList, i and insertIndex as they
                    // were when it opened.
                    addTextPopup.PopupCloseCallback = () =>
                    {
                        string newText = addTextPopup.EnteredText;
                        // The annotation message is sent even when the text is unchanged.
                        sendAnnotationMessage(linkID, newText, isLeftText);
                        
                        // A changed text, including a cleared one, is written with the move's own
                        // visit state, and the full coach PGN is resent.
                        if (!text.Equals(newText))
                        {
                            addAnnotationText(text, newText, moveList, insertIndex, linkID, (PGNLinkData.NodeVisitState) moveList[2][i]);
                            updateCoachPGN();
                        }
                        else if (text.Length > 0)
                        {
                            // An existing comment that is unchanged takes the move's visit state,
                            // so it shows wherever the move shows.
                            moveList[2][insertIndex] = moveList[2][i];
                        }
                        
                        updateStudentPGN();
                    };
                    return -1;
                }
            }
        }
        return currentIndex;
    }
    
    /// <summary>
    /// Sends a MoveAnnotation carrying the side of the move, only when coaching messages are
    /// enabled.
    /// </summary>
    private void sendAnnotationMessage(string linkID, string newText, bool isLeftText)
    {
        if (GameTableController.Instance.SendCoachingChangesMessage)
        {
            MoveAnnotation moveAnnotation = new MoveAnnotation
            {
                coachingID = GameTableController.Instance.CoachingID,
                selectedLink = linkID,
                text = newText,
                isBeforeMove = isLeftText
            };
            MessageHandler.Instance.SendMessage(moveAnnotation);
        }
    }

    /// <summary>
    /// Applies a comment change at insertIndex. An empty newText removes the existing entry, and
    /// does nothing when there was none; an empty old text inserts a new "Annotation" entry;
    /// otherwise the entry is overwritten. The three lists are changed together so they keep the
    /// same length.
    /// </summary>
    private void addAnnotationText(string text, string newText, List<List<object>> moveList, int insertIndex, string linkID, PGNLinkData.NodeVisitState visitState)
    {
        if (newText.Length == 0)
        {
            if (text.Length > 0)
            {
                moveList[0].RemoveAt(insertIndex);
                moveList[1].RemoveAt(insertIndex);
                moveList[2].RemoveAt(insertIndex);
            }
        }
        else if (text.Length == 0)
        {
            //Adding
            moveList[0].Insert(insertIndex, "Annotation");
            moveList[1].Insert(insertIndex, newText);
            moveList[2].Insert(insertIndex, visitState);
        }
        else
        {
            moveList[1][insertIndex] = newText;
            moveList[2][insertIndex] = visitState;
        }
        
        // Regenerating from the tree drops the selection markup, so ShowSelection below puts it
        // back.
        htmlMoveList = pgnLinkData.GetHtmlMoveListString();
        pgnText.SetData(htmlMoveList);

        ShowSelection(linkID, false);
    }

    /// <summary>
    /// Needs a visible button and a selected link longer than 5 characters. Field 8 of the link ID
    /// holds the move's symbol, with "-" meaning none, and the popup opens on the current symbol.
    /// </summary>
    public void OnAnnotationClick()
    {
        if (annotationButton.activeSelf && pgnText.SelectedLinkID.Length > 5)
        {
            AudioObject.Instance.PlayButtonClick();

            string currentSymbol = pgnText.SelectedLinkID.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries)[8];
            if (currentSymbol == null || "-".Equals(currentSymbol))
            {
                currentSymbol = "";
            }
                
            AnnotationPopup annotationPopup = PrefabHandler.Instance.getSingleTonPrefabs<AnnotationPopup>(PopupLayer.Instance.Layer2, true);
            annotationPopup.showPopup(0);

            annotationPopup.SetSelected(currentSymbol);
                
            annotationPopup.PopupCloseCallback = () =>
            {
                string selectedSymbol = annotationPopup.SelectedSymbol;
                if (selectedSymbol == null || selectedSymbol.Length == 0)
                {
                    selectedSymbol = "-";
                }
                    
                if (GameTableController.Instance.SendCoachingChangesMessage)
                {
                    MoveNAG moveNAG = new MoveNAG();
                    moveNAG.coachingID = GameTableController.Instance.CoachingID;
                    moveNAG.selectedLink = pgnText.SelectedLinkID;
                    moveNAG.notationAnnotation = selectedSymbol;
                    MessageHandler.Instance.SendMessage(moveNAG);
                }

                // Symbols are compared with "-" read as empty. Example: current "-" becomes "",
                // the user picks nothing, the new value "-" reads as "", and nothing changes,
                // though the NAG message above was still sent.
                if (!currentSymbol.Equals("-".Equals(selectedSymbol) ? "" : selectedSymbol))
                {
                    AddPgnNAG(selectedSymbol);
                    updateCoachPGN();
                }
                    
                updateStudentPGN();
            };
        }
    }

    /// <summary>
    /// Changes the symbol of the currently selected move, whichever caller asks. Field 8 of the
    /// link ID is rewritten. The HTML segment from the link's tag to the end of the selection
    /// markup then gets the new ID and its visible " symbol" suffix added, swapped or removed, and
    /// finally the tree gets the new ID too. It relies on the selection markup being present.
    /// </summary>
    public void AddPgnNAG(string selectedSymbol)
    {
        if (selectedSymbol == null || selectedSymbol.Length == 0)
        {
            selectedSymbol = "-";
        }
                
        string currentSymbol = pgnText.SelectedLinkID.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries)[8];
        if (currentSymbol == null || "-".Equals(currentSymbol))
        {
            currentSymbol = "";
        }
        
        // Example: an ID with "-" in field 8 and text "e4", given "!", becomes the same ID with
        // "!" in field 8 and text "e4 !"; a later "?" swaps " !" for " ?", and "-" removes the
        // suffix.
        string[] fen = pgnText.SelectedLinkID.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries);
        fen[8] = selectedSymbol;
        string newSelection = Utilities.GetFENStringFromArray(fen);

        int selectedIndex = htmlMoveList.IndexOf("<link=\"" + pgnText.SelectedLinkID);
        // The segment ends just before "</size></b></color>", so an appended symbol lands inside
        // the highlighted text.
        int insertIndex = htmlMoveList.IndexOf("</size></b></color>", selectedIndex, StringComparison.InvariantCultureIgnoreCase);
        
        string start = htmlMoveList.Substring(0, selectedIndex);
        string insert = htmlMoveList.Substring(selectedIndex, insertIndex - selectedIndex);
        string end = htmlMoveList.Substring(insertIndex);

        // The old ID also sits in the link tag inside this segment, so the tag now carries the new
        // ID.
        insert = insert.Replace(pgnText.SelectedLinkID, newSelection);
        if ("-".Equals(selectedSymbol))
        {
            if (currentSymbol.Length > 0) insert = insert.Replace(" " + currentSymbol, "");
        }
        else if (currentSymbol == null || currentSymbol.Length == 0)
        {
            insert += " " + selectedSymbol;
        }
        else
        {
            insert = insert.Replace(" " + currentSymbol, " " + selectedSymbol);
        }

        htmlMoveList = start + insert + end;
        
        pgnText.SetData(htmlMoveList);
        
        // The tree and selectedVariation store IDs by value, so both need the new ID, or later
        // look-ups by SelectedLinkID would miss it.
        updateCurrentSymbol(pgnText.SelectedLinkID, newSelection, pgnLinkData.MovesList);
        pgnText.SelectedLinkID = newSelection;
    }

    /// <summary>
    /// Replaces the first move whose ID equals oldLinkID, searching depth first, and refreshes
    /// selectedVariation from that level.
    /// </summary>
    private void updateCurrentSymbol(string oldLinkID, string newLinkID, List<List<object>> moveList)
    {
        for (int i = 0, size = moveList[0].Count; i < size; i++)
        {
            if ("SubVariation".Equals(moveList[0][i]))
            {
                updateCurrentSymbol(oldLinkID, newLinkID, (List<List<object>>)moveList[1][i]);
            }
            else if ("Moves".Equals(moveList[0][i]))
            {
                if (oldLinkID.Equals(moveList[1][i]))
                {
                    moveList[1][i] = newLinkID;
                    // selectedVariation holds ID strings, so it is rebuilt to carry the new one.
                    setSelectedVariation(moveList);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Steps back one move. Within a line it selects the previous move. At the start of a line,
    /// selectPreviousVariation jumps to the move before the one the variation replaces. At the
    /// first main-line move it returns to the initial position.
    /// </summary>
    public void OnLeftArrowClick()
    {
        if (selectedVariation.Count > 0)
        {
            AudioObject.Instance.PlayButtonClick();
            onNotationClickCallback?.Invoke();
            
            int index = selectedVariation.IndexOf(pgnText.SelectedLinkID);
            // IndexOf gives -1 when the selection is not in the line, and that case also goes to
            // the variation logic.
            if (index > 0)
            {
                SelectNotation(selectedVariation[index - 1], false);
            }
            else if (selectPreviousVariation(pgnText.SelectedLinkID, pgnLinkData.MovesList) == 0)     //No notation in Analysis
            {
                clearAllSelection();
            }
        }
    }
    
    /// <summary>
    /// Returns 0 when currentSelection lies at this level and no earlier move has been selected
    /// yet, 1 once a move has been selected, and -1 when it is not found. A variation entry follows
    /// the move it replaces, so going back from its first move skips the nearest earlier move and
    /// selects the one before it. Example: [m1, m2, Sub[v2]] from v2 selects m1; [m1, Sub[v1]] has
    /// no second move, so 0 travels up and at the top the selection is cleared.
    /// </summary>
    private int selectPreviousVariation(string currentSelection, List<List<object>> checkingVariation)
    {
        for (int i = 0, size = checkingVariation[0].Count; i < size; i++)
        {
            if ("Moves".Equals(checkingVariation[0][i]))
            {
                if (currentSelection.Equals(checkingVariation[1][i]))
                {
                    return 0;
                }
            }
            else if ("SubVariation".Equals(checkingVariation[0][i]))
            {
                int checkValue = selectPreviousVariation(currentSelection, (List<List<object>>)checkingVariation[1][i]);
                if (checkValue == 0)
                {
                    // The first move found walking back is the one this variation replaces; the
                    // second is the position before it.
                    bool secondVisit = false;
                    for (int j = i - 1; j >= 0; j --)
                    {
                        if ("Moves".Equals(checkingVariation[0][j]))
                        {
                            if (!secondVisit)
                            {
                                secondVisit = true;
                            }
                            else
                            {
                                SelectNotation((string)checkingVariation[1][j], false);
                                return 1;
                            }
                        }
                    }

                    return 0;
                }
                else if (checkValue == 1)
                {
                    return 1;
                }
            }
        }
        // Not found at this level or below it.
        return -1;
    }

    /// <summary>
    /// Starts timed playback. With a selection, it restarts from the line's first move when the
    /// selection is the last move. Without a selection, it plays the first main-line move and marks
    /// that line so stepping has a list to follow.
    /// </summary>
    public void OnPlayClick()
    {
        AudioObject.Instance.PlayButtonClick();
        if (selectedVariation.Count > 0)
        {
            playButton.SetActive(false);
            stopButton.SetActive(true);
            // IndexOf gives -1 for a selection outside the line, which becomes 0 and so causes no
            // restart.
            if (selectedVariation.IndexOf(pgnText.SelectedLinkID) + 1 >= selectedVariation.Count)
            {
                SelectNotation(selectedVariation[0], false);
            }
            playMoveAfterDelay(1.5f);
        }
        else if (HasAnalysisMove)
        {
            playButton.SetActive(false);
            stopButton.SetActive(true);
            selectFirstNotation(true, true);
            playMoveAfterDelay(1.5f);
        }
    }

    /// <summary>
    /// Plays the next move of selectedVariation every delaySeconds. stopButton serves as the
    /// running flag: it is checked before scheduling and again when the delay ends, so hiding it
    /// through OnStopClick or AutoStopMovePlay ends the chain. Reaching the line's last move
    /// restores the buttons.
    /// </summary>
    private void playMoveAfterDelay(float delaySeconds)
    {
        if (stopButton.activeSelf)
        {
            Scene0Controller.Instance.CallAfterDelay(delaySeconds, () =>
            {
                if (stopButton.activeSelf)
                {
                    int index = selectedVariation.IndexOf(pgnText.SelectedLinkID) + 1;
                    if (index < selectedVariation.Count)
                    {
                        SelectNotation(selectedVariation[index], true);
                        playMoveAfterDelay(1.5f);
                    }
                    else
                    {
                        updateStopView();
                    }
                }
            });
        }
    }
    
    public void OnStopClick()
    {
        AudioObject.Instance.PlayButtonClick();
        updateStopView();
    }
    
    public void AutoStopMovePlay()
    {
        updateStopView();
    }
    
    private void updateStopView()
    {
        playButton.SetActive(true);
        stopButton.SetActive(false);
    }

    /// <summary>
    /// Plays the next move of the line on the current board. Without a selection it plays the first
    /// main-line move, and at the end of a line nothing happens. A selection outside the line gives
    /// IndexOf -1, so the line's first move is played.
    /// </summary>
    public void OnRightArrowClick()
    {
        AudioObject.Instance.PlayButtonClick();
        onNotationClickCallback?.Invoke();
        if (selectedVariation.Count <= 0)
        {
            selectFirstNotation(true, true);
        }
        else
        {
            int index = selectedVariation.IndexOf(pgnText.SelectedLinkID);
            if (index < selectedVariation.Count - 1)
            {
                SelectNotation(selectedVariation[index + 1], true);
            }
        }
    }

    /// <summary>
    /// Enters a variation and requires one at the top level. Without a selection it checks only the
    /// entries between the first and second main-line moves and plays the first move of the first
    /// variation there, which is an alternative to the first move. With a selection,
    /// iterateToSelectNextVariation does the search.
    /// </summary>
    public void OnDownArrowClick()
    {
        if (HasAnalysisMove && HasVariations)
        {
            AudioObject.Instance.PlayButtonClick();
            onNotationClickCallback?.Invoke();
            if (selectedVariation.Count <= 0)       //No main line selection
            { 
                // Example: [m1, Annotation, Sub[x1], m2] passes the comment after m1, reaches Sub
                // and plays x1.
                List<List<object>> moveList = pgnLinkData.MovesList;
                if (moveList.Count > 0)
                {
                    int totalMoves = moveList[0].Count;
                    //Selecting next after initial FEN (the 'Moves' and the 'sub variation')
                    for(int i = 0; i < totalMoves; i++)
                    {
                        if ("Moves".Equals(moveList[0][i]))
                        {
                            i ++;
                            for (; i < totalMoves; i++)
                            {
                                if ("Moves".Equals(moveList[0][i]))
                                {
                                    break;
                                }
                                // Only the first variation after the first move is tried; reaching
                                // a "Moves" entry first ends the search.
                                if ("SubVariation".Equals(moveList[0][i]))
                                {
                                    List<List<object>> selectedVariationList = (List<List<object>>)moveList[1][i];
                                    for (int j = 0, variationSize = selectedVariationList[0].Count; j < variationSize; j++)
                                    {
                                        if ("Moves".Equals(selectedVariationList[0][j]))
                                        {
                                            string linkID = "" + selectedVariationList[1][j];
                                            SelectNotation(linkID, true);
                                            markSelectedVariation(-1, linkID, pgnLinkData.MovesList);
                                            return;
                                        }
                                    }
                                    break;
                                }
                            }
                            break;
                        }
                    }
                }
            }
            else
            {
                iterateToSelectNextVariation(pgnLinkData.MovesList);
            }
        }
    }

    /// <summary>
    /// Finds the level whose first move equals selectedVariation[0], which is the line that holds
    /// the selection, searching this level and then its variations depth first. There it enters the
    /// variation that replaces the move after the selection. The search for the selection starts
    /// after the level's first move. Example: [m1, m2, m3, Sub[x3]] with m2 selected counts m3 and
    /// plays x3; with m3 selected nothing happens. Returns true once the line is found, whether or
    /// not a move was selected, and false when it is not in this subtree.
    /// </summary>
    private bool iterateToSelectNextVariation(List<List<object>> variation)
    {
        int totalMoves = variation[0].Count;
        bool mainLineNotationFound = false;
        for(int i = 0; i < totalMoves; i++)
        {
            if (!mainLineNotationFound && "Moves".Equals(variation[0][i]))
            {
                // Only the first move of a level is compared; after a mismatch,
                // mainLineNotationFound makes the loop look only at this level's variations.
                if (selectedVariation[0].Equals(variation[1][i]))
                {
                    i ++;
                    for (; i < totalMoves; i++)
                    {
                        if ("Moves".Equals(variation[0][i]) && pgnText.SelectedLinkID.Equals(variation[1][i]))
                        {
                            int moveCount = 0;
                            i++;
                            for (; i < totalMoves; i++)
                            {
                                if ("SubVariation".Equals(variation[0][i]))
                                {
                                    // moveCount is 1 only when the variation comes right after the
                                    // next move, which is the move it replaces.
                                    if (moveCount != 1)
                                    {
                                        return true;
                                    }
                                    List<List<object>> selectedVariationList = (List<List<object>>)variation[1][i];
                                    for (int j = 0, selectedSize = selectedVariationList[0].Count; j < selectedSize; j++)
                                    {
                                        if ("Moves".Equals(selectedVariationList[0][j]))
                                        {
                                            string linkID = "" + selectedVariationList[1][j];
                                            SelectNotation(linkID, true);
                                            markSelectedVariation(-1, linkID, pgnLinkData.MovesList);
                                            return true;
                                        }
                                    }
                                    break;
                                }
                                if ("Moves".Equals(variation[0][i]))
                                {
                                    moveCount ++;
                                }
                            }
                            break;
                        }
                    }
                    return true;
                }
                else
                {
                    mainLineNotationFound = true;
                }
            }
            else if (mainLineNotationFound && "SubVariation".Equals(variation[0][i]) && iterateToSelectNextVariation((List<List<object>>)variation[1][i]))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Asks whether to delete the whole line or everything from the selection onward; the first
    /// button, labelled for full deletion, deletes the line. Needs a visible button and a selected
    /// link longer than 5 characters.
    /// </summary>
    public void OnDeleteVariationClick()
    {
        if (deleteVariationButton.activeSelf && pgnText.SelectedLinkID.Length > 5)
        {
            AudioObject.Instance.PlayButtonClick();
            
            ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2, true);
            confirmationPopup.SetMessage("Delete Variation", "Do you want to 'Delete Full Variation' or 'Delete all the Moves from the Selected Position'?");
            confirmationPopup.SetYesNoButtonText("Delete\nFull Variation", "Delete from\nSelection");
            confirmationPopup.SetCallback(() =>
                {
                    DeleteVariation(true, pgnText.SelectedLinkID);
                    confirmationPopup.hidePopup();
                },
                () =>
                {
                    DeleteVariation(false, pgnText.SelectedLinkID);
                    confirmationPopup.hidePopup();
                });
            confirmationPopup.showPopup(0);
        }
    }

    /// <summary>
    /// Deletes in the tree and reloads the display, then informs the coaching session. An empty
    /// link, or a deletion that covers the whole main line, empties the tree and reloads with
    /// nothing selected. For full deletions the link reported to others is the first
    /// student-visited move of the same line, when one exists.
    /// </summary>
    public void DeleteVariation(bool deleteFullVariation, string selectedLinkID)
    {
        // Computed before deleting, because the line no longer exists afterwards.
        string originalLink = (selectedLinkID != null && selectedLinkID.Length > 0) && deleteFullVariation ? 
            getFirstStudentVisitedNodeToDelete(selectedLinkID, pgnLinkData.MovesList) : "";
        
        // A -2 from the top level means the main line itself goes: either a full deletion there or
        // a deletion from its first move.
        if (selectedLinkID == null || selectedLinkID.Length == 0 || deleteVariation(-1, selectedLinkID, pgnLinkData.MovesList, deleteFullVariation) == -2)
        {
            try
            {
                if (pgnLinkData != null && pgnLinkData.MovesList != null) { pgnLinkData.MovesList.Clear(); }
                htmlMoveList = "";
                // Reloads with the export button keeping its current visibility.
                SetPGNData(pgnLinkData, !exportButton.activeSelf, SelectionType.SelectNone);
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message + "\n" + e.StackTrace);
            }
        }

        // Sent even when the local deletion threw; with no student-visited move found, the
        // selected link is reported.
        if (GameTableController.Instance.SendCoachingChangesMessage)
        {
            if (originalLink == null || originalLink.Length == 0)
            { originalLink = selectedLinkID; }
            
            DeleteCoachMove deleteCoachMove = new DeleteCoachMove
            {
                coachingID = GameTableController.Instance.CoachingID,
                selectedLink = originalLink,
                deleteFullVariation = deleteFullVariation
            };
            MessageHandler.Instance.SendMessage(deleteCoachMove);

            updateCoachPGN();
            updateStudentPGN();
        }
    }

    /// <summary>
    /// Searches depth first for the level that holds linkID and returns the first move of that
    /// level marked VisitedForStudents, scanning from the level's start rather than from linkID;
    /// returns "" when there is none.
    /// </summary>
    private string getFirstStudentVisitedNodeToDelete(string linkID, List<List<object>> moveList)
    {
        string linkOnWhichToBeDeleted = "";
        int totalMoves = moveList != null && moveList.Count > 0 ? moveList[0].Count : 0;
        for (int i = 0; i < totalMoves; i++)
        {
            if ("SubVariation".Equals(moveList[0][i]))
            {
                linkOnWhichToBeDeleted = getFirstStudentVisitedNodeToDelete(linkID, (List<List<object>>) moveList[1][i]);
                if (linkOnWhichToBeDeleted != null && linkOnWhichToBeDeleted.Length > 0)
                {
                    break;
                }
            }
            else if ("Moves".Equals(moveList[0][i]) && linkID.Equals(moveList[1][i]))
            {
                for (int j = 0; j < totalMoves; j++)
                {
                    if ("Moves".Equals(moveList[0][j]) && (PGNLinkData.NodeVisitState) moveList[2][j] == PGNLinkData.NodeVisitState.VisitedForStudents)
                    {
                        return (string)moveList[1][j];
                    }
                }
            }
        }

        return linkOnWhichToBeDeleted;
    }
    
    /// <summary>
    /// Deletes depth first, counting moves like markSelectedVariation. Returns -1 when done, -2
    /// when this whole level has to go, which the parent handles by removing its "SubVariation"
    /// entry, and otherwise the running count. A full deletion, or a deletion from the first move
    /// of a level, removes the whole level; otherwise the link and everything after it in the level
    /// go. Each change reloads the display with the last main-line move selected.
    /// </summary>
    private int deleteVariation(int currentIndex, string linkID, List<List<object>> moveList, bool deleteFullVariation)
    {
        // The count on entry, so initialIndex + 1 marks this level's first move.
        int initialIndex = currentIndex;
        int totalMoves = moveList != null && moveList.Count > 0 ? moveList[0].Count : 0;
        for(int i = 0; i < totalMoves; i++)
        {
            if ("SubVariation".Equals(moveList[0][i]))
            {
                currentIndex = deleteVariation(currentIndex, linkID, (List<List<object>>) moveList[1][i], deleteFullVariation);
                if (currentIndex == -1)
                {
                    return -1;
                }

                // The nested level asked to be removed, so its entry and the two parallel values
                // are dropped here.
                if (currentIndex == -2)
                {
                    moveList[0].RemoveAt(i);
                    moveList[1].RemoveAt(i);
                    moveList[2].RemoveAt(i);
                    SetPGNData(pgnLinkData, !exportButton.activeSelf, SelectionType.SelectLast);
                    return -1;
                }
            }
            else if ("Moves".Equals(moveList[0][i]))
            {
                currentIndex ++;
                if (linkID.Equals(moveList[1][i]))
                {
                    if (deleteFullVariation || currentIndex == initialIndex + 1)
                    { 
                        return -2;
                    }
                    else
                    {
                        // Removes at i repeatedly, totalMoves - i times. Example: [m1, m2,
                        // Annotation, m3] deleting from m2 removes three entries and leaves [m1];
                        // any variations after m2 go too.
                        for (int j = i; j < totalMoves; j ++)
                        {
                            moveList[0].RemoveAt(i);
                            moveList[1].RemoveAt(i);
                            moveList[2].RemoveAt(i);
                        }
                        SetPGNData(pgnLinkData, !exportButton.activeSelf, SelectionType.SelectLast);
                        return -1;
                    }
                }
            }
        }
        return currentIndex;
    }

    public void OnFlipClick()
    {
        if (flipButton.activeSelf)
        {
            AudioObject.Instance.PlayButtonClick();
            GameTableController.Instance.OnFlipBoardClick();
        }
    }

    /// <summary>
    /// Exports the full PGN. The file is named after the first white and first black team players
    /// when white players exist, otherwise after the coaching title in online coaching, otherwise
    /// "Game.pgn".
    /// </summary>
    public void OnExportClick()
    {
        if (exportButton.activeSelf)
        {
            AudioObject.Instance.PlayButtonClick();
            string fileName = "Game.pgn";
            if (pgnLinkData.WhiteTeamPlayers != null && pgnLinkData.WhiteTeamPlayers.Count > 0)
            {
                fileName = pgnLinkData.WhiteTeamPlayers[0].name + " vs " + pgnLinkData.BlackTeamPlayers[0].name + ".pgn";
            }
            else if (BaseController.Instance is GameTableController && GameTableController.Instance.IsOnlineCoaching)
            {
                fileName = Board.Instance.OnlineCoachingTitle + ".pgn";
            }
            
            Utilities.OnExportPGNClick(fileName, pgnLinkData.GetPGNString());
        }
    }

    /// <summary>
    /// Adds the last move the board produced. Entry [1] is the link ID, and entry [0] is used when
    /// [1] is empty. An empty tree gets its three lists and the move as its first entry; otherwise
    /// addNewMove places the move relative to the selection.
    /// </summary>
    public void AddAnalysisMove(List<string[]> moveList)
    {
        int moveListSize = moveList.Count;
        string newMove = moveList[moveListSize - 1][1];            //moveList [i][0] is for display purposes
        if (newMove == null || newMove.Length == 0)
        { 
            //Not valid but if the move is opponents move then only previous move is valid
            newMove = moveList[moveListSize - 1][0];               
        }
        
        string[] fen = newMove.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries);
        
        // A pending coach move supplies field 8, so its symbol is kept; any other source resets
        // the symbol.
        if (BaseController.Instance is GameTableController && GameTableController.Instance.CoachMove != null)
        {
            fen[8] = GameTableController.Instance.CoachMove.nextMove.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries)[8];
        }
        else
        {
            fen[8] = "-";       //Reset to empty for any move from tournament page
        }

        newMove = Utilities.GetFENStringFromArray(fen);
        
        // An empty tree needs its three parallel lists before the first move; insertMove at index
        // 0 of an empty level appends the move as a main move.
        if (pgnLinkData.MovesList.Count < 1 || pgnLinkData.MovesList[0].Count < 1)
        {
            pgnLinkData.MovesList.Clear();
            pgnLinkData.MovesList.Add(new List<object>());
            pgnLinkData.MovesList.Add(new List<object>());
            pgnLinkData.MovesList.Add(new List<object>());    
            
            insertMove(newMove, pgnLinkData.MovesList, 0, false);
        }
        else
        {
            // A coach move that carries a selection is highlighted first, because addNewMove works
            // from pgnText.SelectedLinkID and selectedVariation.
            if (GameTableController.Instance.CoachMove != null && GameTableController.Instance.CoachMove.selectedLink != null && GameTableController.Instance.CoachMove.selectedLink.Length > 0)
            {
                ShowSelection(GameTableController.Instance.CoachMove.selectedLink, false);
            }
                
            addNewMove(-1, pgnLinkData.MovesList, newMove);
        }
    }

    /// <summary>
    /// Walks the tree depth first. Without a selection the first move it meets is the anchor; with
    /// one, the selected move is. A move already present after that point is just selected. If
    /// nothing follows the anchor in its level, the new move is appended. Otherwise a coach move is
    /// applied directly, or a popup asks whether to start a new variation or overwrite what
    /// follows. Returns -1 once handled.
    /// </summary>
    private int addNewMove(int currentIndex, List<List<object>> moveList, string newMove)
    {
        int totalMoves = moveList[0].Count;
        int moveIndex = 0;
        
        for(int i = 0; i < totalMoves; i++)
        {
            if ("SubVariation".Equals(moveList[0][i]))
            {
                currentIndex = addNewMove(currentIndex, (List<List<object>>) moveList[1][i], newMove);
                if (currentIndex == -1)
                {
                    return -1;
                }
            }
            else if ("Moves".Equals(moveList[0][i]))
            {
                moveIndex ++;
                currentIndex ++; 
                if (!HasSelectedAnalysisMove || pgnText.SelectedLinkID.Equals(moveList[1][i])) 
                {
                    if (doesMoveExist(currentIndex, i + (!HasSelectedAnalysisMove ? 0 : 1), moveList, newMove) == -1)  //Check from next index or from 0
                    {
                        return -1;
                    }
                    
                    int nextMoveIndex = totalMoves;
                    int variationIndex = -1;
                    int annotationIndex = -1;
                    bool foundNext = false;
                    bool foundNextMove = false;
                    // With a selection it scans after it: the first following move is the next
                    // move, variation and comment entries between it and the second following move
                    // are recorded, and the second following move sets nextMoveIndex.
                    // foundNextMove ends true only when exactly one move follows, and
                    // nextMoveIndex stays totalMoves when fewer than two follow.
                    if (HasSelectedAnalysisMove || moveIndex > 1)
                    {
                        for (int j = i + 1; j < totalMoves; j++)
                        {
                            if ("Moves".Equals(moveList[0][j]))
                            {
                                foundNextMove = true;
                                if (foundNext)
                                {
                                    foundNextMove = false;
                                    nextMoveIndex = j;
                                    break;
                                }
                                foundNext = true;
                            }
                            else if (foundNext)
                            {
                                if ("SubVariation".Equals(moveList[0][j]))
                                {
                                    variationIndex = j;
                                }
                                else if ("Annotation".Equals(moveList[0][j]))
                                {
                                    annotationIndex = j;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without a selection the board is at the start, so a new move whose field
                        // 1 equals the first move's is an alternative to it; the new variation
                        // then goes right after that move (index 1 once the -1 below is applied).
                        string fen = ("" + moveList[1][i]).Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries)[1];
                        string newFen = newMove.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries)[1];
                        foundNextMove = fen.Equals(newFen);
                        if (foundNextMove)
                        {
                            nextMoveIndex = i + 2;
                        }
                    }
                    
                    // Any following move means the anchor is not the end of its line.
                    if (foundNextMove || nextMoveIndex < totalMoves)
                    {
                        // A received coach move carries the answer to the popup's question in its
                        // own flags and is consumed here.
                        if (GameTableController.Instance.CoachMove != null)
                        {
                            addCoachViewNewVariation(variationIndex, newMove, moveList, nextMoveIndex, annotationIndex, i, totalMoves);
                            GameTableController.Instance.CoachMove = null;
                        }
                        else
                        {
                            ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2, true);
                            // The popup cannot be dismissed without choosing one of the two
                            // buttons.
                            confirmationPopup.CloseWithOutsideClick = false;
                            confirmationPopup.CloseWithBackButton = false;
                            confirmationPopup.ShowCloseButton = false;

                            confirmationPopup.SetMessage("New Variation?", "You are not at the end of the game. Do you want to <b>Overwrite</b> the following moves or create a <b>New Variation</b>?");
                            confirmationPopup.SetYesNoButtonText("New\nVariation", "Overwrite\nExisting");
                            confirmationPopup.SetCallback(() =>
                                {
                                    // A new variation goes after an existing variation of the next
                                    // move; otherwise, if the next move has a comment after it, a
                                    // second question asks which side of the comment; otherwise it
                                    // goes just before the move after next, which puts it right
                                    // after the move it replaces.
                                    if (variationIndex > -1)
                                    {
                                        insertMove(newMove, moveList, variationIndex + 1, true);
                                    }
                                    else if (annotationIndex > -1)
                                    {
                                        // The follow-up question is set as the close callback and
                                        // shown 0.1 s later on the same singleton popup.
                                        confirmationPopup.PopupCloseCallback = () =>
                                        {
                                            Scene0Controller.Instance.CallAfterDelay(0.1f, () =>
                                            {
                                                confirmationPopup.CloseWithOutsideClick = false;
                                                confirmationPopup.CloseWithBackButton = false;
                                                confirmationPopup.ShowCloseButton = false;
                                                confirmationPopup.SetMessage("Variation Position?", "Do you want to add the new variation <b>Before Annotation</b> or <b>After Annotation</b>?");
                                                confirmationPopup.SetYesNoButtonText("Before\nAnnotation", "After\nAnnotation");
                                                confirmationPopup.SetCallback(() =>
                                                    {
                                                        insertMove(newMove, moveList, annotationIndex, true);
                                                        confirmationPopup.hidePopup();
                                                    },
                                                    () =>
                                                    {
                                                        insertMove(newMove, moveList, annotationIndex + 1, true);
                                                        confirmationPopup.hidePopup();
                                                    });
                                                confirmationPopup.showPopup(0);    
                                            });
                                        };
                                    }
                                    else
                                    {
                                        // Example: selected m1 in [m1, m2, m3] gives nextMoveIndex
                                        // 2, producing [m1, m2, Sub[new], m3].
                                        insertMove(newMove, moveList, nextMoveIndex + (!HasSelectedAnalysisMove ? -1 : 0), true);  
                                    }
                                    confirmationPopup.hidePopup();
                                },
                                () =>
                                {
                                    // Overwrite removes everything after the selected move, or the
                                    // whole level without a selection, and then appends the move.
                                    if (HasSelectedAnalysisMove)
                                    {
                                        for (int j = i + 1; j < totalMoves; j++)
                                        {
                                            moveList[0].RemoveAt(i + 1);
                                            moveList[1].RemoveAt(i + 1);
                                            moveList[2].RemoveAt(i + 1);
                                        }
                                    }
                                    else
                                    {
                                        moveList[0].Clear();
                                        moveList[1].Clear();
                                        moveList[2].Clear();
                                    }

                                    insertMove(newMove, moveList, moveList[0].Count, false);
                                    confirmationPopup.hidePopup();
                                });
                            confirmationPopup.showPopup(0);
                        }
                        return -1;
                    }
                    else
                    {
                        // Nothing follows the anchor, so the move is appended as the next main
                        // move of this level.
                        insertMove(newMove, moveList, nextMoveIndex, false);
                    }
                }
            }
        }
        return currentIndex;
    }

    /// <summary>
    /// Same placement rules as the popup's answers, but taken from CoachMove.isNewVariation and
    /// CoachMove.beforeAnnotation.
    /// </summary>
    private void addCoachViewNewVariation(int variationIndex, string newMove, List<List<object>> moveList, int nextMoveIndex, int annotationIndex, int i, int totalMoves)
    {
        if (GameTableController.Instance.CoachMove.isNewVariation)
        {
            if (variationIndex > -1)
            {
                insertMove(newMove, moveList, variationIndex + 1, true);
            }
            else if (annotationIndex > -1)
            {
                insertMove(newMove, moveList, annotationIndex + (GameTableController.Instance.CoachMove.beforeAnnotation? 0: 1), true);  
            }
            else
            {
                insertMove(newMove, moveList, nextMoveIndex + (!HasSelectedAnalysisMove ? -1 : 0), true);  
            }
        }
        else
        {
            if (HasSelectedAnalysisMove)
            {
                for (int j = i + 1; j < totalMoves; j++)
                {
                    moveList[0].RemoveAt(i + 1);
                    moveList[1].RemoveAt(i + 1);
                    moveList[2].RemoveAt(i + 1);
                }
            }
            else
            {
                moveList[0].Clear();
                moveList[1].Clear();
                moveList[2].Clear();
            }

            insertMove(newMove, moveList, moveList[0].Count, false);
        }
    }

    /// <summary>
    /// A new variation, or any index inside the level, wraps the move in a one-move nested level
    /// and inserts it as a "SubVariation" entry; otherwise the move is appended as a "Moves" entry.
    /// New entries start NotVisited. The display is then reloaded without touching the board, the
    /// new move is highlighted and the coach PGN is sent.
    /// </summary>
    private void insertMove(string newMove, List<List<object>> moveList, int index, bool isNewVariation)
    {
        int totalMoves = moveList[0].Count;
        if (isNewVariation || index < totalMoves)
        {
            List<List<object>> newVariation = new List<List<object>>();
            newVariation.Add(new List<object>());
            newVariation.Add(new List<object>());
            newVariation.Add(new List<object>());
            newVariation[0].Add("Moves");
            newVariation[1].Add(newMove);
            newVariation[2].Add(PGNLinkData.NodeVisitState.NotVisited);
                    
            if (index < totalMoves)
            {
                moveList[0].Insert(index, "SubVariation");
                moveList[1].Insert(index, newVariation);
                moveList[2].Insert(index, PGNLinkData.NodeVisitState.NotVisited);
            }
            else
            {
                moveList[0].Add("SubVariation");
                moveList[1].Add(newVariation);
                moveList[2].Add(PGNLinkData.NodeVisitState.NotVisited);
            }
        }
        else
        {
            moveList[0].Add("Moves");
            moveList[1].Add(newMove);
            moveList[2].Add(PGNLinkData.NodeVisitState.NotVisited);
        }
        
        // AsItIs leaves board and selection alone; ShowSelection then highlights the new move and
        // marks its line.
        SetPGNData(pgnLinkData, !exportButton.activeSelf, SelectionType.AsItIs);
        ShowSelection(newMove, false);
        updateCoachPGN();
    }

    /// <summary>
    /// Searches from moveIndex at this level and from the start of each nested level. On an
    /// identical link ID it highlights that move and returns -1. currentIndex arrives non-negative
    /// from addNewMove, so a negative result means found.
    /// </summary>
    private int doesMoveExist(int currentIndex, int moveIndex, List<List<object>> moveList, string newMove)
    {
        int totalMoves = moveList[0].Count;
        for(int i = moveIndex; i < totalMoves; i++)
        {
            if ("SubVariation".Equals(moveList[0][i]))
            {
                currentIndex = doesMoveExist(currentIndex, 0, (List<List<object>>) moveList[1][i], newMove);
                if (currentIndex < 0)
                {
                    return currentIndex;
                }
            }
            else if ("Moves".Equals(moveList[0][i]))
            {
                currentIndex ++;
                if (moveList[1][i].Equals(newMove))
                {
                    ShowSelection("" + moveList[1][i], false);
                    return -1;
                }
            }
        }
        return currentIndex;
    }

    /// <summary>
    /// Rebuilds the tree from PGN text received from the session, then restores a selection. For
    /// the coach, the tree comes from the coach PGN with every node VisitedForCoaches, and the
    /// students' PGN only marks which of those nodes students have reached; other users just load
    /// the students' PGN. linkID is selected first, and the previous selection is used if that
    /// fails.
    /// </summary>
    public void UpdateMovePGNs(string initialFEN, string coachPgn, string studentsPgn, string linkID)
    {
        // Saved before the reload replaces the tree and the HTML.
        string selectedMove = pgnText.SelectedLinkID;
        
        pgnLinkData.QuestionType = MessageDataConstants.CourseQuestionType.Game;       //Reset any LEARN questionType
        pgnLinkData.FEN = initialFEN;

        studentsPgn = Utilities.DecompressString(studentsPgn);
        
        if (GameTableController.Instance.AmIOnlineCoach)
        {
            coachPgn = Utilities.DecompressString(coachPgn);
            
            // A PGN shorter than 2 characters counts as empty, and the current moves are wiped
            // first; that call also sends a delete message when coaching messages are on.
            if (coachPgn == null || coachPgn.Length < 2)
            {
                DeleteVariation(true, "");     //Reset the options if only messed up PGN for a game studies exist in analysis
            }
            
            pgnLinkData.SetupMoves(PGNLinkData.LoadedDataTypeEnum.LoadingRawPGN, coachPgn, PGNLinkData.NodeVisitState.VisitedForCoaches);
            PGNLinkData studentsPGNLink = new PGNLinkData();
            studentsPGNLink.QuestionType = pgnLinkData.QuestionType;
            studentsPGNLink.FEN = initialFEN;
            studentsPGNLink.SetupMoves(PGNLinkData.LoadedDataTypeEnum.LoadingRawPGN, studentsPgn, PGNLinkData.NodeVisitState.NotVisited);
            
            // Marks coach nodes that the students have also reached as VisitedForStudents.
            createVisitedMoveList(pgnLinkData.MovesList, studentsPGNLink.MovesList);
        }
        else
        {
            if (studentsPgn == null || studentsPgn.Length < 2)
            {
                DeleteVariation(true, "");     //Reset the options if only messed up PGN for a game studies exist in analysis
            }
            
            pgnLinkData.SetupMoves(PGNLinkData.LoadedDataTypeEnum.LoadingRawPGN, studentsPgn, PGNLinkData.NodeVisitState.NotVisited);
        }
        
        htmlMoveList = pgnLinkData.GetHtmlMoveListString();
        pgnText.SetData(htmlMoveList);

        // SelectNotation returns true for an empty game, so the fallback runs only when moves
        // exist and linkID was not found.
        if (!SelectNotation(linkID, false) && selectedMove != null && selectedMove.Length > 0)
        {
            SelectNotation(selectedMove, false);
        }
    }

    /// <summary>
    /// Like UpdateMovePGNs, but for the students' side only: a coach re-marks visit states on the
    /// existing tree, and anyone else reloads the tree from the students' PGN. The HTML is
    /// regenerated without choosing a new selection.
    /// </summary>
    public void OnStudentPgnSoFar(StudentPgnSoFar studentPgnSoFar)
    {
        string studentsPgn = Utilities.DecompressString(studentPgnSoFar.pgn);
        if (GameTableController.Instance.AmIOnlineCoach)
        {
            PGNLinkData studentsPGNLink = new PGNLinkData();
            studentsPGNLink.QuestionType = pgnLinkData.QuestionType;
            studentsPGNLink.FEN = pgnLinkData.FEN;
            studentsPGNLink.SetupMoves(PGNLinkData.LoadedDataTypeEnum.LoadingRawPGN, studentsPgn, PGNLinkData.NodeVisitState.NotVisited);
            
            createVisitedMoveList(pgnLinkData.MovesList, studentsPGNLink.MovesList);
        }
        else
        {
            if (studentsPgn == null || studentsPgn.Length < 2)
            {
                DeleteVariation(true, "");     //Reset the options if only messed up PGN for a game studies exist in analysis
            }
            
            pgnLinkData.SetupMoves(PGNLinkData.LoadedDataTypeEnum.LoadingRawPGN, studentsPgn, PGNLinkData.NodeVisitState.NotVisited);
        }
        
        htmlMoveList = pgnLinkData.GetHtmlMoveListString();
        pgnText.SetData(htmlMoveList);
    }
    
     /// <summary>
     /// onlyVisitedNodes is forwarded to PGNLinkData: updateStudentPGN asks for visited nodes only
     /// and updateCoachPGN for all of them. Returns "" when there is no game.
     /// </summary>
     public string GetPGNMoveListString(bool onlyVisitedNodes, bool getCompressedString)
    {
        if (pgnLinkData == null)
        {
            return "";
        }

        string moveListStr = pgnLinkData.GetPGNMoveListString(pgnLinkData.MovesList, onlyVisitedNodes);
        if (getCompressedString)
        {
            return Utilities.CompressString(moveListStr);
        }
        return moveListStr;
    }

    /// <summary>
    /// Returns a clone rather than the stored object, or null when there is no game.
    /// </summary>
    public PGNLinkData GetCurrentQuestion()
    {
        if (pgnLinkData != null)
        {
            return pgnLinkData.Clone();
        }
        return null;
    }

    /// <summary>
    /// Delegates to PGNLinkData starting at the top level; without a game it does nothing.
    /// </summary>
    public void ClearAllNodeVisits()
    {
        if (pgnLinkData != null)
        {
            pgnLinkData.ClearAllNodeVisits(pgnLinkData.MovesList);
        }
    }

    //Coach move PGN
    private void updateCoachPGN()
    {
        // Sends the whole tree, compressed, as the coach's PGN.
        if (GameTableController.Instance.SendCoachingChangesMessage)
        {
            CoachPgnSoFar coachPgnSoFar = new CoachPgnSoFar()
            {
                coachingID = GameTableController.Instance.CoachingID,
                pgn = GetPGNMoveListString(false, true)
            };
            MessageHandler.Instance.SendMessage(coachPgnSoFar);
        }
    }
    
    //Send moves made by student to the coach
    private void updateStudentPGN(bool broadcast = false)
    {
        // Sends only visited nodes, compressed, as what the students have reached; broadcast is
        // passed through.
        if (GameTableController.Instance.SendCoachingChangesMessage)
        {
            StudentPgnSoFar studentPgnSoFar = new StudentPgnSoFar
            {
                coachingID = GameTableController.Instance.CoachingID,
                pgn = GetPGNMoveListString(true, true),
                broadcast = broadcast
            };
            MessageHandler.Instance.SendMessage(studentPgnSoFar);
        }
    }

    /// <summary>
    /// Walks the students' level in order with a single cursor into the coach's level, marking
    /// coach entries that the students also reached as VisitedForStudents. Returns true when at
    /// least one entry matched. Meeting a coach "Moves" entry while looking for a variation or
    /// comment ends the walk.
    /// </summary>
    private bool createVisitedMoveList(List<List<object>> coachMoveList, List<List<object>> studentMoveList)
    {
        bool isStudentLinkUsed = false;
        if (coachMoveList.Count > 0 && studentMoveList.Count > 0)
        { 
            int coachSize = coachMoveList[0].Count;
            int coachIndex = 0;
            int studentSize = studentMoveList[0].Count;
            for (int j = 0; j < studentSize; j++)
            {
                // A students' variation is matched against the coach variations found before the
                // next coach move; the first one whose nested walk matches is marked and consumed.
                if ("SubVariation".Equals(studentMoveList[0][j]))
                {
                    for (; coachIndex < coachSize; coachIndex++)
                    {
                        if ("Moves".Equals(coachMoveList[0][coachIndex]))
                        {
                            return isStudentLinkUsed;
                        }
                        if ("SubVariation".Equals(coachMoveList[0][coachIndex]) && createVisitedMoveList((List<List<object>>) coachMoveList[1][coachIndex], (List<List<object>>) studentMoveList[1][j]))
                        {
                            //if this coach sub variation has links the move us visited by the student but not the SUB variation of teh coach
                            isStudentLinkUsed = true;
                            coachMoveList[2][coachIndex] = PGNLinkData.NodeVisitState.VisitedForStudents;
                            coachIndex ++;
                            break;
                        }
                    }
                }
                else if ("Annotation".Equals(studentMoveList[0][j]))
                {
                    // The next coach comment is consumed either way, and marked only when its text
                    // is identical.
                    for (; coachIndex < coachSize; coachIndex++)
                    {
                        if ("Moves".Equals(coachMoveList[0][coachIndex]))
                        {
                            return isStudentLinkUsed;
                        }
                        if ("Annotation".Equals(coachMoveList[0][coachIndex]))
                        {
                            if (coachMoveList[1][coachIndex].Equals(studentMoveList[1][j]))
                            {
                                isStudentLinkUsed = true;
                                coachMoveList[2][coachIndex] = PGNLinkData.NodeVisitState.VisitedForStudents;
                            }
                            coachIndex ++;
                            break;
                        }
                    }
                }
                else if ("Moves".Equals(studentMoveList[0][j]))
                {
                    // Advances to the next coach move; equal link IDs mark it.
                    for (; coachIndex < coachSize; coachIndex++)
                    {
                        if ("Moves".Equals(coachMoveList[0][coachIndex]))
                        {
                            if (coachMoveList[1][coachIndex].Equals(studentMoveList[1][j]))
                            {
                                isStudentLinkUsed = true;
                                coachMoveList[2][coachIndex] = PGNLinkData.NodeVisitState.VisitedForStudents;   //This has to be checked while creation of HTML string
                            }
                            else
                            {
                                // The students' line left the coach's line here, so the rest of
                                // the students' level, from j, is tried against each coach
                                // variation that follows this coach move before the next one; the
                                // first match is marked and the walk ends. Example: coach [m1, m2,
                                // Sub[x2, x3]] and students [m1, x2]: m1 matches, x2 differs from
                                // m2, and Sub matches [x2].
                                for (int k = (coachIndex + 1); k < coachSize; k++)
                                {
                                    if ("Moves".Equals(coachMoveList[0][k]))
                                    {
                                        break;  //important to return even if no sub moves
                                    }

                                    if ("SubVariation".Equals(coachMoveList[0][k]))
                                    {
                                        List<List<object>> studentMoveSubList = new List<List<object>>();
                                        studentMoveSubList.Add(studentMoveList[0].GetRange(j, studentSize - j));
                                        studentMoveSubList.Add(studentMoveList[1].GetRange(j, studentSize - j));
                                        studentMoveSubList.Add(studentMoveList[2].GetRange(j, studentSize - j));
                                        
                                        if (createVisitedMoveList((List<List<object>>) coachMoveList[1][k], studentMoveSubList))
                                        {
                                            isStudentLinkUsed = true;
                                            coachMoveList[2][k] = PGNLinkData.NodeVisitState.VisitedForStudents;
                                            break;
                                        }
                                    }
                                }
                                return isStudentLinkUsed;
                            }
                            
                            coachIndex ++;
                            break;
                        }
                    }
                }
            }
        }

        return isStudentLinkUsed;
    }
    
    /// <summary>
    /// Marks the selected move and the path to it as visited, sends the coach move and its
    /// comments, and returns a filtered copy of the level that the parent uses for its own
    /// decisions. Returns null for anyone but an online coach. prevLinkID and prevNodeVisit
    /// describe the move before the current position, and isNewVariation and beforeAnnotation
    /// describe where the move sits; all four go into MakeCoachMove. A matched move becomes
    /// VisitedForStudents only in live coaching when the previous move already was, and
    /// VisitedForCoaches otherwise.
    /// </summary>
    private List<List<object>> createVisitedMoveList(string linkID, string prevLinkID, PGNLinkData.NodeVisitState prevNodeVisit, 
        bool isNewVariation, bool beforeAnnotation, List<List<object>> moveList)
    {
        if (!GameTableController.Instance.AmIOnlineCoach)
        {
            return null;
        }

        bool isLiveCoaching = GameTableController.Instance.IsLiveCoaching;
        List<List<object>> newMoveList = new List<List<object>>();
        newMoveList.Add(new List<object>());
        newMoveList.Add(new List<object>());
        newMoveList.Add(new List<object>());
        
        int totalMoves = moveList[0].Count;
        
        for (int i = 0; i < totalMoves; i++)
        {
            if ("SubVariation".Equals(moveList[0][i]))
            {
                // The variation replaces the move just before it, so the nested level's previous
                // move is the one before that, along with its state; with fewer than two earlier
                // moves the incoming values are kept.
                bool previousMoveVisited = false;
                PGNLinkData.NodeVisitState prevState = prevNodeVisit;
                for (int j = i - 1; j >= 0; j --)
                {
                    if ("Moves".Equals(moveList[0][j]))
                    {
                        if (previousMoveVisited)
                        {
                            prevLinkID = "" + moveList[1][j];
                            prevState = (PGNLinkData.NodeVisitState)moveList[2][j];    //This is important
                            break;
                        }

                        previousMoveVisited = true;
                    }
                }
                
                // A visited comment right after the variation makes the position be reported as
                // before the annotation, and the flag stays set for the rest of this level.
                if ((i < totalMoves - 1) && "Annotation".Equals(moveList[0][i + 1]) && !PGNLinkData.NodeVisitState.NotVisited.Equals(moveList[2][i + 1]))
                {
                    beforeAnnotation = true;
                }
                
                List<List<object>> subMoveList = (List<List<object>>) moveList[1][i];   
                List<List<object>> selMoveList = createVisitedMoveList(linkID, prevLinkID, prevState, true, beforeAnnotation, subMoveList);

                // Checked after the nested call, so moves it has just marked count.
                int subSize = subMoveList[1].Count;
                int newSubSize = selMoveList[1].Count;
                bool variationWasPlayed = false;
                for (int j = 0; j < subSize; j++)
                {
                    if (PGNLinkData.NodeVisitState.VisitedForStudents.Equals(subMoveList[2][j]))
                    {
                        variationWasPlayed = true;
                        break;
                    }
                }

                // Only the first move in the filtered copy decides, and a copy with no move adds
                // nothing; in live coaching that move must be VisitedForStudents.
                for (int j = 0; j < newSubSize; j++)
                {
                    if ("Moves".Equals(selMoveList[0][j]))
                    {
                        if (!PGNLinkData.NodeVisitState.VisitedForStudents.Equals(selMoveList[2][j]) && isLiveCoaching) 
                        {
                            //Already have move only if required according to the settings
                            break;
                        }
                        newMoveList[0].Add("SubVariation");
                        newMoveList[1].Add(selMoveList);
                        newMoveList[2].Add(isLiveCoaching ? PGNLinkData.NodeVisitState.VisitedForStudents : PGNLinkData.NodeVisitState.VisitedForCoaches);
                        
                        // The variation becomes visible to students when any of its entries is,
                        // or, in live coaching, when the move before it is; otherwise it is
                        // coach-only.
                        moveList[2][i] = ((variationWasPlayed || (isLiveCoaching && PGNLinkData.NodeVisitState.VisitedForStudents.Equals(prevState))) ? PGNLinkData.NodeVisitState.VisitedForStudents :
                            PGNLinkData.NodeVisitState.VisitedForCoaches);
                        break;
                    }
                }
            }
            else if ("Moves".Equals(moveList[0][i]))
            {
                // A move is considered when it is not yet visited, or when it is coach-visited
                // while the previous move is student-visited in live coaching, so it can be raised
                // to student-visited. Other moves are neither copied nor used to update
                // prevNodeVisit.
                if (PGNLinkData.NodeVisitState.NotVisited.Equals(moveList[2][i]) || 
                    (PGNLinkData.NodeVisitState.VisitedForCoaches.Equals(moveList[2][i]) && 
                     PGNLinkData.NodeVisitState.VisitedForStudents.Equals(prevNodeVisit) && GameTableController.Instance.IsLiveCoaching))
                {
                    if (linkID.Equals(moveList[1][i]))        //This is first matching move or 'Secondary' matched move
                    {
                        moveList[2][i] = (isLiveCoaching && PGNLinkData.NodeVisitState.VisitedForStudents.Equals(prevNodeVisit) ? PGNLinkData.NodeVisitState.VisitedForStudents :
                            PGNLinkData.NodeVisitState.VisitedForCoaches);            //This is very important

                        newMoveList[0].Add("Moves");
                        newMoveList[1].Add(moveList[1][i]);
                        newMoveList[2].Add(moveList[2][i]);
                        
                        if (GameTableController.Instance.SendCoachingChangesMessage)
                        {
                            // A student-visited variation between this move and the next one sets
                            // visitedMainLineAfterSub and suppresses the coach move and comment
                            // messages below; ShowSelection then passes the flag on as broadcast.
                            visitedMainLineAfterSub = false;
                            for (int j = i + 1; j < totalMoves; j++)
                            {
                                if ("Moves".Equals(moveList[0][j]))
                                {
                                    break;
                                }

                                if ("SubVariation".Equals(moveList[0][j]) && PGNLinkData.NodeVisitState.VisitedForStudents.Equals(moveList[2][j]))
                                {
                                    visitedMainLineAfterSub = true;
                                    break;
                                }
                            }

                            // Walking back to the previous move in this level: its link becomes
                            // the reported position and isNewVariation turns false. A comment in
                            // between is captured and, when the move is student-visited, marked
                            // visible with it.
                            if (!visitedMainLineAfterSub)
                            {
                                string linkAnnotation = "";
                                for (int j = i - 1; j >= 0; j --)
                                {
                                    if ("Moves".Equals(moveList[0][j]))
                                    {
                                        prevLinkID = "" + moveList[1][j];
                                        isNewVariation = false;
                                        break;
                                    }
                                    else if ("Annotation".Equals(moveList[0][j]))
                                    {
                                        linkAnnotation = "" + moveList[1][j];
                                        if (PGNLinkData.NodeVisitState.VisitedForStudents.Equals(moveList[2][i]))
                                        {
                                            moveList[2][j] = PGNLinkData.NodeVisitState.VisitedForStudents;     //Very Important. Visit the Preceding annotation move
                                        }
                                    }
                                }
                
                                // updateStudents is true when the move itself was made visible to
                                // students.
                                MakeCoachMove coachMove = new MakeCoachMove()
                                {
                                    coachingID = GameTableController.Instance.CoachingID,
                                    selectedLink = prevLinkID,
                                    nextMove = linkID,
                                    isNewVariation = isNewVariation,
                                    beforeAnnotation = beforeAnnotation,
                                    updateStudents = PGNLinkData.NodeVisitState.VisitedForStudents.Equals(moveList[2][i])
                                };
                                MessageHandler.Instance.SendMessage(coachMove);                
                                
                                if (!string.IsNullOrWhiteSpace(linkAnnotation))
                                {
                                    sendAnnotationMessage(linkID, linkAnnotation, true);
                                }
                                
                                linkAnnotation = "";
                                int linkAnnotationIndex = -1;

                                for (int j = i + 1; j < totalMoves; j++)
                                {
                                    if ("Annotation".Equals(moveList[0][j]))
                                    {
                                        linkAnnotation = "" + moveList[1][j];
                                        linkAnnotationIndex = j;
                                    }
                                    else if ("Moves".Equals(moveList[0][j]))
                                    {
                                        linkAnnotation = "";
                                        break;
                                    }
                                }

                                if (!string.IsNullOrWhiteSpace(linkAnnotation))
                                {
                                    sendAnnotationMessage(linkID, linkAnnotation, false);

                                    if (PGNLinkData.NodeVisitState.VisitedForStudents.Equals(moveList[2][i]))           //To make sure the annotation is visible if the move is visible
                                    {
                                        moveList[2][linkAnnotationIndex] = PGNLinkData.NodeVisitState.VisitedForStudents;
                                    }
                                }
                            }
                        }

                        if (!GameTableController.Instance.AmIOnlineCoach)
                        {
                            break;
                        }
                        
                        // Passed on to ShowSelection for the green highlight decision; the break
                        // ends this level's walk after the selected move.
                        newNodeVisitState = (PGNLinkData.NodeVisitState) moveList[2][i];
                        break;
                    }
                    else if (PGNLinkData.NodeVisitState.VisitedForCoaches.Equals(moveList[2][i]))
                    {
                        // A coach-visited move followed by a variation before the next move is
                        // skipped, without being copied or becoming the previous move.
                        bool moveFoundInSub = false;
                        for (int j = i + 1; j < totalMoves; j++)
                        {
                            if ("Moves".Equals(moveList[0][j]))
                            {
                                break;
                            }
                            
                            if ("SubVariation".Equals(moveList[0][j]))
                            {
                                moveFoundInSub = true;
                                break;
                            }
                        }

                        if (moveFoundInSub)
                        {
                            continue;
                        }
                    }

                    // A considered move that is not the selected one becomes the previous move for
                    // later entries and is copied.
                    prevNodeVisit = (PGNLinkData.NodeVisitState) moveList[2][i];
                    newMoveList[0].Add(moveList[0][i]);
                    newMoveList[1].Add(moveList[1][i]);
                    newMoveList[2].Add(moveList[2][i]);
                }
            }
            else if (PGNLinkData.NodeVisitState.VisitedForStudents.Equals(moveList[2][i]))
            {
                // Any other entry kind, here comments, is copied only when it is already visible
                // to students.
                newMoveList[0].Add(moveList[0][i]);
                newMoveList[1].Add(moveList[1][i]);
                newMoveList[2].Add(moveList[2][i]);
            }
        }
       
        return newMoveList;
    }

    /// <summary>
    /// Scrolls the list so a world-space Y position comes to the viewport's origin. Canvases are
    /// laid out first so positions are current, the point is converted into the scroller's local
    /// space, and the content's anchor is tweened by the difference over 0.5 s with DOTween.
    /// </summary>
    private void snapToMyPosition(float selectedYPos) 
    {
        Canvas.ForceUpdateCanvases();

        Vector2 viewportLocalPosition = scroller.transform.InverseTransformPoint(new Vector3(0, selectedYPos)); 
        contentTransform.DOAnchorPos((Vector2)scroller.transform.InverseTransformPoint(contentTransform.position) - viewportLocalPosition, 0.5f); 
    }
    
    /// <summary>
    /// Resets the game, the HTML and the line list, and shows empty text with no click callback;
    /// SetPGNData sets the callback again.
    /// </summary>
    private void clearPGNData()
    {
        htmlMoveList = "";
        pgnLinkData = null;
        selectedVariation.Clear();
        
        pgnText.SetData("", null);
    }
    
    /// <summary>
    /// Reads and writes the disabled layer's visibility. Disabling removes the shortcuts and the
    /// link-click callback, and enabling adds both. Setting the property runs these steps even when
    /// the value does not change, which OnEnable relies on.
    /// </summary>
    public bool DisablePGNHolder
    {
        get { return disabledLayer.gameObject.activeSelf; }
        set
        {
            if (value)
            {
                removeShortcuts();
                pgnText.OnLinkClickCallback = null;
            }
            else
            {
                addShortcuts();
                pgnText.OnLinkClickCallback = onNotationClicked;
            }
            
            disabledLayer.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// Hides or shows the bottom button bar and moves the scroller's bottom edge to match: 10 units
    /// from the bottom when hidden, 80 when shown, with the left edge at 10 in both cases.
    /// </summary>
    public bool HidePGNBottomRow
    {
        set
        {
            bottomBar.SetActive(!value);
            scroller.transform.GetComponent<RectTransform>().offsetMin = new Vector2(10, value ? 10 : 80);
        }
    }

    /// <summary>
    /// Tells the user by role why editing is blocked; outside online coaching a click does nothing.
    /// </summary>
    public void OnDisabledLayerClick()
    {
        if (GameTableController.Instance.IsOnlineCoaching)
        {
            string message = "";
            if (GameTableController.Instance.AmIControllingCoach)
            {
                message = "You cannot edit in Free Movement mode.";
            }
            else if (GameTableController.Instance.AmIOnlineCoach)
            {
                message = "Take Control to edit the moves.";
            }
            else
            {
                message = "You are not allowed to edit anything.";
            }
            Toast.Instance.ShowToast(message, 4f, Toast.DisplayPosition.Bottom);
        }
    }

    /// <summary>
    /// OnDisable removed the shortcuts, so re-applying the current disabled state registers them
    /// again on enable.
    /// </summary>
    private void OnEnable()
    {
        DisablePGNHolder = disabledLayer.gameObject.activeSelf;     //To reset the callback status
    }

    /// <summary>
    /// Only the shortcuts are removed; the link callback is left as it is.
    /// </summary>
    private void OnDisable()
    {
        removeShortcuts();
    }

    /// <summary>
    /// How SetPGNData chooses the selection after loading. AsItIs leaves the board and the
    /// highlight to the caller, and SelectNone's behaviour also applies whenever the game has no
    /// moves.
    /// </summary>
    public enum SelectionType
    {
        AsItIs, 
        SelectFirst, 
        SelectLast, 
        SelectNone
    }
}
