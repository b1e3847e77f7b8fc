/*
 * Draws an interactive 8x8 chess board, loads positions from space-separated FEN strings and
 * carries moves between the user, BoardUtils and the game server. setupBoard turns the first FEN
 * field into pooled SinglePawn objects seated on 64 Square prefabs. BoardUtils computes legal
 * squares, applies moves and draws highlights. In a live game a move is applied locally, sent as
 * MakeMoveRequest and confirmed by MovePawnResponse; recording, analysis and arbiter calls apply
 * moves only to recordList. A free-movement (puzzle creator) mode lets the user place pieces and
 * build a FEN with castling and en passant choices, and online coaching sends FlipBoard and
 * SetupFen messages. A System.Timers.Timer drives move-list replay by raising flags that Update
 * consumes on Unity's main thread.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using Messages;
using CommonLib;

public class Board : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance is null before the first Awake and after
    /// the board is destroyed.
    /// </summary>
    protected static Board instance;
    public static Board Instance
    {
        get { return instance; }
    }

    [SerializeField] private RectTransform myTransform;
    [SerializeField] private Image boardImage, boardFrame;
    [SerializeField] private GameObject squaresHolder, pawnsLayer, notationLayer, timerLayer;
    [SerializeField] private TextMeshProUGUI notationText;
    [SerializeField] private CapturedPieces wCapturedPieces, bCapturedPieces;
    [SerializeField] private Image disableBoard, puzzleCreatorPanel;
    [SerializeField] private TextMeshProUGUI puzzleQuestionText;

    [SerializeField] private GameObject analysisWatermark;
    [SerializeField] private Image whiteWinTrophy, blackWinTrophy;
    [SerializeField] private Image whiteDrawTrophy, blackDrawTrophy, whiteDraw1Trophy, blackDraw1Trophy, whiteDraw0Trophy, blackDraw0Trophy;
    [SerializeField] private Image selectedPawnWatermark, selectedPawnHighlight;
    [SerializeField] private InputField puzzleDescriptionInput;
    [SerializeField] private CountDownTimer puzzleTimeTaken;
    [SerializeField] private TextMeshProUGUI puzzleSolveStatus;
    [SerializeField] private PuzzleDescriptionDisplayHolder puzzleDescriptionDisplayHolder;
    [SerializeField] private MarkSquaresButton markSquaresButton;
    [SerializeField] private ArrowDrawPanel arrowDrawPanel;

    [SerializeField] private GameObject identifyChessmen;
    [SerializeField] private Image whiteIdentifyPiece, blackIdentifyPiece;
    [SerializeField] private ArbiterWaitingWindow arbiterWaitingWindow;
    [SerializeField] private CoachingPanel coachingPanel;

    [SerializeField] private TextMeshProUGUI pickPieceText;
    [SerializeField] private Image pickPieceImage, castlingRook1, castlingRook2, castlingKing, moveColorKnight;
    [SerializeField] private GameObject prevButton, nextButton;

    /// <summary>
    /// Filled by createSquares with 64 squares indexed row * TOTAL_COLUMNS + column. setupBoard
    /// fills the last row from the first FEN rank, so row 0 holds the FEN's final rank.
    /// </summary>
    public List<Square> SquaresList { get; private set; }
    /// <summary>
    /// The FEN last passed to SetupInitialBoard or CreateBoardForFenSetup. setupBoard falls back to
    /// it when asked to rebuild with no moves recorded.
    /// </summary>
    public string InitialFEN { get; private set; } = "";

    /// <summary>
    /// Object pool of pieces. Inactive entries are free for reuse. Active entries with no MySquare
    /// are puzzle-creator palette pieces and are left out of ActivePawnsList.
    /// </summary>
    public List<SinglePawn> pawnsList = new List<SinglePawn>();
    /// <summary>
    /// Each entry holds two board setups, one after white's move and one after black's. A null
    /// second slot means black has not replied yet, which is how NextMoveColor chooses "b".
    /// </summary>
    public List<string[]> MoveList { get; private set; } = new List<string[]>();
    /// <summary>
    /// Same two-slot layout as MoveList. It holds moves made while recording, analysing or during
    /// an arbiter call, so live game moves stay separate.
    /// </summary>
    private List<string[]> recordList = new List<string[]>();

    public string MoveColor { get; set; } = "w";
    /// <summary>
    /// The current position split on spaces. Index 1 is the side to move, 5 is the full-move number
    /// used by replay, 7 is the last move to highlight and 8 is an extra field padded with "-".
    /// </summary>
    private string[] currentBoardSetup = new string[0];
    /// <summary>
    /// Scratch list that replayed moves are written into, so replay never appends to MoveList or
    /// recordList.
    /// </summary>
    private List<string[]> playList = new List<string[]>();
    private System.Timers.Timer playTimer = new System.Timers.Timer();

    private bool amIWhite = true;
    public bool WhiteAtTheBottom { get; private set; } = true;

    private bool enableBoardMarking;
    private List<TextMeshProUGUI> rowText = new List<TextMeshProUGUI>(), columnText = new List<TextMeshProUGUI>();

    public string FirstMoveColor { get; private set; } = "";
    public bool IsPlayingMove { get; private set; } = false;
    /// <summary>
    /// Kept by SetSolveStatus so that clicking the status text can open the score details popup.
    /// </summary>
    private BaseSolvePlayer solvedPlayer;
    private PuzzleRatingCalculation ratingCalculation;
    public bool MoveSingleSideChessmen { get; set; }

    private string myMoveName = "";
    private BoardUtils boardUtils;
    private bool isRecording = false, isAnalysis = false;
    private SinglePawn selectedPawn;
    /// <summary>
    /// Replay state. The name and notation lists run in parallel, playMoveIndex is the next entry,
    /// playMoveCount is the printed move number and playColor is 0 for white and 1 for black.
    /// </summary>
    private List<string> playMoveNameList, playMoveNotationList;
    private int playMoveCount, playMoveIndex, playColor;
    /// <summary>
    /// Set from the playTimer thread and read in Update, so board changes happen on the main
    /// thread.
    /// </summary>
    private bool updateBoard, callAutoStop;

    /// <summary>
    /// The first half holds white pieces and the second half black. setPuzzlePawns picks one half
    /// through an offset of 0 or 1.
    /// </summary>
    private readonly List<string> PUZZLE_CREATOR_PAWNS = new List<string> {
        "K", "Q", "R", "N", "B", "P", "k", "q", "r", "n", "b", "p"
    };
    private const int PUZZLE_CREATOR_Y_POS = -360;
    /// <summary>
    /// User overrides from the castling popup. GetCurrentBoardFENArray removes a right whose flag
    /// is false, even when king and rook stand on their home squares.
    /// </summary>
    private bool manualWhiteCastleKingSide = true, manualWhiteCastleQueenSide = true;
    private bool manualBlackCastleKingSide = true, manualBlackCastleQueenSide = true;
    /// <summary>
    /// The literal "No En Passant" acts as the none choice and becomes "-" in the FEN.
    /// </summary>
    private string choosenEnPassant = "No En Passant";
    private PlayCallback playCallback;
    private SinglePawn preMovePawn;
    private Square preMoveEndSquare;
    private bool alwaysDisableBoard;
    private bool pickWhitePiece = true;
    private Timer whiteTimer, blackTimer;
    private Vector2 squareSize;
    private bool freeMovement = false;
    private bool boardSquareSelection = false;
    private CustomVideoPlayer videoPlayer;
    /// <summary>
    /// One-shot watchdog started after a move request. If no MovePawnResponse stops it within 10
    /// seconds, the player rejoins the board to resynchronise.
    /// </summary>
    private System.Timers.Timer moveResponseTimer;
    /// <summary>
    /// While true, further move requests are ignored until MovePawnResponse clears it.
    /// </summary>
    private bool sentMoveRequest = false;
    /// <summary>
    /// Tick count taken when the right button went down. 0 means no right press is being tracked.
    /// </summary>
    private long rightClickDownTime = 0L;

    // Delegates
    public delegate void MovePawnRequestDelegate(string moveName, string moveNotation);
    public delegate void PlayCallback(string whiteNotation, string blackNotation);

    // Callbacks
    public CommonUtils.GenericCallback PrevClickCallback { get; set; }
    public CommonUtils.GenericCallback NextClickCallback { get; set; }
    public CommonUtils.GenericCallback FreeMovementBoardChangeCallback { get; set; }
    public CommonUtils.GenericCallback MoveColorChangedCallback { get; set; }
    public CommonUtils.GenericCallback FreeMovementToggleCallback { get; set; }
    public CommonUtils.GenericCallback OnBoardReadyCallback { get; set; }

    private void Awake()
    {
        instance = this;
        boardUtils = new BoardUtils();
        RemovePuzzleCreatorView();
        moveResponseTimer = new System.Timers.Timer();
        moveResponseTimer.Interval = 10000;   // Call the action after 10 seconds
        // The handler stops the timer first so it fires only once per request. Elapsed runs off
        // the main thread, so the handler only sends a join request and does not touch board
        // objects.
        moveResponseTimer.Elapsed += new ElapsedEventHandler((sender, e) => {
            moveResponseTimer.Stop();
            if(BaseController.Instance is GameTableController && GameTableController.Instance.BoardID > 0)
            {
                BaseController.Instance.SendPlayerJoin(GameTableController.Instance.BoardID);
            }
        });
        moveResponseTimer.Stop();
    }

    /// <summary>
    /// Errors raised while resetting the controller or stopping replay are only logged, so instance
    /// is always cleared.
    /// </summary>
    private void OnDestroy()
    {
        try
        {
            GameTableController.Instance.ControllingCoachID = -1;
            FreeMovementBoardChangeCallback = null;
            StopMoveList();
        }
        catch (Exception e) { Debug.Log(e.Message); }
        instance = null;
    }

    /// <summary>
    /// The timers are created before createSquares because positionSquares places whiteTimer and
    /// blackTimer. OnBoardReadyCallback and BoardIsReady run last, once SquaresList exists.
    /// </summary>
    private void Start()
    {
        if (BaseController.Instance is GameTableController)
        {
            PrefabHandler.Instance.getSingleTonPrefabs<PawnPromotionPopup>(PopupLayer.Instance.Layer1);

            // The IsSpectator setter only switches the analysis view, so spectators start in
            // analysis mode.
            IsSpectator = GameTableController.Instance.IsSpectator;
            string placeholderText = "Give additional information about the puzzle...";
            if (GameTableController.Instance.IsOnlineCoaching)
            {
                placeholderText = "Enter the Current Coaching Topic...";
            }
            else if (GameTableController.Instance.CoursePanel)
            {
                placeholderText = "Enter Course Question...";
            }

            if (GlobalData.Instance.IsLandscape)
            {
                ViewUtils.SetYPos(puzzleTimeTaken.transform, 340);
            }
            puzzleDescriptionInput.placeholder.GetComponent<Text>().text = placeholderText;
            SetLandscapeBoardDimension();
            setTimerReverseScale(1.3f);
        }
        whiteTimer = PrefabHandler.Instance.getNewPrefab<Timer>(timerLayer.transform);
        blackTimer = PrefabHandler.Instance.getNewPrefab<Timer>(timerLayer.transform);
        IsBoardVisible = true;
        puzzleTimeTaken.gameObject.SetActive(false);
        puzzleSolveStatus.gameObject.SetActive(false);
        puzzleDescriptionDisplayHolder.gameObject.SetActive(false);
        prevButton.SetActive(false);
        nextButton.SetActive(false);
        EnableMarkSquaresButton = false;
        identifyChessmen.SetActive(false);
        coachingPanel.gameObject.SetActive(false);
        arbiterWaitingWindow.CloseWaitingWindow(false);
        ClearAllArrows();
        createSquares();
        if (OnBoardReadyCallback != null) OnBoardReadyCallback();
        if (BaseController.Instance is GameTableController)
        {
            GameTableController.Instance.BoardIsReady();
        }
    }

    /// <summary>
    /// Runs only in landscape for game-table views without a board ID. Width and height are read
    /// crosswise from TopBG's sizeDelta to match the landscape layout.
    /// </summary>
    public void SetLandscapeBoardDimension()
    {
        if (GlobalData.Instance.IsLandscape && BaseController.Instance is GameTableController && GameTableController.Instance.BoardID <= 0)
        {
            float width = GameTableController.Instance.TopBG.sizeDelta.y;
            float height = GameTableController.Instance.TopBG.sizeDelta.x;

            // FullBoardSize gives total width in x, the top extent in y and the (negative) bottom
            // extent in z. In enlarged view the decorations are ignored and only half the board
            // height is used each way.
            Vector3 boardSize = FullBoardSize;
            if (EnlargedView)
            {
                boardSize.y = myTransform.sizeDelta.y * 0.5f;
                boardSize.z = -boardSize.y;
            }

            float requiredWidthScale = width / boardSize.x;
            float requiredHeightScale = height / (boardSize.y - boardSize.z);
            // Takes the smaller fit ratio and keeps 2.5% margin. Example: width 1000 over board
            // 800 gives 1.25, height 900 over extent 400 - (-450) = 850 gives about 1.059, so
            // scale is about 1.059 * 0.975 = 1.032.
            float scale = (requiredWidthScale < requiredHeightScale ? requiredWidthScale : requiredHeightScale) * 0.975f;

            // Shifts left by half the extra width beyond the board itself, so a coaching panel on
            // one side does not push the board off centre.
            float xPos = GameTableController.Instance.TopBG.localPosition.x - ((boardSize.x * scale) - (myTransform.sizeDelta.x * scale)) * 0.5f;
            // Centres the extents. With y = 400 and z = -450 at scale 1.032, (400 - 450) * 1.032 *
            // 0.5 is about -25.8, so the board sits 25.8 above TopBG's centre. Coaching history
            // pins y at 0.
            float yPos = GameTableController.Instance.IsCoachingHistory ? 0 : GameTableController.Instance.TopBG.localPosition.y - ((boardSize.y * scale) + (boardSize.z * scale)) * 0.5f;

            SetBoardPosition(xPos, yPos);
            SetScale(scale);
        }
    }

    public void SetScale(float scale)
    {
        transform.localScale = new Vector3(scale, scale);
        setTimerReverseScale(scale);
    }

    /// <summary>
    /// Only boards with an ID get this. Timers and captured-piece strips are divided by the board
    /// scale, so in portrait they keep their unscaled size. In landscape, when called from
    /// SetScale, scale equals the board scale, the factor becomes 1 and they scale with the board.
    /// </summary>
    private void setTimerReverseScale(float scale)
    {
        if (GameTableController.Instance.BoardID > 0 && whiteTimer != null)
        {
            float newScale = (1f / transform.localScale.x) * (GlobalData.Instance.IsLandscape ? scale : 1f);
            blackTimer.transform.localScale = whiteTimer.transform.localScale = new Vector3(newScale, newScale);
            bCapturedPieces.transform.localScale = wCapturedPieces.transform.localScale = new Vector3(newScale, newScale);
        }
    }

    public void SetBoardPosition(float xPos, float yPos)
    {
        ViewUtils.SetPosition(transform, xPos, yPos);
    }

    public void SetBoardY(float yPos)
    {
        ViewUtils.SetYPos(transform, yPos);
    }

    /// <summary>
    /// Registers the creator's keyboard shortcuts with ShortcutsLayer. removePuzzleCreatorShortcuts
    /// unregisters by passing the same key lists.
    /// </summary>
    private void addPuzzleCreatorShortcuts()
    {
        List<ShortcutsLayer.ShortcutCallback> shortcutCallbacks = new List<ShortcutsLayer.ShortcutCallback>{
            new ShortcutsLayer.ShortcutCallback{
                // Ctrl+C writes the FEN built from the current placement and creator choices to
                // the system clipboard.
                callback = new CommonUtils.GenericCallback(() => clipboard = GetCurrentBoardFENString()),
                keyCombinations = new List<KeyCode>() { KeyCode.LeftControl, KeyCode.C },
                description = "Copy Current Board to FEN"
            },
            new ShortcutsLayer.ShortcutCallback{
                callback = new CommonUtils.GenericCallback(() => {
                    if(BaseController.Instance is GameTableController)
                    {
                        GameTableController.Instance.OnFENPaste(clipboard);
                    }
                    else
                    {
                        // Outside the game table a pasted FEN is loaded with white to move and
                        // white at the bottom. A malformed string comes back as an error text from
                        // SetupInitialBoard, which this shortcut ignores.
                        SetupInitialBoard(clipboard, true, 0);
                    }
                }),
                keyCombinations = new List<KeyCode>() { KeyCode.LeftControl, KeyCode.V },
                description = "Paste Copied FEN"
            },
            new ShortcutsLayer.ShortcutCallback{
                callback = new CommonUtils.GenericCallback(() => OnFullBoardClick(true)),
                keyCombinations = new List<KeyCode>() { KeyCode.LeftAlt, KeyCode.F },
                description = "Setup Full Board"
            },
            new ShortcutsLayer.ShortcutCallback{
                callback = new CommonUtils.GenericCallback(OnClearBoardClick),
                keyCombinations = new List<KeyCode>() { KeyCode.LeftAlt, KeyCode.Delete },
                description = "Clear the Board"
            },
            new ShortcutsLayer.ShortcutCallback{
                callback = new CommonUtils.GenericCallback(() => selectPuzzlePawn("K")),
                keyCombinations = new List<KeyCode>() { KeyCode.LeftAlt, KeyCode.K },
                description = "Select King"
            },
            new ShortcutsLayer.ShortcutCallback{
                callback = new CommonUtils.GenericCallback(() => selectPuzzlePawn("Q")),
                keyCombinations = new List<KeyCode>() { KeyCode.LeftAlt, KeyCode.Q },
                description = "Select Queen"
            },
            new ShortcutsLayer.ShortcutCallback{
                callback = new CommonUtils.GenericCallback(() => selectPuzzlePawn("B")),
                keyCombinations = new List<KeyCode>() { KeyCode.LeftAlt, KeyCode.B },
                description = "Select Bishop"
            },
            new ShortcutsLayer.ShortcutCallback{
                callback = new CommonUtils.GenericCallback(() => selectPuzzlePawn("N")),
                keyCombinations = new List<KeyCode>() { KeyCode.LeftAlt, KeyCode.N },
                description = "Select Knight"
            },
            new ShortcutsLayer.ShortcutCallback{
                callback = new CommonUtils.GenericCallback(() => selectPuzzlePawn("R")),
                keyCombinations = new List<KeyCode>() { KeyCode.LeftAlt, KeyCode.R },
                description = "Select Rook"
            },
            new ShortcutsLayer.ShortcutCallback{
                callback = new CommonUtils.GenericCallback(() => selectPuzzlePawn("P")),
                keyCombinations = new List<KeyCode>() { KeyCode.LeftAlt, KeyCode.P },
                description = "Select Pawn"
            },
            new ShortcutsLayer.ShortcutCallback{
                callback = new CommonUtils.GenericCallback(OnPickPawnClick),
                keyCombinations = new List<KeyCode>() { KeyCode.LeftAlt, KeyCode.C },
                description = "Change Piece Color"
            },
            new ShortcutsLayer.ShortcutCallback{
                callback = new CommonUtils.GenericCallback(OnCastlingClick),
                keyCombinations = new List<KeyCode>() { KeyCode.LeftControl, KeyCode.LeftAlt, KeyCode.C },
                description = "Change Castling Options"
            },
            new ShortcutsLayer.ShortcutCallback{
                callback = new CommonUtils.GenericCallback(OnEnPassantClick),
                keyCombinations = new List<KeyCode>() { KeyCode.LeftControl, KeyCode.LeftAlt, KeyCode.N },
                description = "Change En-Passant Options"
            },
            new ShortcutsLayer.ShortcutCallback{
                callback = new CommonUtils.GenericCallback(OnMoveColorClick),
                keyCombinations = new List<KeyCode>() { KeyCode.LeftControl, KeyCode.LeftAlt, KeyCode.M },
                description = "Change First Move Color"
            }
        };
        ShortcutsLayer.Instance.AddShortcutCallback(shortcutCallbacks);
    }

    /// <summary>
    /// Selects the first active palette piece (one with no square) whose name matches ignoring
    /// case. The palette shows one colour at a time, so "K" also finds the black king when black is
    /// showing.
    /// </summary>
    private void selectPuzzlePawn(string pawnName)
    {
        if (pawnsList != null)
        {
            foreach (SinglePawn pawn in pawnsList)
            {
                if (pawn.gameObject.activeSelf && pawn.MySquare == null && pawn.PawnName.Equals(pawnName, StringComparison.CurrentCultureIgnoreCase))
                {
                    SelectedPawn = pawn;
                    break;
                }
            }
        }
    }

    private void removePuzzleCreatorShortcuts()
    {
        List<List<KeyCode>> keyPressList = new List<List<KeyCode>>{
            new List<KeyCode> { KeyCode.LeftControl, KeyCode.V },
            new List<KeyCode> { KeyCode.LeftAlt, KeyCode.F },
            new List<KeyCode> { KeyCode.LeftAlt, KeyCode.Delete },
            new List<KeyCode> { KeyCode.LeftAlt, KeyCode.K },
            new List<KeyCode> { KeyCode.LeftAlt, KeyCode.Q },
            new List<KeyCode> { KeyCode.LeftAlt, KeyCode.B },
            new List<KeyCode> { KeyCode.LeftAlt, KeyCode.N },
            new List<KeyCode> { KeyCode.LeftAlt, KeyCode.R },
            new List<KeyCode> { KeyCode.LeftAlt, KeyCode.P },
            new List<KeyCode> { KeyCode.LeftAlt, KeyCode.C },
            new List<KeyCode> { KeyCode.LeftControl, KeyCode.LeftAlt, KeyCode.C },
            new List<KeyCode> { KeyCode.LeftControl, KeyCode.LeftAlt, KeyCode.N },
            new List<KeyCode> { KeyCode.LeftControl, KeyCode.LeftAlt, KeyCode.M }
        };
        ShortcutsLayer.Instance.RemoveShortcutCallback(keyPressList);
    }

    /// <summary>
    /// Wraps Unity's system clipboard buffer.
    /// </summary>
    private string clipboard
    {
        get
        {
            return GUIUtility.systemCopyBuffer;
        }
        set
        {
            GUIUtility.systemCopyBuffer = value;
        }
    }

    /// <summary>
    /// Stored per player id in local storage. The getter first forces the value to false for anyone
    /// who is not the controlling coach, so only that coach can read true.
    /// </summary>
    public bool EnlargedView
    {
        get
        {
            if (!GameTableController.Instance.AmIControllingCoach)
                LocalStorageUtils.storeLocally("EnlargedBoard" + PlayerInfo.Instance.playerId, false);
            return LocalStorageUtils.getBooleanValue("EnlargedBoard" + PlayerInfo.Instance.playerId);
        }
        set
        {
            LocalStorageUtils.storeLocally("EnlargedBoard" + PlayerInfo.Instance.playerId, value);
            if (coachingPanel.gameObject.activeSelf)
            {
                coachingPanel.SetEnlargeIcons();
            }
        }
    }

    /// <summary>
    /// Starts from half the board height each way and lets every visible decoration push the top or
    /// bottom edge outward through getBoardEdge. The coaching panel widens the total width instead.
    /// </summary>
    public Vector3 FullBoardSize
    {
        get
        {
            float boardEdge = myTransform.sizeDelta.y * 0.5f;
            Vector2 row1Row32Edge = new Vector2(boardEdge, -boardEdge);
            float totalWidth = myTransform.sizeDelta.x;
            if (coachingPanel.gameObject.activeSelf)
            {
                totalWidth += coachingPanel.transform.GetComponent<RectTransform>().sizeDelta.x * 0.5f + Math.Abs(coachingPanel.transform.localPosition.x) - myTransform.sizeDelta.x * 0.5f;
            }
            if (puzzleDescriptionInput.gameObject.activeSelf)
            {
                row1Row32Edge = getBoardEdge(row1Row32Edge, puzzleDescriptionInput.transform.GetComponent<RectTransform>());
            }
            if (puzzleSolveStatus.gameObject.activeSelf && puzzleSolveStatus.text.Length > 0)
            {
                row1Row32Edge = getBoardEdge(row1Row32Edge, puzzleSolveStatus.transform.GetComponent<RectTransform>());
            }
            if (GameTableController.Instance.IsCoachingHistory || (puzzleQuestionText.gameObject.activeSelf && puzzleQuestionText.text.Length > 0))
            {
                row1Row32Edge = getBoardEdge(row1Row32Edge, puzzleQuestionText.transform.GetComponent<RectTransform>());
            }
            if (puzzleCreatorPanel.gameObject.activeSelf || GameTableController.Instance.AmIControllingCoach || GameTableController.Instance.IsCoachingHistory)
            {
                row1Row32Edge = getBoardEdge(row1Row32Edge, puzzleCreatorPanel.transform.GetComponent<RectTransform>(), 1.5f, 5);
            }
            if (GameTableController.Instance.IsCoachingHistory || puzzleTimeTaken.gameObject.activeSelf)
            {
                row1Row32Edge = getBoardEdge(row1Row32Edge, puzzleTimeTaken.transform.GetComponent<RectTransform>());
            }
            if(whiteWinTrophy.gameObject.activeSelf)
            {
                row1Row32Edge = getBoardEdge(row1Row32Edge, whiteWinTrophy.transform.GetComponent<RectTransform>());
            }
            else if(whiteDrawTrophy.gameObject.activeSelf || whiteDraw1Trophy.gameObject.activeSelf || whiteDraw0Trophy.gameObject.activeSelf)
            {
                row1Row32Edge = getBoardEdge(row1Row32Edge, whiteDrawTrophy.transform.GetComponent<RectTransform>());
                row1Row32Edge = getBoardEdge(row1Row32Edge, blackDrawTrophy.transform.GetComponent<RectTransform>());
            }
            else if (blackWinTrophy.gameObject.activeSelf)
            {
                row1Row32Edge = getBoardEdge(row1Row32Edge, blackWinTrophy.transform.GetComponent<RectTransform>());
            }
            if(whiteTimer != null && whiteTimer.gameObject.activeSelf)
            {
                row1Row32Edge = getBoardEdge(row1Row32Edge, whiteTimer.transform.GetComponent<RectTransform>());
                row1Row32Edge = getBoardEdge(row1Row32Edge, blackTimer.transform.GetComponent<RectTransform>());
            }
            return new Vector3(totalWidth, row1Row32Edge.x, row1Row32Edge.y);
        }
    }

    /// <summary>
    /// An element above the centre (y &gt; 0) raises the top edge to max(edge, y) plus its scaled
    /// height, otherwise the bottom edge drops to min(edge, y) minus it. Example: edge (355, -355),
    /// element at y = 380 with height 40 gives 380 + 20 = 400 on top.
    /// </summary>
    private Vector2 getBoardEdge(Vector2 currentEdge, RectTransform transform, float heightPercent=0.5f, float delta=0f)
    {
        float yPos = transform.localPosition.y;
        float height = transform.sizeDelta.y * heightPercent + delta;
        if (yPos > 0)
        {
            currentEdge.x = (currentEdge.x > yPos ? currentEdge.x : yPos) + height;
        }
        else
        {
            currentEdge.y = (currentEdge.y < yPos ? currentEdge.y: yPos) - height;
        }
        return currentEdge;
    }

    /// <summary>
    /// Creates the 64 squares and one label per file and rank from the notationText template, which
    /// is then hidden so only the copies show.
    /// </summary>
    private void createSquares()
    {
        SquaresList = PrefabHandler.Instance.getPrefabList<Square>(64, squaresHolder.transform);

        squareSize = SquaresList[0].transform.GetComponent<RectTransform>().sizeDelta;

        for (int i = 0; i < GameConstants.TOTAL_COLUMNS; i++)
        {
            var textPiece = Instantiate(notationText);
            textPiece.text = GameConstants.COLUMN_NAMES[i];
            textPiece.transform.SetParent(notationLayer.transform, false);
            columnText.Add(textPiece);
        }
        for (int i = 0; i < GameConstants.TOTAL_ROWS; i++)
        {
            var textPiece = Instantiate(notationText);
            textPiece.text = GameConstants.ROW_NAMES[i];
            textPiece.transform.SetParent(notationLayer.transform, false);
            rowText.Add(textPiece);
        }
        notationText.gameObject.SetActive(false);
        positionSquares();
    }

    /// <summary>
    /// Lays out squares, labels, timers, trophies and captured strips for the current orientation.
    /// sendFlipMessage is false when the orientation arrived from another client, so it is not
    /// echoed back.
    /// </summary>
    private void positionSquares(bool sendFlipMessage=true)
    {
        if (SquaresList == null)
        {
            return;
        }
        Square prevSquare = null;
        float directionModifier = 1;
        float textOffset = 10f;
        float row0YPos = 355f, row32YPos = -355;
        Vector2 wCapturedPos = new Vector2(-300, 355), bCapturedPos = new Vector2(-300, -355);
        bool isGameTable = BaseController.Instance is GameTableController;
        // One-on-one tables use 365 instead of 355 for the top and bottom rows (portrait top
        // included), and landscape then pulls both 10 inward. Landscape one-on-one ends at top 345
        // and bottom -355.
        if (isGameTable && GameTableController.Instance.IsOneOnOne && (!GameTableController.Instance.IsGameComplete || GlobalData.Instance.IsLandscape))
        {
            if (!GlobalData.Instance.IsLandscape)
            {
                row0YPos = 365f;
                wCapturedPos.y = 365f;
            }
            row32YPos = -365;
            wCapturedPos.x = -300;
            bCapturedPos.x = -300;
            bCapturedPos.y = -365;
        }

        if (BaseController.Instance is GameTableController && GameTableController.Instance.IsOneOnOne && GlobalData.Instance.IsLandscape)
        {
            row0YPos -= 10;
            row32YPos += 10;
            wCapturedPos.y -= 10;
            bCapturedPos.y += 10;
        }

        // With white at the bottom, white's timer and trophies use the bottom y and
        // wCapturedPieces goes to the bottom slot. Flipping swaps every pair.
        float wTimerYPos = row32YPos, bTimerYPos = row0YPos;
        Vector2 wCapturedTransform = bCapturedPos, bCapturedTransform = wCapturedPos;
        if (!WhiteAtTheBottom)
        {
            directionModifier = -1;
            wTimerYPos = row0YPos;
            bTimerYPos = row32YPos;
            wCapturedTransform = wCapturedPos;
            bCapturedTransform = bCapturedPos;
        }

        // In coaching, the orientation change is broadcast so the other participants follow it.
        if (BaseController.Instance is GameTableController && GameTableController.Instance.SendCoachingChangesMessage && sendFlipMessage)
        {
            GameTableController instc = GameTableController.Instance;
            Messages.FlipBoard flip = new Messages.FlipBoard();
            flip.coachingID = instc.CoachingID;
            flip.whiteAtTheBottom = WhiteAtTheBottom;
            MessageHandler.Instance.SendMessage(flip);
        }

        // add timer positions
        ViewUtils.SetYPos(whiteTimer.transform, wTimerYPos);
        ViewUtils.SetYPos(blackTimer.transform, bTimerYPos);
        ViewUtils.SetYPos(whiteWinTrophy.transform, wTimerYPos);
        ViewUtils.SetYPos(blackWinTrophy.transform, bTimerYPos);
        ViewUtils.SetYPos(whiteDrawTrophy.transform, wTimerYPos);
        ViewUtils.SetYPos(blackDrawTrophy.transform, bTimerYPos);
        ViewUtils.SetYPos(whiteDraw1Trophy.transform, wTimerYPos);
        ViewUtils.SetYPos(blackDraw1Trophy.transform, bTimerYPos);
        ViewUtils.SetYPos(whiteDraw0Trophy.transform, wTimerYPos);
        ViewUtils.SetYPos(blackDraw0Trophy.transform, bTimerYPos);
        ViewUtils.SetPosition(wCapturedPieces.transform, wCapturedTransform);
        ViewUtils.SetPosition(bCapturedPieces.transform, bCapturedTransform);

        // directionModifier -1 walks from the opposite corner, so a flip moves positions while
        // each index keeps the same square name.
        float x = -GameConstants.SQUARE_START.x * directionModifier, y = -GameConstants.SQUARE_START.y * directionModifier;
        bool isWhite = false;

        Color whiteSquareNumber = new Color(0.95f, 0.92f, 0.89f), blackSquareNumber = new Color(0.53f, 0.36f, 0.235f);

        for (int row = 0; row < GameConstants.TOTAL_ROWS; row++)
        {
            // Row 0 starts on a dark square and colours alternate along each row and between rows.
            isWhite = (row % 2) != 0;
            if (prevSquare != null)
            {
                y += prevSquare.transform.GetComponent<RectTransform>().sizeDelta.y * directionModifier;
            }
            x = -GameConstants.SQUARE_START.x * directionModifier;
            for (int column = 0; column < GameConstants.TOTAL_COLUMNS; column++)
            {
                var newPiece = SquaresList[row * GameConstants.TOTAL_COLUMNS + column];
                prevSquare = newPiece;
                newPiece.SquareName = GameConstants.COLUMN_NAMES[column] + GameConstants.ROW_NAMES[row];
                newPiece.IsWhiteSquare = isWhite;
                ViewUtils.SetPosition(newPiece.transform, x, y);
                isWhite = !isWhite;
                if (newPiece.CurrentPawn != null)
                {
                    // Pieces follow their square's new position without animation.
                    newPiece.CurrentPawn.setPawnPosition(false);
                }
                if (row == 0)
                {
                    float columnX = x + squareSize.x * 0.5f - 10;
                    float columnY = -GameConstants.SQUARE_START.y + textOffset - squareSize.y * 0.5f;
                    ViewUtils.SetPosition(columnText[column].transform, columnX, columnY);
                    // isWhite has already been toggled, so it names the colour opposite to this
                    // square and the label gets a contrasting colour. When flipped, the labels
                    // stay on the bottom edge where row 7 sits, whose squares have the other
                    // parity, hence the inverted test.
                    bool changeColor = (WhiteAtTheBottom && isWhite) || (!WhiteAtTheBottom && !isWhite);
                    columnText[column].color = changeColor ? whiteSquareNumber : blackSquareNumber;
                }
                if (column == 0)
                {
                    // Rank labels stay on the left edge. When flipped, column 7 sits there with
                    // the opposite parity, so the same inverted colour test applies.
                    float rowX = -GameConstants.SQUARE_START.x + textOffset - squareSize.x * 0.5f;
                    float rowY = y + squareSize.y * 0.5f - 11;
                    ViewUtils.SetPosition(rowText[row].transform, rowX, rowY);
                    bool changeColor = (WhiteAtTheBottom && isWhite) || (!WhiteAtTheBottom && !isWhite);
                    rowText[row].color = changeColor ? whiteSquareNumber : blackSquareNumber;
                }
                x += squareSize.x * directionModifier;
            }
        }

        // Redrawing arrows
        arrowDrawPanel.RedrawArrows();
    }

    /// <summary>
    /// Starts from full copies of both piece lists and removes one entry for each piece on the
    /// board. List.Remove drops only the first match, so each piece cancels one copy and the
    /// remainder are the captured pieces.
    /// </summary>
    public void CreateCapturedPieces()
    {
        if(GameTableController.Instance.BoardID > 0)
        {
            wCapturedPieces.gameObject.SetActive(true);
            bCapturedPieces.gameObject.SetActive(true);
            List<string> wPieceList = GameConstants.WHITE_PIECE_LIST.GetRange(0, GameConstants.WHITE_PIECE_LIST.Count);
            List<string> bPieceList = GameConstants.BLACK_PIECE_LIST.GetRange(0, GameConstants.BLACK_PIECE_LIST.Count);
            for (int i = 0; i < GameConstants.TOTAL_ROWS; i++)
            {
                for (int count = 0; count < GameConstants.TOTAL_COLUMNS; count++)
                {
                    SinglePawn currentPawn = SquaresList[i * GameConstants.TOTAL_COLUMNS + count].CurrentPawn;
                    if (currentPawn != null)
                    {
                        string pawnName = currentPawn.PawnName;
                        wPieceList.Remove(pawnName);
                        bPieceList.Remove(pawnName);
                    }
                }
            }
            int[] currentMaterialCount = GetRelativeValue();
            // The sum of the two totals from GetRelativeValue is passed as is to white's strip and
            // negated for black's.
            int relativeMaterialCount = currentMaterialCount[0] + currentMaterialCount[1];
            wCapturedPieces.SetCapturedPieces(wPieceList, relativeMaterialCount);
            bCapturedPieces.SetCapturedPieces(bPieceList, -relativeMaterialCount);
        }
        else
        {
            wCapturedPieces.gameObject.SetActive(false);
            bCapturedPieces.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Index 0 totals PIECE_VALUE for white pieces on the board and index 1 for black pieces.
    /// </summary>
    public int[] GetRelativeValue()
    {
        int[] materialCount = { 0, 0 };
        for (int i = 0; i < GameConstants.TOTAL_ROWS; i++)
        {
            for (int count = 0; count < GameConstants.TOTAL_COLUMNS; count++)
            {
                SinglePawn currentPawn = SquaresList[i * GameConstants.TOTAL_COLUMNS + count].CurrentPawn;
                if (currentPawn != null)
                {
                    string pawnName = currentPawn.PawnName;
                    materialCount[currentPawn.IsWhitePawn ? 0 : 1] += GameConstants.PIECE_VALUE[pawnName];
                }
            }
        }
        return materialCount;
    }

    /// <summary>
    /// A null or blank FEN becomes the standard start position. The two-argument call binds to the
    /// private setupBoard, so pieces are placed without computing legal moves, highlights or a
    /// MoveColor.
    /// </summary>
    public void CreateBoardForFenSetup(string initialFen)
    {
        if (initialFen == null || initialFen.Trim().Length == 0) 
        {
            initialFen = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -";
        }
        InitialFEN = initialFen;
        AmIWhite = true;
        WhiteAtTheBottom = true;
        currentBoardSetup = initialFen.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries);
        setupBoard(currentBoardSetup, false);
    }

    /// <summary>
    /// Returns "" on success or an error text. Only the placement field is checked: it must be
    /// exactly eight slash-separated groups of word characters. An empty string skips the check and
    /// loads the default fields.
    /// </summary>
    public string SetupInitialBoard(string initialFen, bool amIWhite = true, long gameTime = 0, bool clearBoard=true, bool sendFenSetup=false)
    {
        string[] boardSetup = initialFen.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries);
        if (boardSetup.Length > 0 && !Regex.IsMatch(boardSetup[0], @"^([\w]*/){7}[\w]*$"))
        {
            return "Invalid FEN";
        }
        InitialFEN = initialFen;
        AmIWhite = amIWhite;
        WhiteAtTheBottom = amIWhite;
        if (clearBoard)
        {
            ClearBoard(false);
        }
        MoveList.Clear();
        ClearRecordList();
        if (BaseController.Instance is GameTableController)
        {
            GameTableController.Instance.ClearMoveNotations();
        }
        // sendFenSetup doubles as the flag for broadcasting the orientation, so a FEN received
        // from another client is not echoed back.
        positionSquares(sendFenSetup);

        // completing the fen for all other information
        string[] defaultFen = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -".Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries);
        int fenLength = boardSetup.Length;
        // More than nine fields move field 9 into slot 8 and copy only the first nine. Fewer
        // fields keep the defaults for the rest, so "8/8/8/8/8/8/8/8 b" still gets "KQkq - 0 1 - -
        // -".
        if (fenLength > 9)
        {
            boardSetup[8] = boardSetup[9];
            fenLength = defaultFen.Length;
        }
        for (int count = 0; count < fenLength; count++)
        {
            defaultFen[count] = boardSetup[count];
        }

        currentBoardSetup = defaultFen;

        // Clears any earlier timer callbacks so timeouts from a previous game do nothing, then
        // sets both clocks to gameTime.
        whiteTimer.SetCallback(()=> { });
        blackTimer.SetCallback(()=> { });
        SetCurrentTimer(gameTime, gameTime);

        FirstMoveColor = currentBoardSetup[1];
        // MoveColor changes only when a setup is being sent. Otherwise the private setupBoard
        // called below leaves it as it was.
        if(sendFenSetup)
        {
            MoveColor = FirstMoveColor;
        }
        return setupBoard(currentBoardSetup, sendFenSetup);
    }

    /// <summary>
    /// puzzle.result and puzzle.difficulty are 1-based indexes into the ABFeatures lists. Example:
    /// id 12, white, two moves gives "Q 12: White to Play and &lt;result&gt; in\n2 Moves with
    /// &lt;level&gt; Difficulty."
    /// </summary>
    public void ShowPuzzleQuestion(Puzzle puzzle)
    {
        ABFeatures hintList = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();
        string toPlay = puzzle.isWhiteToPlay ? "White" : "Black";
        string result = hintList.puzzleResult[puzzle.result - 1];
        string level = hintList.puzzleDifficultyLevel[puzzle.difficulty - 1];
        string questionText = (puzzle.puzzleId > 0 ? "Q " + puzzle.puzzleId + ": " : "") + toPlay + " to Play and " + result;
        if (puzzle.moveCount > 0)
        {
            questionText += " in\n" + puzzle.moveCount + " Move" + (puzzle.moveCount > 1 ? "s" : "");
        }
        questionText += " with " + level + " Difficulty.";
        ShowQuestionAndHint(questionText, puzzle.description);
    }

    public void ShowQuestionAndHint(string question, string hint)
    {

        puzzleQuestionText.text = question;
        // In landscape outside coaching the question goes above the board, the solve status to the
        // mirrored position below and the timer to the mirror of its current y. The size is then
        // refitted because FullBoardSize measures these elements.
        if (GlobalData.Instance.IsLandscape && !GameTableController.Instance.IsOnlineCoaching)
        {
            ViewUtils.SetYPos(puzzleQuestionText.transform, Mathf.Abs(puzzleQuestionText.transform.localPosition.y));
            ViewUtils.SetYPos(puzzleSolveStatus.transform, -puzzleQuestionText.transform.localPosition.y);
            ViewUtils.SetYPos(puzzleTimeTaken.transform, -puzzleTimeTaken.transform.localPosition.y);
            SetLandscapeBoardDimension();
        }

        if (hint == null || hint.Length == 0)
        {
            puzzleDescriptionDisplayHolder.gameObject.SetActive(false);
        }
        else
        {
            puzzleDescriptionDisplayHolder.Description = hint;
            puzzleDescriptionDisplayHolder.gameObject.SetActive(true);
        }
    }

    public void HidePuzzleQuestion()
    {
        puzzleQuestionText.text = "";
        puzzleDescriptionDisplayHolder.gameObject.SetActive(false);
    }

    /// <summary>
    /// The IsBoardVisible setter hides identifyChessmen, so the panel is shown only after the board
    /// has been hidden.
    /// </summary>
    public void SetIdentifyChessmen(string chessmen)
    {
        IsBoardVisible = false;
        identifyChessmen.SetActive(true);
        ViewUtils.SetIdentifyChessmenView(chessmen, whiteIdentifyPiece, blackIdentifyPiece);
    }

    /// <summary>
    /// The video player is created once and reused until RemoveVideoHolder. Creating it switches
    /// free movement off, and in portrait the question and solve status move to the mirrored side
    /// of the board.
    /// </summary>
    public void SetVideoHolder(string videoURL="", bool bringToCenter=true, bool updateQuestion=false)
    {
        IsBoardVisible = false;
        if (videoPlayer == null)
        {
            FreeMovement = false;
            videoPlayer = PrefabHandler.Instance.getNewPrefab<CustomVideoPlayer>(myTransform);
            if(GlobalData.Instance.IsLandscape)
            {
                videoPlayer.SetView((int)(myTransform.sizeDelta.x * 1.2f), false, true, 0);
            }
            else
            {
                videoPlayer.SetView((int)(myTransform.sizeDelta.x), false, true, 0);
                ViewUtils.SetYPos(puzzleQuestionText.transform, -puzzleQuestionText.transform.localPosition.y);
                ViewUtils.SetYPos(puzzleSolveStatus.transform, -puzzleQuestionText.transform.localPosition.y);
            }
        }
        if (videoURL != null && videoURL.Length > 0)
        {
            if(updateQuestion)
            {
                // When asked, the header text from the video becomes the description input, or ""
                // when there is none.
                videoPlayer.SetOnVideoCallback(new CommonUtils.GenericCallbackWithData(header=> {
                    DescriptionInput = header == null ? "" : header.ToString();
                }));
            }

            videoPlayer.URL = videoURL;
            videoPlayer.PlayVideo();
        }
        if(bringToCenter)
        {
            SetBoardY(0);
        }
    }

    public void ClearVideo()
    {
        if (videoPlayer != null)
        {
            videoPlayer.ClearVideo();
        }
    }

    /// <summary>
    /// Shows the board again only if a player existed to remove.
    /// </summary>
    public void RemoveVideoHolder()
    {
        if (videoPlayer != null)
        {
            Destroy(videoPlayer.gameObject);
            videoPlayer = null;
            IsBoardVisible = true;
        }
    }

    /// <summary>
    /// The board image's active state stands for the whole board. Showing or hiding also toggles
    /// marking tools and always hides the identify-chessmen panel.
    /// </summary>
    public bool IsBoardVisible
    {
        get
        {
            return boardImage.gameObject.activeSelf;
        }
        set
        {
            pawnsLayer.SetActive(value);
            boardFrame.gameObject.SetActive(value);
            boardImage.gameObject.SetActive(value);
            notationLayer.SetActive(value);
            EnableMarkSquaresButton = value;
            identifyChessmen.SetActive(false);
        }
    }

    public void SetCurrentTimer(long whiteRemainingTime, long blackRemainingTime)
    {
        whiteTimer.SetTime(whiteRemainingTime);
        blackTimer.SetTime(blackRemainingTime);
    }

    public void HideBothTimers()
    {
        whiteTimer.gameObject.SetActive(false);
        blackTimer.gameObject.SetActive(false);
    }

    public void FlipBoard()
    {
        WhiteAtTheBottom = !WhiteAtTheBottom;
        positionSquares();
    }

    public void SetBoardWithWhite()
    {
        WhiteAtTheBottom = true;
        positionSquares();
    }

    /// <summary>
    /// Passing true lets BoardUtils prepare the first move of a game.
    /// </summary>
    public void StartTheGame()
    {
        boardUtils.setForNextMove(currentBoardSetup, true);
    }

    /// <summary>
    /// An empty array rebuilds from the last MoveList entry (black's setup if present, else
    /// white's), then from InitialFEN, then from the start position. The two-argument call below
    /// goes to the private placement overload, not back here.
    /// </summary>
    public string setupBoard(string[] boardSetup, bool sendFenSetup = true, bool clearBoard = true)
    {
        if (boardSetup.Length == 0)
        {
            if (MoveList.Count > 0)
            {
                string[] lastMove = MoveList[MoveList.Count - 1];
                if (lastMove[1] != null)
                {
                    currentBoardSetup = lastMove[1].Split(' ');
                }
                else
                {
                    currentBoardSetup = lastMove[0].Split(' ');
                }
            }
            else
            {
                if (InitialFEN == null || InitialFEN.Length == 0)
                {
                    InitialFEN = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -";
                }
                currentBoardSetup = InitialFEN.Split(' ');
            }
        }
        else
        {
            currentBoardSetup = boardSetup;
        }
        string strReturn = setupBoard(currentBoardSetup, sendFenSetup);
        if (!FreeMovement)
        {
            // Free movement skips move generation. Otherwise the side to move comes from
            // recordList while recording, from analysis rules for non-spectators in analysis, and
            // from MoveList otherwise, and it overwrites field 1.
            boardUtils.setForNextMove(currentBoardSetup);
            MoveColor = isRecording ? NextRecordMoveColor : (isAnalysis && !GameTableController.Instance.IsSpectator) ? NextAnalysisMoveColor : NextMoveColor;
            currentBoardSetup[1] = MoveColor;
            CreateCapturedPieces();
            ClearAllMoveHighlights();
            ClearAllCheckHighlights();
            // Highlight the opponent check if there is any
            if (currentBoardSetup.Length > 8)
            {
                // Field 7 holds the last move, for example "e2e4". Values of two characters or
                // fewer, such as "-", are not highlighted.
                if (currentBoardSetup[7].Length > 2)
                {
                    boardUtils.HighlightMove(currentBoardSetup[7]);
                }

                // Both colours are checked, so a check left by either side gets its king marked.
                string currMoveColor = currentBoardSetup[1];
                string oppMoveColor = "w".Equals(currMoveColor) ? "b" : "w";
                validateCheck(currMoveColor);
                validateCheck(oppMoveColor);
            }
            else
            {
                // Shorter setups are padded to the nine-field length with field 8 set to "-". This
                // path skips highlights and check marking.
                string[] current = currentBoardSetup;
                currentBoardSetup = new string["rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -".Split(' ').Length];
                int length = current.Length;
                for (int i = 0; i < length; i++)
                {
                    currentBoardSetup[i] = current[i];
                }
                currentBoardSetup[8] = "-";
            }
        }

        // Callers that pass false, such as leaving free movement, keep arrows and highlights.
        if (clearBoard)
        {
            ClearAllArrows();
            clearAllHighlights();
            ClearAllDragHighlights();
            ClearAllMoveHighlights();
            ClearAllCheckHighlights();
        }
        return strReturn;
    }

    /// <summary>
    /// For "w" the king looked up is the black "k" and for "b" the white "K". If HasCheck returns
    /// any pieces, that king's square gets the check highlight and true comes back. With no such
    /// king it returns false.
    /// </summary>
    private bool validateCheck(string currMoveColor)
    {
        List<SinglePawn> checkPawns = boardUtils.HasCheck(currMoveColor);
        string pawnName = currMoveColor.Equals("w") ? "k" : "K";
        SinglePawn kingPawn = boardUtils.GetPawnByName(pawnName);
        if (kingPawn != null)
        {
            if (checkPawns.Count > 0)
            {
                kingPawn.MySquare.HighlightCheck();
                return true;
            }
            else
            {
                kingPawn.MySquare.RemoveCheckHighlight();
            }
        }
        return false;
    }

    /// <summary>
    /// Places pieces only. It clears the premove and returns every pooled pawn before reusing them,
    /// and grows the pool to the number of letters in the placement field.
    /// </summary>
    private string setupBoard(string[] fullFen, bool sendFenSetup)
    {
        PreMovePawn = null;
        clearAllPawns();
        string rowInfo = fullFen[0];
        int piecesOnBoard = Regex.Matches(rowInfo, @"[a-zA-Z]").Count;
        string errorInFen = "";
        // create pieces
        if (pawnsList.Count == 0)
        {
            // An empty pool is filled in one call; a smaller pool is topped up by the difference.
            pawnsList = PrefabHandler.Instance.getPrefabList<SinglePawn>(piecesOnBoard, pawnsLayer.transform);
        }
        else if (pawnsList.Count < piecesOnBoard)
        {
            pawnsList.AddRange(PrefabHandler.Instance.getPrefabList<SinglePawn>(piecesOnBoard - pawnsList.Count, pawnsLayer.transform));
        }
        string[] fullFenRow = rowInfo.Split('/');

        // A wrong rank count is rejected before any piece is placed.
        if (fullFenRow.Length != GameConstants.TOTAL_ROWS)
        {
            errorInFen = "Corrupt FEN " + rowInfo + ".\nNumber of rows is not proper.";
            Debug.LogError(errorInFen);
            return errorInFen;
        }

        try
        {
            int pawnCount = 0;
            // currentRow reads FEN ranks top-down while row counts down from the last board row.
            // column advances by the digit for empty runs: "r3k2r" puts r at 0, then 3 moves
            // column to 4 for k, then 2 moves it to 7 for r.
            for (int row = GameConstants.TOTAL_ROWS - 1, currentRow = 0; row >= 0; row--, currentRow++)
            {
                char[] singleRow = fullFenRow[currentRow].ToCharArray();
                for (int column = 0, columnInc = 0; column < GameConstants.TOTAL_COLUMNS; columnInc++)
                {
                    string rowChar = "" + singleRow[columnInc];
                    if (Regex.IsMatch(rowChar, @"[a-zA-Z]"))
                    {
                        var pawn = pawnsList[pawnCount++];
                        pawn.gameObject.SetActive(true);
                        pawn.PawnName = rowChar;
                        pawn.PuzzlePawn = false;
                        pawn.MySquare = SquaresList[row * GameConstants.TOTAL_COLUMNS + column];
                    }
                    else
                    {
                        int skipCount = int.Parse(rowChar);
                        column += skipCount - 1;
                    }
                    column++;
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogWarning(ex.Message);
            errorInFen = "Corrupt FEN " + rowInfo;
        }
        // clearAllPawns also removes palette pieces, so an open creator panel gets its palette
        // rebuilt.
        if(puzzleCreatorPanel.gameObject.activeSelf)
        {
            setPuzzlePawns();
        }

        // The setup is broadcast only when placement succeeded and sending was requested.
        if (errorInFen.Length == 0 & sendFenSetup)
        {
            sendSetupFenMessage(Utilities.GetFENStringFromArray(fullFen));
        }
        return errorInFen;
    }

    /// <summary>
    /// The caller's list object becomes recordList itself, so both sides see later changes to it.
    /// </summary>
    public void SetRecordList(List<string[]> newRecordList)
    {
        recordList = newRecordList;
    }

    public void ClearRecordList()
    {
        recordList.Clear();
    }

    public List<string[]> LogsContainer { get { return recordList; } }

    public string GetRecordFEN()
    {
        return Utilities.GetFENStringFromArray(currentBoardSetup);
    }

    public bool ShowPuzzleDescriptionInput
    {
        set
        {
            // Outside the game table and in coaching history the input stays hidden whatever value
            // is passed.
            if (!(BaseController.Instance is GameTableController) || GameTableController.Instance.IsCoachingHistory)
            {
                value = false;
            }
            puzzleDescriptionInput.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// Turns only the board image by 90 degrees; squares and pieces are not rotated.
    /// </summary>
    public bool RotateBoard {
        set
        {
            boardImage.transform.localRotation = Quaternion.Euler(0, 0, value ? 90 : 0);
        }
    }

    /// <summary>
    /// A negative timeTaken leaves the elapsed-time display as it was. Only online coaches get the
    /// creator view.
    /// </summary>
    public void SetOnlineCoachingView(CommonUtils.GenericCallback membersPanelToggleCallback, CommonUtils.GenericCallback coachesPanelToggleCallback, CommonUtils.GenericCallback taskPanelToggleCallback, long timeTaken=-1)
    {
        coachingPanel.gameObject.SetActive(true);
        if (timeTaken > -1) ShowTimeElapsed(timeTaken, 0, -1);
        ViewUtils.SetYPos(puzzleDescriptionInput.transform, 343);
        ViewUtils.SetHeight(puzzleDescriptionInput.transform, 50);
        puzzleDescriptionInput.lineType = InputField.LineType.SingleLine;
        ViewUtils.SetYPos(puzzleTimeTaken.transform, 390);
        if (GameTableController.Instance.AmIOnlineCoach) SetPuzzleCreatorView();
        ViewUtils.SetYPos(puzzleQuestionText.transform, 345);
        disableBoard.color = new Color(1, 1, 1, 0);
        FreeMovement = GameTableController.Instance.AmIControllingCoach;
        EnableMarkSquaresButton = GameTableController.Instance.AmIControllingCoach;
        coachingPanel.MembersPanelToggleCallback = membersPanelToggleCallback;
        coachingPanel.CoachesPanelToggleCallback = coachesPanelToggleCallback;
        coachingPanel.AssignTaskPanelToggleCallback = taskPanelToggleCallback;
        // Removing before adding keeps one subscription when this view is set up more than once.
        FreeMovementBoardChangeCallback -= sendSetupFenMessage;
        FreeMovementBoardChangeCallback += sendSetupFenMessage;
    }

    public void HideCoachesPanel()
    {
        coachingPanel.HideCoachPanel();
    }

    public void HideMembersPanel()
    {
        coachingPanel.HideMembersPanel();
    }

    /// <summary>
    /// The controlling coach in a live session edits the title in the input. Everyone else sees it
    /// as read-only question text.
    /// </summary>
    public string OnlineCoachingTitle
    {
        get
        {
            return puzzleDescriptionInput.text;
        }
        set
        {
            DescriptionInput = value;
            if(!GameTableController.Instance.IsCoachingHistory && GameTableController.Instance.AmIControllingCoach)
            {
                ShowPuzzleDescriptionInput = true;
                puzzleQuestionText.text = "";
            }
            else
            {
                ShowPuzzleDescriptionInput = false;
                puzzleQuestionText.text = value;
            }
        }
    }

    private void sendSetupFenMessage()
    {
        sendSetupFenMessage("");
    }

    /// <summary>
    /// An empty or null FEN means the current placement and creator choices are sent. Nothing is
    /// sent unless the controller reports that coaching changes should go out.
    /// </summary>
    private void sendSetupFenMessage(string currentFen)
    {
        if (GameTableController.Instance.SendCoachingChangesMessage)
        {
            GameTableController instc = GameTableController.Instance;
            SetupFen setupFen = new SetupFen();
            setupFen.coachingID = instc.CoachingID;
            setupFen.fen = (currentFen != null && currentFen.Length > 0 ? currentFen : GetCurrentBoardFENString());
            MessageHandler.Instance.SendMessage(setupFen);
        }
    }

    public bool EnablePrevButton
    {
        set { prevButton.SetActive(value); }
    }

    public bool EnableNextButton
    {
        set { nextButton.SetActive(value); }
    }

    public void OnPrevButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        if (PrevClickCallback != null) PrevClickCallback();
    }

    public void OnNextButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        if (NextClickCallback != null) NextClickCallback();
    }

    /// <summary>
    /// Clears the selection so highlights from the previous mode do not linger. Entering shows the
    /// creator view and lowers the coaching panel in portrait.
    /// </summary>
    private void onFreeMovementToggle()
    {
        SelectedPawn = null;
        coachingPanel.SetFreeMovement(FreeMovement);
        if (FreeMovement)
        {
            SetPuzzleCreatorView();
            if (!GlobalData.Instance.IsLandscape)
            {
                ViewUtils.SetYPos(coachingPanel.transform, -520);
            }
            ShowPuzzleDescriptionInput = BaseController.Instance is GameTableController && (GameTableController.Instance.AmIOnlineCoach || GameTableController.Instance.CoursePanel);
        }
        else
        {
            RemovePuzzleCreatorView();
            if (!GlobalData.Instance.IsLandscape)
            {
                ViewUtils.SetYPos(coachingPanel.transform, -365);
            }
            // Leaving builds a FEN from the placement and creator choices. Live coaching outside a
            // task makes it the new initial position, then the public setupBoard recomputes moves
            // while keeping arrows.
            string[] currentFen = GetCurrentBoardFENArray();
            if(GameTableController.Instance.IsOnlineCoaching && !GameTableController.Instance.IsCoachingTask)
            {
                SetupInitialBoard(Utilities.GetFENStringFromArray(currentFen), AmIWhite, 0, false);
            }
            setupBoard(currentFen, true, false);
        }
    }

    public void ArrowDrawToggle(bool isArrowDraw)
    {
        if (isArrowDraw)
        {
            markSquaresButton.ShowMarkSquarePanel = false;
            SelectedPawn = null;
        }
    }

    /// <summary>
    /// Boards with a game ID never get the creator, so the view is removed there instead.
    /// </summary>
    public void SetPuzzleCreatorView()
    {
        if (BaseController.Instance is GameTableController && GameTableController.Instance.BoardID > 0)
        {
            RemovePuzzleCreatorView();
        }
        else
        {
            // amIWhite is held at true while the panel opens and then restored through AmIWhite,
            // so the move-colour knight sprite matches the restored side.
            bool tempAmIWhite = amIWhite;
            amIWhite = true;
            puzzleCreatorPanel.gameObject.SetActive(true);
            ShowPuzzleDescriptionInput = true;
            addPuzzleCreatorShortcuts();
            if (!WhiteAtTheBottom)
            {
                GameTableController.Instance.SetBoardWithWhite();
            }
            AmIWhite = tempAmIWhite;

            clearAllHighlights();
            ClearAllDragHighlights();
            ClearAllMoveHighlights();
            ClearAllCheckHighlights();
            setPuzzlePawns();
            SetLandscapeBoardDimension();
        }
    }

    /// <summary>
    /// Lays six palette pieces of the chosen colour in a row below the board at y -360. The pick
    /// button shows the other colour's king because pressing it switches to that colour.
    /// </summary>
    private void setPuzzlePawns()
    {
        ClearAllPuzzlePawns();
        int pawnsPerSide = PUZZLE_CREATOR_PAWNS.Count / 2;
        int offset = 0;
        if (pickWhitePiece)
        {
            pickPieceImage.sprite = PawnSprites.Instance.getPawnSprite("k");
            pickPieceText.text = "Pick Black";
            castlingKing.sprite = PawnSprites.Instance.getPawnSprite("K");
            castlingRook1.sprite = castlingRook2.sprite = PawnSprites.Instance.getPawnSprite("R");
        }
        else
        {
            offset = 1;
            pickPieceImage.sprite = PawnSprites.Instance.getPawnSprite("K");
            pickPieceText.text = "Pick White";
            castlingKing.sprite = PawnSprites.Instance.getPawnSprite("k");
            castlingRook1.sprite = castlingRook2.sprite = PawnSprites.Instance.getPawnSprite("r");
        }
        // Centres the row: with six pieces and an 80-wide square, x starts at -(240 - 40) = -200
        // and steps to 200.
        float xPos = -(pawnsPerSide * 0.5f * squareSize.x - squareSize.x * 0.5f);
        for (int count = 0; count < pawnsPerSide; count++)
        {
            string pawnName = PUZZLE_CREATOR_PAWNS[offset * pawnsPerSide + count];
            var pawn = AddPuzzlePawn(pawnName, new Vector2(xPos, PUZZLE_CREATOR_Y_POS));
            xPos += squareSize.x;
            // Selection moves to the new piece of the same kind, so switching colour keeps the
            // queen selected as a queen.
            if (SelectedPawn != null && SelectedPawn.PawnName.Equals(pawnName, StringComparison.CurrentCultureIgnoreCase))
            {
                SelectedPawn = pawn;
            }
        }
    }

    public void OnPickPawnClick()
    {
        AudioObject.Instance.PlayButtonClick();
        pickWhitePiece = !pickWhitePiece;
        setPuzzlePawns();
    }

    public void OnCastlingClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Index 7 of the placement rows is white's home rank and index 0 is black's, as in FEN
        // order.
        string[] currentSetup = boardUtils.GetCurrentBoardSetup().Split('/');
        string whiteCastlingOption = getCastlingString(currentSetup[7], "K", "Q", "R");
        string blackCastlingOption = getCastlingString(currentSetup[0], "k", "q", "r");
        bool enableWhiteKing = whiteCastlingOption.Contains("K");
        bool enableWhiteQueen = whiteCastlingOption.Contains("Q");
        bool enableBlackKing = blackCastlingOption.Contains("k");
        bool enableBlackQueen = blackCastlingOption.Contains("q");
        CastlingOptionsPopup castlingPopup = PrefabHandler.Instance.getSingleTonPrefabs<CastlingOptionsPopup>(PopupLayer.Instance.Layer2);
        castlingPopup.SetData(manualWhiteCastleKingSide, manualWhiteCastleQueenSide, manualBlackCastleKingSide, manualBlackCastleQueenSide,
            enableWhiteKing, enableWhiteQueen, enableBlackKing, enableBlackQueen);
        castlingPopup.SlidePopup(3);
        castlingPopup.showPopup();
        // A choice is copied back only for options that were enabled, so a disabled option keeps
        // its earlier manual flag.
        castlingPopup.PopupCloseCallback = new CommonUtils.GenericCallback(() =>
        {
            if (enableWhiteKing)
            {
                manualWhiteCastleKingSide = castlingPopup.SelectedWhiteKing;
            }
            if (enableWhiteQueen)
            {
                manualWhiteCastleQueenSide = castlingPopup.SelectedWhiteQueen;
            }
            if (enableBlackKing)
            {
                manualBlackCastleKingSide = castlingPopup.SelectedBlackKing;
            }
            if (enableBlackQueen)
            {
                manualBlackCastleQueenSide = castlingPopup.SelectedBlackQueen;
            }
        });
    }

    /// <summary>
    /// In the creator AmIWhite doubles as the side to move written into field 1 of the built FEN.
    /// </summary>
    public void OnMoveColorClick()
    {
        AudioObject.Instance.PlayButtonClick();
        AmIWhite = !AmIWhite;
        if (MoveColorChangedCallback != null) MoveColorChangedCallback();
    }

    public void OnEnPassantClick()
    {
        AudioObject.Instance.PlayButtonClick();
        List<string> enPassantList = getEnPassantList();
        enPassantList.Insert(0, "No En Passant");
        // A stored square that is no longer possible after pieces moved falls back to no en
        // passant.
        if (!enPassantList.Contains(choosenEnPassant))
        {
            choosenEnPassant = "No En Passant";
        }
        EnPassantOptionsPopup enPassantPopup = PrefabHandler.Instance.getSingleTonPrefabs<EnPassantOptionsPopup>(PopupLayer.Instance.Layer2);
        enPassantPopup.SetData(enPassantList, choosenEnPassant);
        enPassantPopup.SlidePopup(3);
        enPassantPopup.showPopup();
        enPassantPopup.PopupCloseCallback = new CommonUtils.GenericCallback(() => choosenEnPassant = enPassantPopup.SelectedEnPassant);
    }

    /// <summary>
    /// The display is visible only when userType is above 1. Coaching history shows a paused
    /// session total; otherwise it counts up from timeElapsed plus differenceTime towards endTime.
    /// </summary>
    public void ShowTimeElapsed(long timeElapsed, long differenceTime, long endTime)
    {
        puzzleTimeTaken.gameObject.SetActive(PlayerInfo.Instance.userType > 1);
        long totalTimeElapsed = timeElapsed + differenceTime;
        if(GameTableController.Instance.IsCoachingHistory)
        {
            puzzleTimeTaken.Prefix = "Session Time : ";
            puzzleTimeTaken.CountUpTimeInMilli = totalTimeElapsed;
            puzzleTimeTaken.PauseTimer();
        }
        else
        {
            puzzleTimeTaken.CountUpTimeInMilli = totalTimeElapsed;
            puzzleTimeTaken.CountUpEndTime = endTime;
            puzzleTimeTaken.StartCountdown();
        }
    }

    public void OnCoachingSessionEnd()
    {
        puzzleTimeTaken.Prefix = "Session Time : ";
        puzzleTimeTaken.PauseTimer();
        // Assigning the title to itself reruns the setter, so the title display follows the
        // session's current state before the board is locked.
        OnlineCoachingTitle = OnlineCoachingTitle;
        FreeMovement = false;
        AlwaysDisableBoard = true;
        coachingPanel.OnCoachingSessionEnd();
    }

    public void HideTimeElapsed()
    {
        puzzleTimeTaken.KillTimer();
        puzzleTimeTaken.gameObject.SetActive(false);
    }

    /// <summary>
    /// timeTaken 0 marks the viewer as the owner, a positive value is a solve time in ms and a
    /// negative value shows "Not Solved". Scores are left out for MCQ and video questions.
    /// </summary>
    public void SetSolveStatus(BaseSolvePlayer solvePlayer, PuzzleRatingCalculation ratingCalculation, MessageDataConstants.CourseQuestionType questionType)
    {
        if (GameTableController.Instance.IsOnlineCoaching) return;
        puzzleSolveStatus.gameObject.SetActive(true);
        if (solvePlayer.timeTaken == 0)
        {
            ShowMeAsPuzzleOwner();
            return;
        }
        solvedPlayer = solvePlayer;
        this.ratingCalculation = ratingCalculation;
        puzzleSolveStatus.text = "";
        if (questionType != MessageDataConstants.CourseQuestionType.MCQ &&
            questionType != MessageDataConstants.CourseQuestionType.Video)
        {
            puzzleSolveStatus.text = "Score = " + solvedPlayer.myScore + "\n";
        }
        if (solvePlayer.timeTaken > 0)
        {
            string displayTime;
            // Up to one hour (3,600,000 ms) uses GetTimeDisplay; longer times use
            // GetLeftOverTimeDisplay.
            if (solvePlayer.timeTaken <= 3600000)
            {
                displayTime = Utilities.GetTimeDisplay(solvePlayer.timeTaken, false, true, true);
            }
            else
            {
                displayTime = Utilities.GetLeftOverTimeDisplay(solvePlayer.timeTaken);
            }
            puzzleSolveStatus.text += "Time Taken = " + displayTime;
        }
        else
        {
            puzzleSolveStatus.text += "Not Solved";
        }
    }

    public void ShowMeAsPuzzleOwner(string ownerText="Question Owner")
    {
        if (GameTableController.Instance.IsOnlineCoaching) return;
        puzzleSolveStatus.gameObject.SetActive(true);
        puzzleSolveStatus.text = ownerText;
    }

    public void OnPuzzleSolveStatusClick()
    {
        if (solvedPlayer == null || solvedPlayer.timeTaken == 0) return;
        AudioObject.Instance.PlayButtonClick();
        GameTableController.Instance.ShowPuzzleScoreDetailsPopup(solvedPlayer, ratingCalculation);
    }

    /// <summary>
    /// Returns "" when the position is a valid puzzle. ValidateBoard runs first, then the start
    /// position is rejected by comparing the placement field only.
    /// </summary>
    public string GetPuzzleError(string[] boardSetup)
    {
        string errorText = ValidateBoardSetup.ValidateBoard(ActivePawnsList);
        if (errorText.Length == 0)
        {
            if (boardSetup[0].Equals("rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -".Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries)[0]))
            {
                return "The Puzzle should not be the Initial Board Setup. Please create a proper puzzle to continue.";
            }
            // Field 1 is switched to the other side only for the OpponentHasMove call and then
            // restored, because the caller's array is changed in place.
            string currMoveColor = boardSetup[1];
            string oppMoveColor = "w".Equals(currMoveColor) ? "b" : "w";
            boardSetup[1] = oppMoveColor;
            bool oppHasMove = boardUtils.OpponentHasMove(boardSetup);
            boardSetup[1] = currMoveColor;
            if (!oppHasMove)
            {
                return "<0> cannot move any pawn".Replace("<0>", "w".Equals(currMoveColor) ? "White" : "Black");
            }
            else if (validateCheck(currMoveColor))
            {
                ClearAllMoveHighlights();
                ClearAllCheckHighlights();
                return "<0> King is already under attack".Replace("<0>", "w".Equals(oppMoveColor) ? "White" : "Black");
            }
            else
            {
                ClearAllMoveHighlights();
                ClearAllCheckHighlights();
            }
        }
        return errorText;
    }

    public string DescriptionInput
    {
        get
        {
            return puzzleDescriptionInput.text;
        }
        set
        {
            puzzleDescriptionInput.text = value;
        }
    }

    public void OnDescriptionInputChange(string topic)
    {
        if (GameTableController.Instance.IsOnlineCoaching)
        {
            GameTableController instc = GameTableController.Instance;
            CoachingTopicChange coaching = new CoachingTopicChange();
            coaching.coachingID = instc.CoachingID;
            coaching.topic = topic;
            MessageHandler.Instance.SendMessage(coaching);
        }
    }

    public string GetCurrentBoardFENString(string[] currentFen=null)
    {
        if (currentFen == null)
        {
            currentFen = GetCurrentBoardFENArray();
        }
        return Utilities.GetFENStringFromArray(currentFen);
    }

    /// <summary>
    /// Builds a FEN from the creator state. Castling comes from the kings and rooks on their home
    /// squares, minus the manual overrides; side to move comes from amIWhite; fields after 3 keep
    /// the defaults "0 1 - - -".
    /// </summary>
    public string[] GetCurrentBoardFENArray()
    {
        string boardSetup = boardUtils.GetCurrentBoardSetup();
        string castlingString = "";
        string[] boardRows = boardSetup.Split('/');
        castlingString += getCastlingString(boardRows[7], "K", "Q", "R");
        castlingString += getCastlingString(boardRows[0], "k", "q", "r");

        // Example: white's rank gives "KQ", black's gives "kq" and manualWhiteCastleQueenSide is
        // false, so "KQkq" becomes "Kkq". If every right is removed the field becomes "-".
        castlingString = !manualWhiteCastleKingSide ? castlingString.Replace("K", "") : castlingString;
        castlingString = !manualWhiteCastleQueenSide ? castlingString.Replace("Q", "") : castlingString;
        castlingString = !manualBlackCastleKingSide ? castlingString.Replace("k", "") : castlingString;
        castlingString = !manualBlackCastleQueenSide ? castlingString.Replace("q", "") : castlingString;
        castlingString = castlingString.Length == 0 ? "-" : castlingString;

        string[] currentFen = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -".Split(' ');
        currentFen[0] = boardSetup;
        currentFen[1] = amIWhite ? "w" : "b";
        currentFen[2] = castlingString;
        currentFen[3] = choosenEnPassant.Equals("No En Passant") ? "-" : choosenEnPassant;
        return currentFen;
    }

    /// <summary>
    /// With white to move it scans board row index 4 and offers targets on rank 6; otherwise row
    /// index 3 and rank 3. playablePawn is the opponent's pawn that could just have made a double
    /// step.
    /// </summary>
    private List<string> getEnPassantList()
    {
        List<string> enPassantList = new List<string>();
        int row = 3, newRow = 3;
        string playablePawn = "P";
        if(amIWhite)
        {
            row = 4;
            newRow = 6;
            playablePawn = "p";
        }
        SinglePawn prevPawn = null;
        for (int i = 0; i < GameConstants.TOTAL_COLUMNS; i++)
        {
            SinglePawn currentPawn = SquaresList[row * GameConstants.TOTAL_COLUMNS + i].CurrentPawn;
            if (currentPawn != null)
            {
                if (currentPawn.PawnName.Equals("P", StringComparison.CurrentCultureIgnoreCase))
                {
                    // A pawn that differs in colour from the previous pawn in the scan gives a
                    // target. A non-pawn piece resets prevPawn, and empty squares leave it
                    // unchanged.
                    if (prevPawn != null && !prevPawn.PawnName.Equals(currentPawn.PawnName))
                    {
                        // The target is in the column of whichever pawn is playablePawn. With
                        // white to move, P at column 3 then p at column 4 gives COLUMN_NAMES[4] +
                        // 6.
                        string newPawnPosition = GameConstants.COLUMN_NAMES[i - (prevPawn.PawnName.Equals(playablePawn) ? 1 : 0)] + newRow;
                        if (!enPassantList.Contains(newPawnPosition))
                        {
                            enPassantList.Add(newPawnPosition);
                        }
                    }
                    prevPawn = currentPawn;
                }
                else
                {
                    prevPawn = null;
                }
            }
        }
        return enPassantList;
    }

    /// <summary>
    /// Returns the king letter for king-side castling and the queen letter for queen-side when the
    /// piece at file index 4 is the given king and a rook is the rank string's last or first
    /// character. "r3k2r" with k, q, r gives "kq".
    /// </summary>
    private string getCastlingString(string row, string king, string queen, string rook)
    {
        string castlingString = "";
        if (row.Length > 1)
        {
            int rowLength = row.Length;
            bool isValid = false;
            int position = 0;
            for (int columnDelta = 0; columnDelta < rowLength; columnDelta++)
            {
                if (Regex.IsMatch("" + row[columnDelta], @"[a-zA-Z]"))
                {
                    if (position == 4)
                    {
                        isValid = king.Equals("" + row[columnDelta]);
                        break;
                    }
                    position++;
                }
                else
                {
                    // Digits add their count of empty files, so "r3k" puts k at position 4.
                    position += int.Parse("" + row[columnDelta]);
                }
            }
            if (isValid)
            {
                if (rook.Equals("" + row[row.Length - 1]))
                {
                    castlingString += king;
                }
                if (rook.Equals("" + row[0]))
                {
                    castlingString += queen;
                }
            }
        }
        return castlingString;
    }

    public void RemovePuzzleCreatorView()
    {
        puzzleCreatorPanel.gameObject.SetActive(false);
        // The description input stays visible for course panels and online coaches even with the
        // creator closed.
        ShowPuzzleDescriptionInput = BaseController.Instance is GameTableController && (GameTableController.Instance.CoursePanel || GameTableController.Instance.AmIOnlineCoach);
        selectedPawnHighlight.gameObject.SetActive(false);
        removePuzzleCreatorShortcuts();
    }

    /// <summary>
    /// Reuses an inactive pawn with the same name first, then any inactive pawn, and creates a new
    /// prefab only when none is free. Palette pieces are shown at 0.8 scale.
    /// </summary>
    public SinglePawn AddPuzzlePawn(string pawnName, Vector2 atPosition)
    {
        int totalPawns = pawnsList.Count;
        SinglePawn newPawn = null;
        if (pawnsList != null)
        {
            foreach (SinglePawn pawn in pawnsList)
            {
                if (!pawn.gameObject.activeSelf && pawnName.Equals(pawn.PawnName, StringComparison.OrdinalIgnoreCase))
                {
                    newPawn = pawn;
                    break;
                }
            }
        }
        if (newPawn == null)
        {
            for (int i = 0; i < totalPawns; i++)
            {
                if (!pawnsList[i].gameObject.activeSelf)
                {
                    newPawn = pawnsList[i];
                    break;
                }
            }
            if (newPawn == null)
            {
                newPawn = PrefabHandler.Instance.getNewPrefab<SinglePawn>(pawnsLayer.transform);
                pawnsList.Add(newPawn);
            }
        }
        newPawn.gameObject.SetActive(true);
        newPawn.PuzzlePawn = true;
        newPawn.PawnName = pawnName;
        newPawn.transform.localPosition = atPosition;
        newPawn.transform.localScale = new Vector3(0.8f, 0.8f);
        // Placing a palette piece closes the arrow and mark panels so clicks go to placing pieces.
        arrowDrawPanel.ShowDrawArrowPanel = false;
        markSquaresButton.ShowMarkSquarePanel = false;
        return newPawn;
    }

    public void OnClearBoardClick()
    {
        AudioObject.Instance.PlayButtonClick();
        ClearBoard(false);
        if (FreeMovementBoardChangeCallback != null) FreeMovementBoardChangeCallback();
    }

    /// <summary>
    /// Palette pieces survive the clear. On the game table the empty board is sent through
    /// sendSetupFenMessage. When sendSetupFen is false, ControllingCoachID is held at -1 through
    /// the clearing and that call and restored afterwards.
    /// </summary>
    public void ClearBoard(bool sendSetupFen)
    {
        long controllingCoachID = BaseController.Instance is GameTableController ? GameTableController.Instance.ControllingCoachID : -1;
        if(!sendSetupFen && BaseController.Instance is GameTableController)
        {
            GameTableController.Instance.ControllingCoachID = -1;
        }
        ClearAllArrows();
        SelectedPawn = null;
        ClearAllNonPuzzlePawns();
        ClearAllCheckHighlights();
        ClearAllMoveHighlights();
        clearAllHighlights();
        ClearAllMarkedSquares();
        if(BaseController.Instance is GameTableController)
        {
            sendSetupFenMessage();
            GameTableController.Instance.ControllingCoachID = controllingCoachID;
        }
    }

    /// <summary>
    /// Calls the private setupBoard overload, so no move generation or broadcast happens here. The
    /// change callback is left to send the new setup where one is registered.
    /// </summary>
    public void OnFullBoardClick(bool playSound=false)
    {
        if(playSound) AudioObject.Instance.PlayButtonClick();
        SelectedPawn = null;
        setupBoard("rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -".Split(' '), false);
        if (FreeMovementBoardChangeCallback != null) FreeMovementBoardChangeCallback();
    }

    public int MoveCount
    {
        get
        {
            return MoveList.Count;
        }
    }

    /// <summary>
    /// After the last MoveList entry, a null black slot means black moves next and a filled one
    /// means white. With no moves, or when MoveSingleSideChessmen is on, FirstMoveColor applies.
    /// </summary>
    public string NextMoveColor
    {
        get
        {
            if (!MoveSingleSideChessmen && MoveList.Count > 0)
            {
                if (MoveList[MoveList.Count - 1][1] == null)
                {
                    return "b";
                }
                else
                {
                    return "w";
                }
            }
            else
            {
                return FirstMoveColor;
            }
        }
    }

    /// <summary>
    /// Same rule over recordList. It falls back to NextMoveColor while replaying or when nothing
    /// has been recorded.
    /// </summary>
    private string NextRecordMoveColor
    {
        get
        {
            if (!MoveSingleSideChessmen && recordList.Count > 0 && !IsPlayingMove)
            {
                if (recordList[recordList.Count - 1][1] == null)
                {
                    return "b";
                }
                else
                {
                    return "w";
                }
            }
            else
            {
                return NextMoveColor;
            }
        }
    }

    /// <summary>
    /// Unlike the other two, this ignores MoveSingleSideChessmen. With no recorded moves it uses
    /// FirstMoveColor unless an analysis move exists, in which case it takes the colour opposite
    /// field 1.
    /// </summary>
    private string NextAnalysisMoveColor
    {
        get
        {
            if (recordList.Count > 0 && !IsPlayingMove)
            {
                if (recordList[recordList.Count - 1][1] == null)
                {
                    return "b";
                }
                else
                {
                    return "w";
                }
            }
            else
            {
                if (!GameTableController.Instance.HasAnalysisMove) return FirstMoveColor;
                else if ("w".Equals(currentBoardSetup[1])) return "b";
                else return "w";
            }
        }
    }

    /// <summary>
    /// Clearing the selection also drops any premove and every highlight. In free movement a
    /// selection shows the piece as a watermark with a ring. Otherwise BoardUtils highlights the
    /// squares it may reach.
    /// </summary>
    public SinglePawn SelectedPawn
    {
        get
        {
            return selectedPawn;
        }
        set
        {
            selectedPawn = value;
            if (selectedPawn == null)
            {
                PreMovePawn = null;
                clearAllHighlights();
                selectedPawnWatermark.gameObject.SetActive(false);
                selectedPawnHighlight.gameObject.SetActive(false);
            }
            else
            {
                if (FreeMovement)
                {
                    selectedPawnWatermark.sprite = PawnSprites.Instance.getPawnSprite(value.PawnName);
                    selectedPawnWatermark.gameObject.SetActive(true);
                    selectedPawnHighlight.gameObject.SetActive(true);
                    selectedPawnHighlight.transform.localPosition = value.transform.localPosition;
                    boardUtils.HighlightBoardSetup();
                }
                else
                {
                    // A premove is picked while the opponent is to move, so when PreMovePawn is
                    // set the squares are computed for the colour opposite MoveColor.
                    boardUtils.highlightPossibleSquares(value, currentBoardSetup, PreMovePawn == null ? MoveColor : ("w".Equals(MoveColor) ? "b" : "w"));
                }
                arrowDrawPanel.ShowDrawArrowPanel = false;
                markSquaresButton.ShowMarkSquarePanel = false;
            }
        }
    }

    /// <summary>
    /// Every change first clears the old premove highlights and end square, then marks the new
    /// pawn's square.
    /// </summary>
    public SinglePawn PreMovePawn
    {
        get
        {
            return preMovePawn;
        }
        set
        {
            boardUtils.ClearPreMoveHighlights(SquaresList);
            PreMoveEndSquare = null;
            if(value != null)
            {
                value.MySquare.HighlightPreMove();
            }
            preMovePawn = value;
        }
    }

    public string PreMovePromotedPawn { get; set; }

    public Square PreMoveEndSquare
    {
        get
        {
            return preMoveEndSquare;
        }
        // null only removes the previous end square's highlight. A square redraws both premove
        // marks and, for a white pawn ending on rank 8 or a black pawn on rank 1, asks for the
        // promotion piece now.
        set
        {
            if (value == null)
            {
                if (preMoveEndSquare != null)
                {
                    preMoveEndSquare.RemovePremoveHighlight();
                }
            }
            else
            {
                boardUtils.ClearPreMoveHighlights(SquaresList);
                clearAllHighlights();
                PreMovePawn.MySquare.HighlightPreMove();
                value.HighlightPreMove();
                if (PreMovePawn != null)
                {
                    if ((PreMovePawn.PawnName.Equals("P") && value.SquareName.Substring(1).Equals("8")) ||
                        (PreMovePawn.PawnName.Equals("p") && value.SquareName.Substring(1).Equals("1")))
                    {
                        PawnPromotionPopup.Instance.ShowPawnPromotionPopup(PreMovePawn.IsWhitePawn, new PawnPromotionPopup.PawnPromotionDelegate(promotedPawn =>
                        {
                            // Stored in lower case, the form MovePawnRequest appends to a move
                            // name such as "e7e8q".
                            PreMovePromotedPawn = promotedPawn.ToLower();
                        }));
                    }
                }
            }
            preMoveEndSquare = value;
        }
    }

    /// <summary>
    /// Only pieces standing on squares count, so palette pieces are left out of validation.
    /// </summary>
    public List<SinglePawn> ActivePawnsList
    {
        get
        {
            List<SinglePawn> activePawnList = new List<SinglePawn>();

            for (int count = pawnsList.Count, currentCount=0; currentCount < count; currentCount++)
            {
                if (pawnsList[currentCount].gameObject.activeSelf && pawnsList[currentCount].MySquare != null)
                {
                    activePawnList.Add(pawnsList[currentCount]);
                }
            }
            return activePawnList;
        }
    }

    public bool AmIWhite
    {
        get
        {
            return amIWhite;
        }
        private set
        {
            amIWhite = value;
            moveColorKnight.sprite = PawnSprites.Instance.getPawnSprite(value ? "N" : "n");
        }
    }

    /// <summary>
    /// True when the player's colour is the one drawn at the bottom, for example black with the
    /// board flipped.
    /// </summary>
    public bool AmIAtTheBottom
    {
        get
        {
            return (amIWhite && WhiteAtTheBottom) || (!amIWhite && !WhiteAtTheBottom);
        }
    }

    public bool IsMyMove
    {
        get
        {
            string currentMoveColor = NextMoveColor;
            return ((amIWhite && "w".Equals(currentMoveColor)) || (!amIWhite && "b".Equals(currentMoveColor)));
        }
    }

    public bool IsWhiteToPlay
    {
        get
        {
            return "w".Equals(MoveColor);
        }
    }

    public bool IsRecording
    {
        get
        {
            return isRecording;
        }
        set
        {
            isRecording = value;
        }
    }

    /// <summary>
    /// Selecting the last notation leaves analysis unless the viewer is a spectator or the game is
    /// over. Any other notation enters analysis.
    /// </summary>
    public void OnNotationSelect(bool isEndNotation)
    {
        if(isEndNotation)
        {
            changeAnalysisView(GameTableController.Instance.IsSpectator || GameTableController.Instance.IsGameComplete);
            return;
        }
        IsAnalysis = true;
    }

    /// <summary>
    /// Enabling installs a Ctrl-release handler that closes the arrow and mark panels and registers
    /// their shortcuts; disabling removes both.
    /// </summary>
    public bool EnableMarkSquaresButton
    {
        set
        {
            enableBoardMarking = value;
            arrowDrawPanel.gameObject.SetActive(value);            
            markSquaresButton.gameObject.SetActive(value);
            if (value)
            {
                ShortcutsLayer.Instance.ControlUpCallback = new CommonUtils.GenericCallback(()=> {
                    if(arrowDrawPanel.ShowDrawArrowPanel)
                    {
                        arrowDrawPanel.ShowDrawArrowPanel = false;
                    }
                    if(markSquaresButton.ShowMarkSquarePanel)
                    {
                        markSquaresButton.ShowMarkSquarePanel = false;
                    }
                });
                arrowDrawPanel.AddShortcuts();
                markSquaresButton.AddShortcuts();
            }
            else
            {
                ShortcutsLayer.Instance.ControlUpCallback = null;
                arrowDrawPanel.RemoveShortcuts();
                markSquaresButton.RemoveShortcuts();
            }
            arrowDrawPanel.HideWithAlpha();
            markSquaresButton.HideWithAlpha();
        }
    }

    public bool IsAnalysis
    {
        get
        {
            return isAnalysis;
        }
        // Spectators and finished games are always kept in analysis. Leaving analysis rebuilds the
        // board from MoveList and reselects the last notation.
        set
        {
            if (GameTableController.Instance.IsSpectator || GameTableController.Instance.IsGameComplete)
            {
                value = true;
            }
            changeAnalysisView(value);
            if (!value)
            {
                setupBoard(new string[0]);
                if (MovesNotation.Instance != null)
                {
                    MovesNotation.Instance.SelectEndNotation(false);
                }
            }
        }
    }

    public bool IsSpectator
    {
        set { changeAnalysisView(value); }
    }

    private void changeAnalysisView(bool analyze)
    {
        isAnalysis = analyze;
        analysisWatermark.SetActive((!GameTableController.Instance.IsOnlineCoaching && !GameTableController.Instance.IsCourseWindow) && analyze);
        if(GameBottomBar.Instance != null)
        {
            GameBottomBar.Instance.SetAnalysisButton(analyze);
        }
    }

    public bool FreeMovement
    {
        get
        {
            return freeMovement;
        }
        // Turning it on while the coaching board is enlarged shrinks it first.
        // onFreeMovementToggle runs on every assignment, even when the value does not change.
        set
        {
            if(coachingPanel.gameObject.activeSelf & value && freeMovement != value && EnlargedView)
            {
                coachingPanel.EnlargeBoard(false);
            }

            freeMovement = value;
            if (freeMovement)
            {
                EnableBoardAccess = true;
                // In live coaching outside a task, entering free movement clears the moves shown
                // in team chat.
                if(BaseController.Instance is GameTableController && GameTableController.Instance.IsOnlineCoaching && !GameTableController.Instance.IsCoachingTask)
                {
                    TeamGameChat.Instance.DeleteAllMoves();
                }
            }
            onFreeMovementToggle();
            if (FreeMovementToggleCallback != null) FreeMovementToggleCallback();
        }
    }

    public void OnSquareSelectAsSelection(Square square)
    {
        GameTableController.Instance.OnSelectedSquareChange(square);
    }

    public bool IsBoardSquareSelection
    {
        get
        {
            return boardSquareSelection;
        }
        // Turning selection on unlocks the board and clears the piece selection and arrow panel,
        // so clicks mark squares instead.
        set
        {
            boardSquareSelection = value;
            if(value)
            {
                AlwaysDisableBoard = false;
                EnableBoardAccess = true;
                SelectedPawn = null;
                arrowDrawPanel.ShowDrawArrowPanel = false;
            }
        }
    }

    /// <summary>
    /// Returns parallel lists of square names and colour names, in board index order.
    /// </summary>
    public T GetAllSelectedSquares<T>() where T: BaseSelectedSquares, new()
    {
        List<string> squareNameList = new List<string>(), markColorList = new List<string>();
        for (int count = SquaresList.Count, i = 0; i < count; i++)
        {
            if (SquaresList[i].IsSquareSelected)
            {
                squareNameList.Add(SquaresList[i].SquareName);
                markColorList.Add(Utilities.GetColorName(SquaresList[i].SelectedSquareColor));
            }
        }
        T selected = new T();
        selected.squareNameList = squareNameList;
        selected.markColorList = markColorList;
        return selected;
    }

    /// <summary>
    /// Clears existing marks first, so null only clears. Colours fall back to "Green" where the
    /// colour list is shorter than the name list.
    /// </summary>
    public void SelectSquares(BaseSelectedSquares selectedSquares)
    {
        ClearAllMarkedSquares();
        if (selectedSquares != null)
        {
            int squaresCount = SquaresList.Count;
            int squareNameCount = selectedSquares.squareNameList.Count;

            for (int i = 0; i < squaresCount; i++)
            {
                for (int j = 0; j < squareNameCount; j++)
                {
                    if (SquaresList[i].SquareName.Equals(selectedSquares.squareNameList[j]))
                    {
                        SquaresList[i].SelectSquare(true, j < selectedSquares.markColorList.Count? selectedSquares.markColorList[j] : "Green");
                    }
                }
            }
        }
    }

    public void ShowDeleteArrowsHighlightsPopup()
    {
        List<BoardArrow> arrowList = arrowDrawPanel.GetActiveArrows();
        CourseSelectedSquares selectedSquares = Board.Instance.GetAllSelectedSquares<CourseSelectedSquares>();
        if (arrowList.Count > 0 || selectedSquares.squareNameList.Count > 0)
        {
            DeleteArrowPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<DeleteArrowPopup>(PopupLayer.Instance.Layer2);
            popup.SlidePopup(3);
            popup.showPopup();
        }
        else
        {
            Toast.Instance.ShowToast("There are no Arrows or Highlights to Delete", 2f, Toast.DisplayPosition.Middle);
        }
    }

    /// <summary>
    /// Closes the delete popup once no arrows or marked squares remain.
    /// </summary>
    public void OnArrowAndHighlightDeletePostProcess()
    {
        if(PrefabHandler.Instance.IsOpen<DeleteArrowPopup>())
        {
            List<BoardArrow> arrowList = arrowDrawPanel.GetActiveArrows();
            CourseSelectedSquares selectedSquares = Board.Instance.GetAllSelectedSquares<CourseSelectedSquares>();
            if (arrowList.Count == 0 && selectedSquares.squareNameList.Count == 0)
            {
                PrefabHandler.Instance.getSingleTonPrefabs<DeleteArrowPopup>().hidePopup();
            }
        }
    }

    /// <summary>
    /// The rank is parsed from the square name after its first character. A pawn reaching rank 1 or
    /// the last rank needs a promotion piece, for example "e7" to "e8" becomes "e7e8q".
    /// </summary>
    public void MovePawnRequest(Square newSquare)
    {
        int newRow = int.Parse(newSquare.SquareName.Substring(1));
        string moveName;
        if (selectedPawn.PawnName.ToUpper().Equals("P") && (newRow == GameConstants.TOTAL_ROWS || newRow == 1))
        {
            // A promotion chosen during the premove is used directly, and all premove state is
            // then cleared.
            if (PreMovePromotedPawn != null && PreMovePromotedPawn.Length > 0)
            {
                moveName = selectedPawn.MySquare.SquareName + newSquare.SquareName + PreMovePromotedPawn;
                makeMovePawnRequest(moveName, true, true);
                PreMovePawn = null;
                PreMoveEndSquare = null;
                PreMovePromotedPawn = null;
                return;
            }

            // The pawn is captured because the selection may change before the popup callback
            // runs.
            SinglePawn promotionPawn = selectedPawn;
            PawnPromotionPopup.Instance.ShowPawnPromotionPopup(selectedPawn.IsWhitePawn, new PawnPromotionPopup.PawnPromotionDelegate(promotedPawn =>
            {
                moveName = promotionPawn.MySquare.SquareName + newSquare.SquareName + promotedPawn.ToLower();
                makeMovePawnRequest(moveName, true, true);
            }));
        }
        else
        {
            moveName = selectedPawn.MySquare.SquareName + newSquare.SquareName;
            makeMovePawnRequest(moveName, true, true);
        }
    }

    /// <summary>
    /// Ignored while a move list is replaying. Recording, analysis and arbiter calls apply the move
    /// to recordList only, with no server message.
    /// </summary>
    public void makeMovePawnRequest(string moveName, bool animate, bool playSound, bool addToMoveNotation = true)
    {
        if (!IsPlayingMove)
        {
            if (isRecording || isAnalysis || GameTableController.Instance.IsInArbiterCall)
            {
                boardUtils.movePawn(moveName, currentBoardSetup, recordList, animate, playSound, addToMoveNotation);
            }
            else
            {
                // A live move is accepted only when field 1 matches the player's colour and no
                // request is pending. It is applied to MoveList at once, the 10-second watchdog
                // starts and a 7-second busy cursor shows while the server answers.
                if ((amIWhite && currentBoardSetup[1].Equals("w")) || (!amIWhite && currentBoardSetup[1].Equals("b")))
                {
                    if (!sentMoveRequest)
                    {
                        sentMoveRequest = true;
                        moveResponseTimer.Start();
                        myMoveName = moveName;
                        boardUtils.movePawn(moveName, currentBoardSetup, MoveList, animate, playSound, addToMoveNotation);
                        MakeMoveRequest moveRequest = new MakeMoveRequest();
                        moveRequest.boardId = GameTableController.Instance.BoardID;
                        moveRequest.teamId = GameTableController.Instance.MyTeamID;
                        moveRequest.moveName = moveName;
                        MessageHandler.Instance.SendMessage(moveRequest);
                        PopupLayer.Instance.ShowBusyCursor(7f);
                    }
                }
            }
        }        
    }

    /// <summary>
    /// Clears the pending flag and watchdog. An empty myMoveName means the move was not made here,
    /// so it is applied now. A reply that differs from the local move triggers a rejoin to
    /// resynchronise; a matching reply needs nothing more.
    /// </summary>
    public void MovePawnResponse(string moveSquare, bool animate, bool playSound)
    {
        sentMoveRequest = false;
        moveResponseTimer.Stop();
        if (myMoveName.Length == 0)
        {
            boardUtils.movePawn(moveSquare, currentBoardSetup, MoveList, animate, playSound);
        }
        else if (!myMoveName.Equals(moveSquare, StringComparison.CurrentCultureIgnoreCase))
        {
            BaseController.Instance.SendPlayerJoin(GameTableController.Instance.BoardID);
        }
        myMoveName = "";
        ABFeatures hintList = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();
        // Remote app checks run when MoveList.Count is a multiple of remoteCheckMove, for example
        // at 10, 20, 30 with a value of 10, and only for animated moves by a non-spectator when
        // IsMyMove is true.
        if (!GameTableController.Instance.IsSpectator && IsMyMove && animate && MoveList.Count % hintList.remoteCheckMove == 0)
        {
            GameTableController.Instance.CheckForRemoteApps();
        }
    }

    /// <summary>
    /// Replies of three characters or fewer are ignored. Several space-separated moves let the user
    /// pick one in a popup; a single move is applied to recordList directly. SendValidateMove stays
    /// false until a move is applied.
    /// </summary>
    public void ValidateMoveResponse(string moveSquare, bool animate, bool playSound)
    {
        if (moveSquare.Length > 3)
        {
            GameTableController.Instance.SendValidateMove = false;
            string[] moveNameList = moveSquare.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries);
            int totalMoves = moveNameList.Length;
            if (totalMoves > 1)
            {
                string currFEN = GetCurrentBoardFENString();
                OpponentsPuzzleMovePopup puzzleMovePopup = PrefabHandler.Instance.getSingleTonPrefabs<OpponentsPuzzleMovePopup>(PopupLayer.Instance.Layer2);
                puzzleMovePopup.SetData(currFEN, amIWhite, moveNameList, getMoveNotation(moveNameList, totalMoves),
                    new CommonUtils.GenericCallback(()=> {
                        boardUtils.movePawn(puzzleMovePopup.SelectedMove, currentBoardSetup, recordList, animate, playSound);
                        GameTableController.Instance.SendValidateMove = true;
                    }
                ));
                puzzleMovePopup.showPopup();
            }
            else
            {
                boardUtils.movePawn(moveSquare, currentBoardSetup, recordList, animate, playSound);
                GameTableController.Instance.SendValidateMove = true;
            }
        }
    }

    /// <summary>
    /// Each candidate is played silently to get its notation and then undone through
    /// AutoCallRemoveLastMove, so every notation comes from the same position.
    /// </summary>
    private string[] getMoveNotation(string[] moveNameList, int totalMoves)
    {
        string[] moveNotationList = new string[totalMoves];
        for (int count = 0; count < totalMoves; count++)
        {
            moveNotationList[count] = boardUtils.movePawn(moveNameList[count], currentBoardSetup, recordList, false, false);
            GameTableController.Instance.AutoCallRemoveLastMove();
        }
        return moveNotationList;
    }

    /// <summary>
    /// Analysis moves always go to the analysis list. Otherwise nothing is sent while replaying,
    /// and the moves go to the recording or the live notation.
    /// </summary>
    public void UpdateMoveNotation(List<string[]> moveList)
    {
        if (IsAnalysis)
        {
            GameTableController.Instance.AddAnalysisMove(moveList);
        }
        else if (!IsPlayingMove)
        {
            if (IsRecording)
            {
                GameTableController.Instance.RecordMove(moveList);
            }
            else
            {
                GameTableController.Instance.AppendMoveNotation(moveList);
            }
        }
    }

    /// <summary>
    /// Runs the clock of the side to move and pauses the other, vibrating 500 ms when the turn
    /// passes to this player. During an arbiter call both clocks end up paused.
    /// </summary>
    public void UpdateTimer(bool vibrate)
    {
        string currentMoveColor = NextMoveColor;
        if ("w".Equals(currentMoveColor))
        {
            blackTimer.PauseTimer();
            whiteTimer.StartTimer();
            if (amIWhite && vibrate)
            {
                BaseNativeCall.Instance.Vibrate(500);
            }
        }
        else
        {
            whiteTimer.PauseTimer();
            blackTimer.StartTimer();
            if (!amIWhite && vibrate)
            {
                BaseNativeCall.Instance.Vibrate(500);
            }
        }
        if(GameTableController.Instance.IsInArbiterCall)
        {
            StopAllTimer();
        }
    }

    public bool IsMyTimerRunning
    {
        get
        {
            return (amIWhite && whiteTimer.IsTimerRunning) || (!amIWhite && blackTimer.IsTimerRunning);
        }
    }

    public long MyRemainingTime
    {
        get
        {
            return amIWhite ? whiteTimer.GetTimeRemaining : blackTimer.GetTimeRemaining;
        }
    }

    public void StopAllTimer()
    {
        blackTimer.PauseTimer();
        whiteTimer.PauseTimer();
    }

    public bool AlwaysDisableBoard
    {
        set
        {
            alwaysDisableBoard = value;
            if(value)
            {
                EnableBoardAccess = false;
            }
        }
    }

    /// <summary>
    /// Order of precedence: AlwaysDisableBoard keeps the overlay on, analysis keeps it off, and
    /// otherwise the overlay shows when access is false.
    /// </summary>
    public bool EnableBoardAccess
    {
        set
        {
            if(alwaysDisableBoard)
            {
                disableBoard.gameObject.SetActive(true);
                return;
            }
            if(isAnalysis)
            {
                disableBoard.gameObject.SetActive(false);
                return;
            }
            disableBoard.gameObject.SetActive(!value);
        }
    }

    public void DisabledBoardAlpha(float alpha)
    {
        disableBoard.color = new Color(0, 0, 0, alpha);
    }

    public void PauseMoveList()
    {
        playTimer.Enabled = false;
    }

    public void ResumeMoveList()
    {
        playTimer.Enabled = true;
    }

    /// <summary>
    /// Stops a running or just-finished replay and rebuilds the board from MoveList. On real boards
    /// in analysis it also resets the play button and reselects the last notation.
    /// </summary>
    public void StopMoveList()
    {
        if (callAutoStop || IsPlayingMove || playTimer.Enabled)
        {
            playTimer.Enabled = false;
            IsPlayingMove = false;
            setupBoard(new string[0]);
        }
        if(GameTableController.Instance.BoardID > 0 && IsAnalysis && GameBottomBar.Instance != null)
        {
            GameBottomBar.Instance.StopPlay();
            MovesNotation.Instance.SelectEndNotation(false);
        }
    }

    /// <summary>
    /// Sums PIECE_VALUE over each letter of the placement field, by default for the current board.
    /// </summary>
    public int GetMaterialValue(string fenToCalculate = "")
    {
        if(fenToCalculate == null || fenToCalculate.Length == 0)
        {
            fenToCalculate = boardUtils.GetCurrentBoardSetup();
        }
        string boardSetup = fenToCalculate.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries)[0];
        string[] rows = boardSetup.Split('/');
        int materialValue = 0;
        for (int count = rows.Length, i = 0; i < count; i++)
        {
            char[] rowChars = rows[i].ToCharArray();
            for (int j = rowChars.Length, k=0; k < j; k++)
            {
                if(Regex.IsMatch(""+rowChars[k], @"[A-Za-z]"))
                {
                    materialValue += GameConstants.PIECE_VALUE["" + rowChars[k]];
                }
            }
        }
        return materialValue;
    }

    public void PlayMoveList(string variationInitialFen, List<string> moveNameList, List<string> moveNotationList, PlayCallback playCallback)
    {
        // Fresh move and record lists are created before any setup, and IsPlayingMove is set first
        // so move colour and notation updates know a replay is running.
        StopMoveList();
        MoveList = new List<string[]>();
        SetRecordList(new List<string[]>());
        IsPlayingMove = true;
        playMoveNameList = moveNameList;
        playMoveNotationList = moveNotationList;
        this.playCallback = playCallback;
        if (variationInitialFen != null && !variationInitialFen.Equals(""))
        {
            // The side to move in the variation FEN also decides the player side and orientation
            // used for the replay.
            bool amIWhite = "w".Equals(variationInitialFen.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries)[1]);
            SetupInitialBoard(variationInitialFen, amIWhite, 0);
            MoveColor = amIWhite ? "w" : "b";
        }
        else
        {
            setupBoard(new string[0]);
        }
        playColor = "w".Equals(MoveColor) ? 0 : 1;
        playMoveIndex = 0;
        // Starts from the FEN's full-move number. In puzzle view with black to move it is raised
        // by one, because Update lowers it again before printing black's first move.
        playMoveCount = int.Parse(currentBoardSetup[5]);
        if (MoveList.Count > 0 || (GameTableController.Instance.IsPuzzleView && playColor == 1))
        {
            playMoveCount++;
        }

        playList.Clear();

        // Elapsed runs on a thread-pool thread, so it only sets flags for Update to act on. The
        // first move comes after 500 ms and later ones every second; once every move has played,
        // callAutoStop ends the replay.
        playTimer.Elapsed += new ElapsedEventHandler((source, e) =>
        {
            updateBoard = true;
            playTimer.Interval = 1000;
            if (playMoveIndex >= playMoveNameList.Count)
            {
                callAutoStop = true;
                updateBoard = false;
                playTimer.Enabled = false;
                IsPlayingMove = false;
            }
        });
        playTimer.Interval = 500;
        playTimer.Enabled = true;
    }

    /// <summary>
    /// A left click outside arrow and mark modes removes all arrows and marked squares.
    /// </summary>
    public void OnMouseLeftClick()
    {
        if (enableBoardMarking && !arrowDrawPanel.ShowDrawArrowPanel && !markSquaresButton.ShowMarkSquarePanel)
        {
            ClearAllArrows();
            ClearAllMarkedSquares();
        }
    }

    /// <summary>
    /// Records the press time once per press. Arrows start from the square under the cursor unless
    /// a palette piece is selected in free movement.
    /// </summary>
    public void OnMouseRightDown()
    {
        if (rightClickDownTime == 0)
        {
            rightClickDownTime = System.DateTime.Now.Ticks;
            if (enableBoardMarking)
            {
                if (!FreeMovement || SelectedPawn == null)
                {
                    Square square = Instance.GetSquareByPosition(transform.InverseTransformPoint(Input.mousePosition));
                    arrowDrawPanel.MouseDown(Utilities.GetColor(true), square, true, true);
                }
            }
        }
    }

    /// <summary>
    /// A release within 300 ms of the press counts as a click. With a palette piece selected in
    /// free movement a click switches colour; otherwise it marks the square. Any release also
    /// finishes a pending arrow.
    /// </summary>
    public void OnMouseRightUp()
    {
        bool isClick;
        if (rightClickDownTime > 1000)
        {
            isClick = ((System.DateTime.Now.Ticks - rightClickDownTime) / TimeSpan.TicksPerMillisecond) < 300;
        }
        else
        {
            isClick = false;
        }
        rightClickDownTime = 0;

        if (isClick)
        {
            if (FreeMovement && SelectedPawn != null)
            {
                OnPickPawnClick();
            }
            else if (enableBoardMarking)
            {
                markSquaresButton.OnSquareSelect(Utilities.GetColor(false));
            }
        }

        if (enableBoardMarking)
        {
            arrowDrawPanel.ShowArrow();
            arrowDrawPanel.MouseUp();
        }
    }

    /// <summary>
    /// Once the cursor leaves the arrow's start square, the press stops counting as a click and the
    /// arrow preview is shown.
    /// </summary>
    public void OnMouseRightDrag()
    {
        if (enableBoardMarking && rightClickDownTime > 0)
        {
            string currentArrowStartSquare = arrowDrawPanel.GetCurrentArrowStartSquare;
            if (currentArrowStartSquare != null && currentArrowStartSquare.Length > 0)
            {
                Square startSquare = Instance.GetSquareByPosition(transform.InverseTransformPoint(Input.mousePosition));
                if (startSquare == null || !startSquare.SquareName.Equals(currentArrowStartSquare))
                {
                    rightClickDownTime = 0;
                    arrowDrawPanel.ShowArrow();
                }
            }
        }
    }

    /// <summary>
    /// A right press with a palette piece selected switches palette colour. Right releases outside
    /// every square are routed to OnMouseRightUp.
    /// </summary>
    private void Update()
    {
        if(Input.GetMouseButtonDown(1) && FreeMovement && SelectedPawn != null)
        {
            OnPickPawnClick();
        }
        else if (Input.GetMouseButtonUp(1) && enableBoardMarking && (GetSquareByPosition(transform.InverseTransformPoint(Input.mousePosition)) == null))
        {
            OnMouseRightUp();
        }

        // board update part
        if (updateBoard)
        {
            updateBoard = false;

            string movementText = "";
            string formerMove = "";
            // When black moves first, the move number is lowered by one and a "N.   ..." line
            // stands in for white's move. Example: 13 becomes 12 and the text is "12.   ...".
            if (playColor == 1 && playMoveIndex == 0)
            {
                playMoveCount -= 1;
                movementText = playMoveCount + ".   ...\n";
            }
            boardUtils.movePawn(playMoveNameList[playMoveIndex], currentBoardSetup, playList);
            // A black move goes in the second callback text and advances the move number. A white
            // move starts a new "N. notation" line.
            if (playColor == 1)
            {
                formerMove = formerMove + playMoveNotationList[playMoveIndex] + "\n";
                playColor = 0;
                playMoveCount++;
            }
            else
            {
                movementText = playMoveCount + ". " + playMoveNotationList[playMoveIndex] + "\n";
                playColor = 1;
            }

            if (playCallback != null) playCallback(movementText, formerMove);
            playMoveIndex++;
        }

        // The timer thread only raises this flag, so stopping the replay runs here on the main
        // thread.
        if (callAutoStop)
        {
            GameTableController.Instance.AutoStopMovePlay();
            callAutoStop = false;
        }
    }

    /// <summary>
    /// Re-seats every pooled piece and clears selection and highlights, so the view matches the
    /// board state when the app resumes.
    /// </summary>
    public void OnResume()
    {
        for (int count = pawnsList.Count, i=0; i < count; i++)
        {
            pawnsList[i].setPawnPosition(false);
        }
        clearAllHighlights();
        ClearAllDragHighlights();
        SelectedPawn = null;
        if (whiteTimer != null)
        {
            whiteTimer.OnResume();
        }
        if (blackTimer != null)
        {
            blackTimer.OnResume();
        }
    }

    /// <summary>
    /// position is in board-local space. The first square within half a square's width on both axes
    /// is returned, or null when the point is off the board.
    /// </summary>
    public Square GetSquareByPosition(Vector2 position)
    {
        int squaresCount = SquaresList.Count;
        float delta = squareSize.x * 0.5f;
        for (int count = 0; count < squaresCount; count++)
        {
            Square currentSquare = SquaresList[count];
            Vector2 squarePos = currentSquare.transform.localPosition;
            float xDif = Math.Abs(position.x - squarePos.x);
            float yDif = Math.Abs(position.y - squarePos.y);
            if (xDif <= delta && yDif <= delta)
            {
                return currentSquare;
            }
        }
        return null;
    }

    public Square GetSquareByName(string squareName)
    {
        return boardUtils.GetSquareByName(squareName);
    }

    public void OnDrawArrow(DrawArrow drawArrow)
    {
        arrowDrawPanel.OnDrawArrow(drawArrow.arrow);
    }

    public void DrawArrows<T>(List<T> arrows) where T : BaseArrow
    {
        arrowDrawPanel.DrawArrows<T>(arrows);
    }

    public List<T> GetAllArrows<T>() where T : BaseArrow, new()
    {
        return arrowDrawPanel.GetAllArrows<T>();
    }

    public void OnDeleteArrow(DeleteArrow deleteArrow)
    {
        arrowDrawPanel.OnDeleteArrow(deleteArrow);
    }

    /// <summary>
    /// Applies an orientation received from another participant without broadcasting it again.
    /// </summary>
    public void OnFlipBoard(Messages.FlipBoard flip)
    {
        WhiteAtTheBottom = flip.whiteAtTheBottom;
        positionSquares(false);
    }

    /// <summary>
    /// Side and orientation come from field 1 ignoring case. sendFenSetup stays false, so a
    /// received setup is not echoed.
    /// </summary>
    public void OnSetupFen(string setupFen)
    {
        string[] fenArray = setupFen.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries);
        SetupInitialBoard(setupFen, "w".Equals(fenArray[1], StringComparison.CurrentCultureIgnoreCase), 0);
    }

    public void clearAllPawns()
    {
        boardUtils.clearAllPawns(pawnsList);
    }

    public void ClearAllNonPuzzlePawns()
    {
        boardUtils.ClearAllNonPuzzlePawns(pawnsList);
    }

    public void ClearAllPuzzlePawns()
    {
        boardUtils.ClearAllPuzzlePawns(pawnsList);
    }

    public void ClearAllMoveHighlights()
    {
        boardUtils.ClearAllMoveHighlights(SquaresList);
    }

    public void ClearAllDragHighlights()
    {
        boardUtils.ClearAllDragHighlights(SquaresList);
    }

    public void ClearAllCheckHighlights()
    {
        boardUtils.ClearCheckHighlights(SquaresList);
    }

    public void ClearAllMarkedSquares()
    {
        markSquaresButton.ClearAllMarkedSquares(SquaresList);
    }

    public void ClearAllMarkedSquares(Color color)
    {
        markSquaresButton.ClearAllMarkedSquares(SquaresList, color);
    }

    public void clearAllHighlights()
    {
        boardUtils.clearAllHighlights(SquaresList);
    }

    public void ClearAllArrows()
    {
        arrowDrawPanel.ClearAllArrows();
    }

    public void ClearAllArrows(Color color)
    {
        arrowDrawPanel.ClearAllArrows(color);
    }

    public void ClearArrow(BoardArrow arrow)
    {
        arrowDrawPanel.ClearArrow(arrow);
    }

    public void SetLiveIcon()
    {
        coachingPanel.SetLiveIcon();
    }

    /// <summary>
    /// A participant who loses control also loses free movement, board access and marking. For the
    /// controller, AlwaysDisableBoard is cleared before access is enabled, so the overlay goes
    /// away.
    /// </summary>
    public void SetPanelButtons()
    {
        bool controller = GameTableController.Instance.AmIControllingCoach;
        coachingPanel.SetPanelButtons();
        if (!controller && freeMovement)
        {
            FreeMovement = false;
        }
        AlwaysDisableBoard = !controller;
        EnableBoardAccess = controller;
        EnableMarkSquaresButton = controller;
    }

    public void CancelRaiseHand()
    {
        coachingPanel.CancelRaiseHand();
    }

    public void OnRaiseHandRequest(int count)
    {
        coachingPanel.OnRaiseHandRequest(count);
    }

    public void SetTaskButton()
    {
        coachingPanel.SetAssignButton();
    }

    /// <summary>
    /// Stops clocks, leaves recording, enters analysis and hides the timers. gameStatus 4 and 7
    /// each show a pair of draw trophy images, and any other status shows the winner's trophy by
    /// comparing winnerId with whiteTeamId.
    /// </summary>
    public void GameComplete(GameEnd gameEndMessage)
    {
        StopAllTimer();
        IsRecording = false;
        IsAnalysis = true;
        whiteTimer.gameObject.SetActive(false);
        blackTimer.gameObject.SetActive(false);

        if (gameEndMessage.gameStatus == 4)
        {
            TournamentInfo tournament = GameTableController.Instance.GetTournamentInfo(0);
            // Status 4 uses the plain draw pair when there is no tournament or resultScoreType is
            // 0, and the other draw pair otherwise.
            if (tournament == null || tournament.resultScoreType == 0)
            {
                whiteDrawTrophy.gameObject.SetActive(true);
                blackDrawTrophy.gameObject.SetActive(true);
            }
            else
            {
                whiteDraw1Trophy.gameObject.SetActive(true);
                blackDraw1Trophy.gameObject.SetActive(true);
            }
        }
        else if (gameEndMessage.gameStatus == 7)
        {
            whiteDraw0Trophy.gameObject.SetActive(true);
            blackDraw0Trophy.gameObject.SetActive(true);
        }
        else if (GlobalData.Instance.GetStoredSocketMessage<PlayerList>().whiteTeamId == gameEndMessage.winnerId)
        {
            whiteWinTrophy.gameObject.SetActive(true);
        }
        else
        {
            blackWinTrophy.gameObject.SetActive(true);
        }
        // Repositioning places the trophies on the correct sides for the current orientation.
        positionSquares();
        EnableMarkSquaresButton = true;
    }

    public void OnTrophyClick()
    {
        GameTableController.Instance.ShowGameEndPopup();
    }

    /// <summary>
    /// Shows the arbiter window, sets both clocks to the times in the call and keeps them paused
    /// while waiting.
    /// </summary>
    public void WaitingForArbiter(ArbiterCallResponse callResponse)
    {
        arbiterWaitingWindow.SetData(callResponse);
        SetCurrentTimer(callResponse.whiteTimeRemaining, callResponse.blackTimeRemaining);
        StopAllTimer();
    }

    public void OnCompletedArbiterCallIDList(CompletedCallIDList completedList)
    {
        arbiterWaitingWindow.OnCompletedArbiterCallIDList(completedList);
    }

    public void OnOnGoingArbiterCall(OnGoingArbiterCall onGoingCall)
    {
        if(arbiterWaitingWindow.gameObject.activeSelf)
        {
            arbiterWaitingWindow.CloseWaitingWindow(true);
        }
        SetCurrentTimer(onGoingCall.callResponse.whiteTimeRemaining, onGoingCall.callResponse.blackTimeRemaining);
        StopAllTimer();
    }

    /// <summary>
    /// The predefined messages are requested first. displayType 1 shows the text as a 5-second
    /// toast; any other type sends it to the waiting window.
    /// </summary>
    public void OnArbiterMessageRespond(ArbiterMessageRespond messageRespond)
    {
        BaseController.Instance.RequestArbiterCallPredefinedMessages(arbiterCallMessages =>
        {
            if(messageRespond.displayType == 1)
            {
                Toast.Instance.ShowToast(messageRespond.message, 5f, Toast.DisplayPosition.Bottom);
                return;
            }
            arbiterWaitingWindow.SetData(messageRespond.message);
        });        
    }

    /// <summary>
    /// With no open waiting window the game simply continues. Otherwise the window decides, and the
    /// clocks restart for the side to move.
    /// </summary>
    public bool CancelArbiterCall(CancelArbiterCallResponse cancelResponse)
    {
        bool toContinueGame = true;

        if (arbiterWaitingWindow.gameObject.activeSelf)
        {
            toContinueGame = arbiterWaitingWindow.CancelArbiterCall(cancelResponse);
            UpdateTimer(true);
        }
        return toContinueGame;
    }
}
