/*
 * Holds one chess game, course question or coaching task as PGN tag values plus a tree of moves,
 * and converts between PGN text, message objects and display strings. Data comes in through
 * SetData (raw PGN text or a BaseQuestion) or CreatePGNLinkData (a finished game), and each of
 * these starts with ClearAll. SetupMoves then parses the stored move text into MovesList,
 * GenerateMoveFenList rewrites each move node as an extended FEN string, and
 * GenerateCourseAnswerList flattens the tree into answer variations. GetPGNString,
 * GetPGNMoveListString, GetHtmlMoveListString, GetCoachCourseQuestion and GetCoachingTaskMessage
 * read that state back out. MovesList is three parallel lists (tag, value, visit state), nested
 * for sub-variations.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using CommonLib;
using Messages;
using UnityEngine;
using static Messages.MessageDataConstants;

/// <summary>
/// Basically it is to read past PGN.
/// </summary>
public class
    PGNLinkData //Creating Different class just to avoid unnecessary conflicts with existing PGN code in rest of the project
{
    /// <summary>
    /// Records where the current data came from. SetData(BaseQuestion) sets CourseQuestion, both
    /// CreatePGNLinkData overloads set CompletedGame, SetupMoves stores whatever value it is
    /// passed, and ClearAll resets this to LoadingRawPGN.
    /// </summary>
    public enum LoadedDataTypeEnum
    {
        CourseQuestion = 0,
        CompletedGame = 1,
        Puzzle = 2,
        LoadingRawPGN = 3
    }

    /// <summary>
    /// Visit state kept in the third list of every MovesList level, one entry per node. StudentPGN
    /// and NoState are aliases that share values with VisitedForStudents and NotVisited.
    /// GetPGNMoveListString in student mode keeps only VisitedForStudents nodes, and
    /// parseIntoHtmlMoveList colours those nodes for a coach.
    /// </summary>
    public enum NodeVisitState
    {
        NotVisited = 0,
        VisitedForCoaches = 1,
        VisitedForStudents = 2,
        StudentPGN = VisitedForStudents,
        NoState = NotVisited
    }

    /// <summary>
    /// TeamA stands for White winning ("1-0") and TeamB for Black winning ("0-1"), as the Result
    /// tag parsing and GetPGNString show. ClearAll sets this to Draw, not None.
    /// </summary>
    public WinTeam Result { get; private set; }
    public string EventName { get; private set; } = "";
    public string Site { get; private set; } = "";
    public string Date { get; private set; } = "";
    /// <summary>
    /// Filled from a dotted Round tag, so "3.2" becomes [3, 2]. GetPGNString joins the entries back
    /// together with dots.
    /// </summary>
    public List<int> RoundList { get; private set; } = new List<int>();
    /// <summary>
    /// Holds one entry per colon-separated name in the White tag, so team games carry several
    /// players. The rating tags fill the same entries by position through getPlayer.
    /// </summary>
    public List<PlayerGameLobby> WhiteTeamPlayers { get; private set; } = new List<PlayerGameLobby>();
    public List<PlayerGameLobby> BlackTeamPlayers { get; private set; } = new List<PlayerGameLobby>();
    public string Annotator { get; private set; } = "";
    /// <summary>
    /// Extended FEN with nine space-separated fields. Field 5 is the move number, field 6 the move
    /// notation, field 7 the move name and field 8 the NAG symbol; move nodes hold the same layout.
    /// Writing through the FEN property keeps IsWhiteToPlay in step. ClearAll and Clone assign this
    /// field directly and set IsWhiteToPlay themselves.
    /// </summary>
    private string fen = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -";
    private long boardID;
    /// <summary>
    /// Held in milliseconds. The TimeControl tag carries seconds, so parsing multiplies by 1000 and
    /// GetPGNString divides by 1000.
    /// </summary>
    public long Duration { get; private set; } //time in ms
    public long IncrementTime { get; private set; } //time in ms
    public int WhiteResultRating { get; private set; }
    public int BlackResultRating { get; private set; }
    public WinType ResultReason { get; private set; }
    public MessageDataConstants.GameVariation GameVariant { get; private set; } = MessageDataConstants.GameVariation.Standard;
    public GameSubVariation SubVariation { get; private set; } = GameSubVariation.Rapid;
    public long EventID { get; private set; }
    public string EventDate { get; private set; } = "";
    public string EventType { get; private set; } = "";
    public int TableNumber { get; private set; }
    public int BoardNumber { get; private set; }
    public string TeamAName { get; private set; } = "";
    public string TeamBName { get; private set; } = "";
    public int EventRounds { get; private set; }
    public string EventCountry { get; private set; } = "";
    /// <summary>
    /// Written as the Category tag only when it is non-empty. It is set from tournament data or
    /// from a parsed Category tag.
    /// </summary>
    private string category = "";
    public GameType GameType { get; private set; } = GameType.OneVsOne;
    public string QuestionTitle { get; set; } = "";
    public MessageDataConstants.CourseQuestionType QuestionType { get; set; } = MessageDataConstants.CourseQuestionType.None;
    public int QuestionDifficulty { get; set; } = 1;
    /// <summary>
    /// Backing field for IdealTimeToSolveInSeconds. Assign through the property so that
    /// non-positive values are replaced by a computed default.
    /// </summary>
    private int idealTimeToSolveInSeconds;

    public GameQuestionType GameLearnType { get; set; } = GameQuestionType.Learn;
    public long QuestionID { get; set; }
    public int Index { get; set; }

    /// <summary>
    /// The setter turns any value of zero or less into Utilities.GetSolveTime(QuestionType,
    /// QuestionDifficulty), so type and difficulty must already be set when this is assigned.
    /// ClearAll assigns 0 after resetting both, which stores the default for type None at
    /// difficulty 1. A QTimeToSolve tag that comes before the QType tag is computed with the old
    /// type.
    /// </summary>
    public int IdealTimeToSolveInSeconds
    {
        get => idealTimeToSolveInSeconds;
        set
        {
            if (value <= 0)
                value = Utilities.GetSolveTime((int)QuestionType, QuestionDifficulty);

            idealTimeToSolveInSeconds = value;
        }
    }

    public bool RotateBoard { get; set; }
    public string QuestionHint { get; set; } = "";
    public BaseSelectedSquares SelectedSquares { get; set; }
    public List<BaseArrow> ArrowList { get; set; } = new List<BaseArrow>();
    public long FileID { get; set; }
    /// <summary>
    /// Get-only, so its contents are replaced through Clear and Add. GenerateCourseAnswerList
    /// inserts at index 0, and because a parent line is inserted after its sub-variations, the main
    /// line ends up first, which is what FirstAnswer returns.
    /// </summary>
    public List<BasePuzzleVariation> CourseAnswers { get; } = new List<BasePuzzleVariation>();
    public List<long> SharedGroups { get; set; } = new List<long>();
    /// <summary>
    /// Always three parallel lists: [0] node tag (Moves, Annotation or SubVariation), [1] value
    /// (raw move text, a move FEN string, annotation text or a nested list of the same shape), [2]
    /// NodeVisitState. ClearAll rebuilds the three empty lists, and most methods index [0] to [2]
    /// without checking the count.
    /// </summary>
    public List<List<object>> MovesList { get; private set; } = new List<List<object>>();
    /// <summary>
    /// Move text collected by SetData(string) or passed to SetupMoves. SetupMoves clears it once it
    /// has parsed it into MovesList. GetPGNString writes it out verbatim for question types
    /// strictly between None and Puzzle.
    /// </summary>
    private string rawMovesData = "";
    /// <summary>
    /// Number taken from the text before the first dot of the first move chunk that has one. It is
    /// set only while it is still 0, and ClearAll resets it.
    /// </summary>
    private int moveStartNumber;
    /// <summary>
    /// Full-move length of the longest answer variation, measured by GenerateCourseAnswerList as
    /// ceil(half-moves / 2). SetupMoves resets it before rebuilding answers, and the Game/Puzzle
    /// classification and IsPuzzle read it.
    /// </summary>
    public int TotalMovesMade { get; private set; }
    public bool IsMate { get; private set; }
    public LoadedDataTypeEnum LoadedDataType { get; private set; } = LoadedDataTypeEnum.LoadingRawPGN;
    public bool IsWhiteToPlay { get; private set; } = true;
    public BaseQuestion LoadedCourseQuestion { get; private set; }
    public bool IsSelected { get; set; } = true;
    /// <summary>
    /// When true, SetupMoves keeps the existing CourseAnswers and skips the Game/Puzzle
    /// reclassification, because the answers came from the question object rather than from parsed
    /// PGN.
    /// </summary>
    private bool createdFromCourseQuestion;

    //For Common Types
    public const int TAG_INDEX = 0;
    /// <summary>
    /// Positions of the tag, value and visit-state lists inside each MovesList level. Clone's
    /// helper uses these names while the rest of the class indexes 0, 1 and 2 directly.
    /// </summary>
    public const int VALUE_INDEX = 1;
    public const int VISITED_INDEX = 2;

    //TAGS
    public const string EVENT = "Event";
    public const string SITE = "Site";
    public const string DATE = "Date";
    public const string ROUND = "Round";
    public const string WHITE_PLAYER_NAME = "White";
    public const string BLACK_PLAYER_NAME = "Black";
    public const string RESULT = "Result";
    public const string ANNOTATOR = "Annotator";
    public const string FEN_NAME = "FEN";
    public const string BOARD_ID = "BoardID";
    public const string VARIANT = "Variant";
    public const string CATEGORY = "Category";
    public const string WHITE_ELO = "WhiteElo";
    public const string BLACK_ELO = "BlackElo";
    /// <summary>
    /// Rating tags hold one colon-separated value per player. WhiteElo/BlackElo fill fide[0], the
    /// Rapid tags fill fide[1] and the Blitz tags fill fide[2], which is why getPlayer creates fide
    /// with three zeros.
    /// </summary>
    public const string WHITE_RAPID_ELO = "WhiteRapidELO";
    public const string BLACK_RAPID_ELO = "BlackRapidELO";
    public const string WHITE_BLITZ_ELO = "WhiteBlitzELO";
    public const string BLACK_BLITZ_ELO = "BlackBlitzELO";
    public const string WHITE_EVTEFEN_ELO = "WhiteEvteFenELO";
    public const string BLACK_EVTEFEN_ELO = "BlackEvteFenELO";
    public const string WHITE_RESULT_EVTEFEN_ELO = "WhiteResultEvteFenElo";
    public const string BLACK_RESULT_EVTEFEN_ELO = "BlackResultEvteFenElo";
    public const string WHITE_PLAYER_ID = "WhiteID";
    public const string BLACK_PLAYER_ID = "BlackID";
    public const string TIME_CONTROL = "TimeControl";
    public const string RESULT_REASON = "ResultReason";
    public const string EVENT_ID = "EventID";
    public const string EVENT_DATE = "EventDate";
    public const string EVENT_TYPE = "EventType";
    public const string TABLE_NUMBER = "TableNumber";
    public const string BOARD_NUMBER = "Board";
    public const string TEAM_A_NAME = "TeamA";
    public const string TEAM_B_NAME = "TeamB";
    public const string EVENT_ROUNDS = "EventRounds";
    public const string EVENT_COUNTRY = "EventCountry";
    /// <summary>
    /// Question tags written by GetPGNString and read back by SetData(string), so a question
    /// survives a round trip through PGN text.
    /// </summary>
    public const string Q_TITLE = "QTitle";
    public const string Q_TYPE = "QType";
    public const string Q_DIFFICULTY = "QDifficulty";
    public const string Q_TIME_TO_SOLVE = "QTimeToSolve";
    public const string Q_ID = "QID";
    public const string INDEX = "Index";
    public const string ROTATE_BOARD = "RotateBoard";
    public const string Q_HINT = "QHint";
    public const string SELECTED_SQUARES = "SelectedSquares";
    public const string ARROWS = "Arrows";
    /// <summary>
    /// The three node tags stored in list [0] of MovesList. The traversal methods compare against
    /// these exact strings to decide how to read the matching value in list [1].
    /// </summary>
    public const string TAG_ANNOTATION = "Annotation";
    public const string TAG_SUBVARIATION = "SubVariation";
    public const string TAG_MOVES = "Moves";

    /// <summary>
    /// Rich-text colour tags wrapped around visited moves in the HTML move list; COLOR_END_TAG
    /// closes either of them.
    /// </summary>
    public const string MOVE_VISITED_COLOR = "<color=#00FF00>";
    public const string ANNOTATION_VISITED_COLOR = "<color=#00FF00>";
    public const string COLOR_END_TAG = "</color>";

    /// <summary>
    /// Runs ClearAll so that MovesList starts with its three empty lists, which every traversal
    /// expects.
    /// </summary>
    public PGNLinkData()
    {
        ClearAll();
    }

    /// <summary>
    /// Replaces CourseAnswers with the given items, upcast to the base variation type.
    /// </summary>
    public void SetCourseAnswers<T>(List<T> courseAnswers) where T : BasePuzzleVariation
    {
        CourseAnswers.Clear();
        if (CourseAnswers != null)
        {
            foreach (var variation in courseAnswers)
            {
                CourseAnswers.Add(variation);
            }
        }
    }

    /// <summary>
    /// Loads a course question or coaching task. It clears all state, copies the per-question
    /// extras (ids, squares, arrows, answers, groups) according to the runtime type, and then
    /// either re-parses full PGN text (type None) or copies the question fields directly.
    /// puzzleResult is decoded at the end, relative to the side to move.
    /// </summary>
    public void SetData(BaseQuestion question)
    {
        ClearAll();

        LoadedCourseQuestion = question;
        QuestionType = (CourseQuestionType)question.type;
        LoadedDataType = LoadedDataTypeEnum.CourseQuestion;
        long fileID = -1;
        long qID = 0;
        int indexValue = 0;
        createdFromCourseQuestion = true;

        // Coach course questions carry a file id and index value; coaching tasks do not, so fileID
        // stays -1 and indexValue stays 0 for them.
        if (question is CoachCourseQuestion)
        {
            CoachCourseQuestion coachQuestion = (CoachCourseQuestion)question;
            fileID = coachQuestion.fileID;
            qID = coachQuestion.qID;
            indexValue = coachQuestion.indexValue;
            SelectedSquares = coachQuestion.courseSelectedSquare;
            if (coachQuestion.sharedGroups != null)
                SharedGroups = coachQuestion.sharedGroups;

            if (coachQuestion.arrowList != null)
            {
                ArrowList.Clear();
                foreach (CourseArrow arrow in coachQuestion.arrowList)
                {
                    ArrowList.Add(arrow);
                }
            }

            CourseAnswers.Clear();
            if (coachQuestion.answerList != null)
            {
                foreach (CourseAnswerVariation variation in coachQuestion.answerList)
                {
                    CourseAnswers.Add(variation);
                }
            }
        }
        else if (question is CoachingTaskMessage)
        {
            // For a task, SharedGroups takes the assignedUsers list itself, and SelectedSquares
            // takes the task's own squares object.
            CoachingTaskMessage task = (CoachingTaskMessage)question;
            qID = task.taskID;
            SelectedSquares = task.selectedSquares;
            SharedGroups = task.assignedUsers;

            if (task.arrowList != null)
            {
                ArrowList.Clear();
                foreach (CoachingArrow arrow in task.arrowList)
                {
                    ArrowList.Add(arrow);
                }
            }

            CourseAnswers.Clear();
            if (task.answerList != null)
            {
                foreach (TaskAnswerVariation variation in task.answerList)
                {
                    CourseAnswers.Add(variation);
                }
            }
        }

        // For type None, question.pgn is full PGN text. SetData(string) calls ClearAll, which
        // empties ArrowList, CourseAnswers and SharedGroups in place, so the arrows and answers
        // are first copied into new lists. SharedGroups is swapped for a fresh list so the saved
        // reference is not emptied too. Saved values are restored only where the parsed PGN
        // supplied none.
        if (QuestionType == CourseQuestionType.None)
        {
            BaseSelectedSquares selectedSquares = SelectedSquares;
            List<BaseArrow> arrows = new List<BaseArrow>(ArrowList);
            List<BasePuzzleVariation> answers = new List<BasePuzzleVariation>(CourseAnswers);
            List<long> groups = SharedGroups;
            SharedGroups = new List<long>();
            // The nested call also leaves LoadedDataType at LoadingRawPGN and
            // createdFromCourseQuestion false, because it runs ClearAll.
            SetData(question.pgn, qID, fileID);
            // Restored here because the nested SetData ran ClearAll, which sets
            // LoadedCourseQuestion to null.
            LoadedCourseQuestion = question;
            if (SelectedSquares == null) SelectedSquares = selectedSquares;
            if (ArrowList.Count == 0) ArrowList.AddRange(arrows);
            if (CourseAnswers.Count == 0) CourseAnswers.AddRange(answers);
            SharedGroups = groups;
        }
        else
        {
            FileID = fileID;
            QuestionID = qID;
            Index = indexValue;
            QuestionDifficulty = question.difficulty;
            // Set after QuestionType and QuestionDifficulty so that a zero time resolves to the
            // default for this question's own type and difficulty.
            IdealTimeToSolveInSeconds = question.idealTimeToSolve;
            QuestionTitle = question.title;
            QuestionHint = question.hint;
            RotateBoard = question.rotateBoard;
            // Goes through the property so IsWhiteToPlay matches the question position; the
            // puzzleResult decoding below depends on it.
            FEN = question.fen;

            if (QuestionType == CourseQuestionType.Game)
            {
                // Game questions store their move text compressed. SetupMoves parses it, and
                // because createdFromCourseQuestion is already true, it keeps the answers copied
                // above instead of regenerating them.
                string pgn = Utilities.DecompressString(question.pgn);
                SetupMoves(LoadedDataTypeEnum.LoadingRawPGN, pgn);

                // Non-Learn course games keep the stored answer list. For coaching tasks the
                // answers copied in the type branch above stay in place.
                if (question.puzzleResult != (int)GameQuestionType.Learn && question is CourseQuestion courseQuestion)
                {
                    CourseAnswers.Clear();
                    if (courseQuestion.answerList != null)
                    {
                        foreach (CourseAnswerVariation variation in courseQuestion.answerList)
                        {
                            CourseAnswers.Add(variation);
                        }
                    }
                }
            }

            // Decodes the value written by GetCoachCourseQuestion: 0 none, 1 side to move wins, 2
            // mate by side to move, 3 draw, 4 side to move loses. For Game questions it holds a
            // GameQuestionType value instead. C# rejects duplicate case labels, so those enum
            // values cannot be 0–4. Example: Black to play with code 4 gives TeamA.
            switch (question.puzzleResult)
            {
                case 0:
                    Result = WinTeam.None;
                    break;
                case 1:
                    Result = IsWhiteToPlay ? WinTeam.TeamA : WinTeam.TeamB;
                    break;
                case 2:
                    Result = IsWhiteToPlay ? WinTeam.TeamA : WinTeam.TeamB;
                    IsMate = true;
                    break;
                case 3:
                    Result = WinTeam.Draw;
                    break;
                case 4:
                    Result = IsWhiteToPlay ? WinTeam.TeamB : WinTeam.TeamA;
                    break;
                case (int)GameQuestionType.Learn:
                    GameLearnType = GameQuestionType.Learn;
                    break;
                case (int)GameQuestionType.Practice:
                    GameLearnType = GameQuestionType.Practice;
                    break;
                case (int)GameQuestionType.Analyze:
                    GameLearnType = GameQuestionType.Analyze;
                    break;
            }
        }
    }

    /// <summary>
    /// Parses PGN text. Header lines starting with '[' are read as tags until the first non-empty
    /// line that does not start with '['. Every later line longer than three characters is appended
    /// to rawMovesData. Afterwards it fills a missing title from the file and player names, falls
    /// back to the start position for a short FEN, and sets GameType.
    /// </summary>
    public void SetData(string gameData, long qID, long fileID, string fileName = "")
    {
        ClearAll();

        createdFromCourseQuestion = false;
        FileID = fileID;
        QuestionID = qID;
        // Splitting on '\n' alone is enough, because the Trim below removes any trailing '\r'.
        string[] moVlist = gameData.Split('\n');
        int len = moVlist.Length;
        rawMovesData = "";
        bool isTagName = true;
        for (int i = 0; i < len; i++)
        {
            moVlist[i] = moVlist[i].Trim();
            if (moVlist[i].Length == 0) continue;
            // Once the first non-tag line is seen, this never turns back on, so a later line
            // starting with '[' is treated as move text.
            if (isTagName && moVlist[i][0] != '[') isTagName = false;
            if (isTagName)
            {
                // Splitting on quotes turns [Event "Club"] into "[Event ", "Club", "]". The name
                // is dataItem[0] without its first and last characters, which assumes exactly one
                // space before the quote. A line with no quote is skipped, and a value containing
                // a quote keeps only its first segment.
                string[] dataItem = moVlist[i].Split('"');
                if (dataItem.Length >= 2)
                {
                    string name = dataItem[0].Substring(1, dataItem[0].Length - 2);
                    string val = dataItem[1].Trim();
                    // A lone "-" is treated as an empty value, so tags parsed with int.Parse or
                    // long.Parse throw on it.
                    if (val.Equals("-")) val = "";

                    switch (name)
                    {
                        case EVENT:
                            EventName = val;
                            break;
                        case SITE:
                            Site = val;
                            break;
                        case DATE:
                            Date = val;
                            break;
                        case ROUND:
                            {
                                // Each dotted part is parsed on its own; a part that is not a
                                // number is stored as 0 and logged. Example: "4.x" gives [4, 0].
                                string[] val2 = val.Split('.');
                                int len2 = val2.Length;
                                for (int j = 0; j < len2; j++)
                                {
                                    try
                                    {
                                        RoundList.Add(int.Parse(val2[j]));
                                    }
                                    catch (System.Exception e)
                                    {
                                        RoundList.Add(0);
                                        Debug.Log(e.Message);
                                    }
                                }

                                break;
                            }
                        case WHITE_PLAYER_NAME:
                            {
                                // "A:B" creates or updates players 0 and 1 through getPlayer. Any
                                // tag order works, because the rating and ID tags fill the same
                                // entries by position.
                                string[] val2 = val.Split(':');
                                int len2 = val2.Length;
                                for (int j = 0; j < len2; j++) getPlayer(WhiteTeamPlayers, j).name = val2[j];

                                break;
                            }
                        case BLACK_PLAYER_NAME:
                            {
                                string[] val2 = val.Split(':');
                                int len2 = val2.Length;
                                for (int j = 0; j < len2; j++) getPlayer(BlackTeamPlayers, j).name = val2[j];

                                break;
                            }
                        case RESULT:
                            Result = val.Equals("1-0") ? WinTeam.TeamA : val.Equals("0-1") ? WinTeam.TeamB : val.Equals("1/2-1/2") ? WinTeam.Draw : WinTeam.None;
                            break;
                        case WHITE_ELO:
                            {
                                string[] val2 = val.Split(':');
                                int len2 = val2.Length;
                                for (int j = 0; j < len2; j++)
                                {
                                    try
                                    {
                                        // An empty part stores 0. A part that is not a number is
                                        // logged and leaves that player's earlier value in place.
                                        getPlayer(WhiteTeamPlayers, j).fide[0] = val2[j].Length > 0 ? int.Parse(val2[j]) : 0;
                                    }
                                    catch (System.Exception e)
                                    {
                                        Debug.LogError(e.Message + "\n" + e.StackTrace);
                                    }
                                }

                                break;
                            }
                        case WHITE_RAPID_ELO:
                            {
                                string[] val2 = val.Split(':');
                                int len2 = val2.Length;
                                for (int j = 0; j < len2; j++)
                                {
                                    try
                                    {
                                        getPlayer(WhiteTeamPlayers, j).fide[1] = val2[j].Length > 0 ? int.Parse(val2[j]) : 0;
                                    }
                                    catch (System.Exception e)
                                    {
                                        Debug.LogError(e.Message + "\n" + e.StackTrace);
                                    }
                                }

                                break;
                            }
                        case WHITE_BLITZ_ELO:
                            {
                                string[] val2 = val.Split(':');
                                int len2 = val2.Length;
                                for (int j = 0; j < len2; j++)
                                {
                                    try
                                    {
                                        getPlayer(WhiteTeamPlayers, j).fide[2] = val2[j].Length > 0 ? int.Parse(val2[j]) : 0;
                                    }
                                    catch (System.Exception e)
                                    {
                                        Debug.LogError(e.Message + "\n" + e.StackTrace);
                                    }
                                }

                                break;
                            }
                        case WHITE_EVTEFEN_ELO:
                            {
                                string[] val2 = val.Split(':');
                                int len2 = val2.Length;
                                for (int j = 0; j < len2; j++)
                                {
                                    try
                                    {
                                        // Fills the player's rating field rather than fide. The
                                        // first player's rating is left out of the fallback title
                                        // built later, while the others are shown in parentheses.
                                        getPlayer(WhiteTeamPlayers, j).rating = val2[j].Length > 0 ? int.Parse(val2[j]) : 0;
                                    }
                                    catch (System.Exception e)
                                    {
                                        Debug.LogError(e.Message + "\n" + e.StackTrace);
                                    }
                                }

                                break;
                            }
                        case BLACK_ELO:
                            {
                                string[] val2 = val.Split(':');
                                int len2 = val2.Length;
                                for (int j = 0; j < len2; j++)
                                {
                                    try
                                    {
                                        getPlayer(BlackTeamPlayers, j).fide[0] = val2[j].Length > 0 ? int.Parse(val2[j]) : 0;
                                    }
                                    catch (System.Exception e)
                                    {
                                        Debug.LogError(e.Message + "\n" + e.StackTrace);
                                    }
                                }

                                break;
                            }
                        case BLACK_RAPID_ELO:
                            {
                                string[] val2 = val.Split(':');
                                int len2 = val2.Length;
                                for (int j = 0; j < len2; j++)
                                {
                                    try
                                    {
                                        getPlayer(BlackTeamPlayers, j).fide[1] = val2[j].Length > 0 ? int.Parse(val2[j]) : 0;
                                    }
                                    catch (System.Exception e)
                                    {
                                        Debug.LogError(e.Message + "\n" + e.StackTrace);
                                    }
                                }

                                break;
                            }
                        case BLACK_BLITZ_ELO:
                            {
                                string[] val2 = val.Split(':');
                                int len2 = val2.Length;
                                for (int j = 0; j < len2; j++)
                                {
                                    try
                                    {
                                        getPlayer(BlackTeamPlayers, j).fide[2] = val2[j].Length > 0 ? int.Parse(val2[j]) : 0;
                                    }
                                    catch (System.Exception e)
                                    {
                                        Debug.LogError(e.Message + "\n" + e.StackTrace);
                                    }
                                }

                                break;
                            }
                        case BLACK_EVTEFEN_ELO:
                            {
                                string[] val2 = val.Split(':');
                                int len2 = val2.Length;
                                for (int j = 0; j < len2; j++)
                                {
                                    try
                                    {
                                        getPlayer(BlackTeamPlayers, j).rating = val2[j].Length > 0 ? int.Parse(val2[j]) : 0;
                                    }
                                    catch (System.Exception e)
                                    {
                                        Debug.LogError(e.Message + "\n" + e.StackTrace);
                                    }
                                }

                                break;
                            }
                        case WHITE_PLAYER_ID:
                            {
                                string[] val2 = val.Split(':');
                                int len2 = val2.Length;
                                // An empty part stores -1. A part that is not a number throws out
                                // of SetData, because this case has no catch.
                                for (int j = 0; j < len2; j++) getPlayer(WhiteTeamPlayers, j).playerId = val2[j].Length > 0 ? long.Parse(val2[j]) : -1;
                                break;
                            }
                        case BLACK_PLAYER_ID:
                            {
                                string[] val2 = val.Split(':');
                                int len2 = val2.Length;
                                for (int j = 0; j < len2; j++) getPlayer(BlackTeamPlayers, j).playerId = val2[j].Length > 0 ? long.Parse(val2[j]) : -1;
                                break;
                            }
                        case ANNOTATOR:
                            Annotator = val;
                            break;
                        case FEN_NAME:
                            FEN = val;
                            break;
                        case BOARD_ID:
                            // Like the other numeric tags below, this uses Parse with no catch, so
                            // a non-numeric value ends the whole parse with an exception.
                            boardID = long.Parse(val);
                            break;
                        case VARIANT:
                            // Only Chess960 is recognised; any other value leaves GameVariant at
                            // Standard.
                            if (val.Equals(GameVariation.Chess960.ToString())) GameVariant = GameVariation.Chess960;
                            break;
                        case CATEGORY:
                            category = val;
                            break;
                        // Any "+increment" is split off, then anything after ':' is dropped, then
                        // the part after '/' is taken if present. "600+5" gives Duration 600000
                        // and IncrementTime 5000 (Blitz). "40/5400:1800" gives 5400000 ms
                        // (Classic). SubVariation is recalculated only when this tag is present.
                        case TIME_CONTROL:
                            if (val.Length > 0)
                            {
                                string[] secondSplit = val.Split('+');
                                string[] time = secondSplit[0].Split(':')[0].Split('/');
                                Duration = 1000 * long.Parse(time[time.Length > 1 ? 1 : 0]);
                                if (secondSplit.Length > 1) IncrementTime = 1000 * long.Parse(secondSplit[1]);
                                setSubVariation();
                            }
                            break;
                        case WHITE_RESULT_EVTEFEN_ELO:
                            WhiteResultRating = int.Parse(val);
                            break;
                        case BLACK_RESULT_EVTEFEN_ELO:
                            BlackResultRating = int.Parse(val);
                            break;
                        case RESULT_REASON:
                            // Compares against the enum names; an unknown value leaves
                            // ResultReason unchanged (None after ClearAll).
                            if (val.Equals(WinType.Agreed.ToString()))
                                ResultReason = WinType.Agreed;
                            else if (val.Equals(WinType.Checkmate.ToString()))
                                ResultReason = WinType.Checkmate;
                            else if (val.Equals(WinType.InsufficientPiece.ToString()))
                                ResultReason = WinType.InsufficientPiece;
                            else if (val.Equals(WinType.Resign.ToString()))
                                ResultReason = WinType.Resign;
                            else if (val.Equals(WinType.Stalemate.ToString()))
                                ResultReason = WinType.Stalemate;
                            else if (val.Equals(WinType.ThreefoldRepetition.ToString()))
                                ResultReason = WinType.ThreefoldRepetition;
                            else if (val.Equals(WinType.Timeout.ToString()))
                                ResultReason = WinType.Timeout;
                            else if (val.Equals(WinType.FiftyMoveRule.ToString()))
                                ResultReason = WinType.FiftyMoveRule;
                            break;
                        case EVENT_ID:
                            EventID = long.Parse(val);
                            break;
                        case EVENT_DATE:
                            EventDate = val;
                            break;
                        case EVENT_TYPE:
                            EventType = val;
                            break;
                        case TABLE_NUMBER:
                            TableNumber = int.Parse(val);
                            break;
                        case BOARD_NUMBER:
                            BoardNumber = int.Parse(val);
                            break;
                        case TEAM_A_NAME:
                            TeamAName = val;
                            break;
                        case TEAM_B_NAME:
                            TeamBName = val;
                            break;
                        case EVENT_ROUNDS:
                            EventRounds = int.Parse(val);
                            break;
                        case EVENT_COUNTRY:
                            EventCountry = val;
                            break;
                        case Q_TITLE:
                            QuestionTitle = val;
                            break;
                        case Q_TYPE:
                            QuestionType = (CourseQuestionType)int.Parse(val);
                            break;
                        case Q_DIFFICULTY:
                            QuestionDifficulty = int.Parse(val);
                            break;
                        case Q_TIME_TO_SOLVE:
                            // Goes through the property, so 0 becomes the computed default using
                            // whatever QType and QDifficulty have been parsed so far.
                            IdealTimeToSolveInSeconds = int.Parse(val);
                            break;
                        case Q_ID:
                            QuestionID = long.Parse(val);
                            break;
                        case INDEX:
                            Index = int.Parse(val);
                            break;
                        case ROTATE_BOARD:
                            // Case-insensitive match on "Y", the value GetPGNString writes.
                            RotateBoard = val.Equals("Y", System.StringComparison.OrdinalIgnoreCase);
                            break;
                        case Q_HINT:
                            QuestionHint = val;
                            break;
                        case SELECTED_SQUARES:
                            {
                                // Each entry is split into square and colour, for example
                                // "e4,Red". A colour other than White, Blue, Yellow or Red becomes
                                // "Green". An entry with no colour part throws on options[1]. A
                                // later SelectedSquares tag replaces the earlier set.
                                string[] valueList = val.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
                                int len2 = valueList.Length;
                                List<string> squareNameList = new List<string>();
                                List<string> markColorList = new List<string>();
                                for (int j = 0; j < len2; j++)
                                {
                                    string[] options = valueList[j].Split(ValueConstants.COMMA_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
                                    string option1 = "Green";
                                    if (WHITE_PLAYER_NAME.Equals(options[1], System.StringComparison.CurrentCultureIgnoreCase))
                                        option1 = WHITE_PLAYER_NAME;
                                    else if ("Blue".Equals(options[1], System.StringComparison.CurrentCultureIgnoreCase))
                                        option1 = "Blue";
                                    else if ("Yellow".Equals(options[1], System.StringComparison.CurrentCultureIgnoreCase))
                                        option1 = "Yellow";
                                    else if ("Red".Equals(options[1], System.StringComparison.CurrentCultureIgnoreCase)) option1 = "Red";

                                    squareNameList.Add(options[0]);
                                    markColorList.Add(option1);
                                }

                                SelectedSquares = new CourseSelectedSquares { squareNameList = squareNameList, markColorList = markColorList };
                                break;
                            }
                        case ARROWS:
                            {
                                // Uses the same square,colour format and colour fallback as
                                // SelectedSquares, but each Arrows tag appends to ArrowList
                                // instead of replacing it.
                                string[] valueList = val.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
                                int len2 = valueList.Length;
                                for (int j = 0; j < len2; j++)
                                {
                                    string[] options = valueList[j].Split(ValueConstants.COMMA_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
                                    string option1 = "Green";
                                    if (WHITE_PLAYER_NAME.Equals(options[1], System.StringComparison.CurrentCultureIgnoreCase))
                                        option1 = WHITE_PLAYER_NAME;
                                    else if ("Blue".Equals(options[1], System.StringComparison.CurrentCultureIgnoreCase))
                                        option1 = "Blue";
                                    else if ("Yellow".Equals(options[1], System.StringComparison.CurrentCultureIgnoreCase))
                                        option1 = "Yellow";
                                    else if ("Red".Equals(options[1], System.StringComparison.CurrentCultureIgnoreCase)) option1 = "Red";

                                    ArrowList.Add(new CourseArrow
                                    {
                                        squareNames = options[0],
                                        arrowColor = option1
                                    });
                                }

                                break;
                            }
                    }
                }
            }
            else if (moVlist[i].Trim().Length > 3)
            {
                // Move lines are joined with single spaces. Lines of three characters or fewer
                // after trimming, such as a bare "1-0", are dropped, while "1/2-1/2" is kept.
                rawMovesData += moVlist[i] + " ";
            }
        }

        // With no QTitle tag, the title becomes fileName, followed by " : white vs black" when
        // both teams have players. Only the first name on each side is shown without its rating.
        // Example: "file : A, B (1500) vs C".
        if (QuestionTitle == null || QuestionTitle.Trim().Length == 0)
        {
            QuestionTitle = fileName;
            if (WhiteTeamPlayers != null && WhiteTeamPlayers.Count > 0 && BlackTeamPlayers != null && BlackTeamPlayers.Count > 0)
            {
                string whitePlayers = WhiteTeamPlayers[0].name;
                int len2 = WhiteTeamPlayers.Count;
                for (int j = 1; j < len2; j++) whitePlayers += ", " + WhiteTeamPlayers[j].name + (WhiteTeamPlayers[j].rating > 0 ? " (" + WhiteTeamPlayers[j].rating + ")" : "");

                string blackPlayers = BlackTeamPlayers[0].name;
                len2 = BlackTeamPlayers.Count;
                for (int j = 1; j < len2; j++) blackPlayers += ", " + BlackTeamPlayers[j].name + (BlackTeamPlayers[j].rating > 0 ? " (" + BlackTeamPlayers[j].rating + ")" : "");

                QuestionTitle += " : " + whitePlayers + " vs " + blackPlayers;
            }
        }

        //Fix the moves seperation issue in case dots aren't surrounded by space
        if (Regex.Match(rawMovesData, @"\.[A-Za-z]").Index > 0) rawMovesData = rawMovesData.Replace(".", ". ").Replace(". . .", "...");

        // A FEN shorter than ten characters, such as one cleared by "-", is replaced by the start
        // position through the property, which also resets IsWhiteToPlay.
        if (fen.Length < 10) FEN = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -";

        // Decided only from how many names the White and Black tags produced.
        setGameType();
    }

    private void printLog(string log, bool printLog = true)
    {
        if (printLog) Debug.Log(log);
    }

    /// <summary>
    /// Limits are inclusive and in milliseconds: up to 5 min Bullet, up to 10 Blitz, up to 30
    /// Rapid, up to 120 Classic, above that DailyChess. A Duration of 0 gives Bullet.
    /// </summary>
    private void setSubVariation()
    {
        if (Duration <= 5 * 60 * 1000)
            SubVariation = GameSubVariation.Bullet;
        else if (Duration <= 10 * 60 * 1000)
            SubVariation = GameSubVariation.Blitz;
        else if (Duration <= 30 * 60 * 1000)
            SubVariation = GameSubVariation.Rapid;
        else if (Duration <= 120 * 60 * 1000)
            SubVariation = GameSubVariation.Classic;
        else
            SubVariation = GameSubVariation.DailyChess;
    }

    /// <summary>
    /// Turns rawMovesData into MovesList when the question type allows it, converts moves to FEN
    /// strings, and, for raw PGN loads, rebuilds answers and classifies the data as Game or Puzzle.
    /// A null movesPGN keeps the current raw text, so GetPGNString can call this with nothing
    /// pending and only reuse MovesList.
    /// </summary>
    public void SetupMoves(LoadedDataTypeEnum loadedDataType, string movesPGN = null, NodeVisitState initialVisitState = NodeVisitState.NotVisited)
    {
        LoadedDataType = loadedDataType;
        if (movesPGN != null) rawMovesData = movesPGN;

        TotalMovesMade = 0;
        if (rawMovesData.Length > 0 || MovesList.Count > 0) //Incase raw pgn is there parse and split it and then store it in the list
        {
            // The outer test relies on the numeric order of CourseQuestionType. Types that fail it
            // keep rawMovesData untouched, and GetPGNString writes that text out as it stands.
            if (QuestionType >= CourseQuestionType.Puzzle || QuestionType == CourseQuestionType.MoveSingleSide || QuestionType <= CourseQuestionType.None)
            {
                if (rawMovesData.Length > 0)
                {
                    // Newlines become spaces because the scanner treats the text as one run of
                    // tokens, and a movesPGN argument can still contain line breaks.
                    rawMovesData = rawMovesData.Replace("\r", " ").Replace("\n", " ");
                    MovesList.Clear();
                    try
                    {
                        // Any exception during scanning discards the whole tree rather than
                        // keeping part of it, and the raw text is cleared either way.
                        generateRawMoveList(0, MovesList, true, initialVisitState);
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogWarning(e.Message);
                        MovesList.Clear();
                    }

                    // Cleared so that a later SetupMoves call with no text works from MovesList
                    // instead of parsing the same moves again.
                    rawMovesData = "";
                }

                if (IsPuzzle || QuestionType == CourseQuestionType.MoveSingleSide || QuestionType == CourseQuestionType.Game || QuestionType == CourseQuestionType.None)
                {
                    // Does nothing if the first move node is already a FEN string, so repeated
                    // calls do not convert or flip colours twice.
                    GenerateMoveFenList(initialVisitState);
                    // Only data loaded from PGN text has its answers rebuilt from the tree.
                    // Question-backed data keeps the answers it was given.
                    if (!createdFromCourseQuestion)
                    {
                        CourseAnswers.Clear();
                        GenerateCourseAnswerList<CourseAnswerVariation>(MovesList, new CourseAnswerVariation());

                        // Compares only the piece-placement field with the standard start. A
                        // start-position game, or any game whose longest line exceeds 7 full
                        // moves, becomes Game; otherwise it becomes Puzzle titled "White to Play"
                        // or "Black to Play". TotalMovesMade was set by the
                        // GenerateCourseAnswerList call just above, so that call must come first.
                        if ("rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -".Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries)[0].Equals(fen.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries)[0]) || TotalMovesMade > 7)
                        {
                            QuestionType = CourseQuestionType.Game;
                        }
                        else
                        {
                            QuestionType = CourseQuestionType.Puzzle;
                            QuestionTitle = (IsWhiteToPlay ? WHITE_PLAYER_NAME : BLACK_PLAYER_NAME) + " to Play";
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds MovesList for Puzzle and MoveSingleSide questions by merging every stored answer's
    /// notation string into one tree, starting from FEN. Colours are flipped once at the end to
    /// match trees built by GenerateMoveFenList. Other question types leave MovesList unchanged.
    /// </summary>
    public void GenerateMovesListFromCourse(NodeVisitState initialVisitState)
    {
        if (QuestionType == CourseQuestionType.Puzzle || QuestionType == CourseQuestionType.MoveSingleSide)
        {
            MovesList.Clear();
            MovesList.Add(new List<object>());
            MovesList.Add(new List<object>());
            MovesList.Add(new List<object>());
            createdFromCourseQuestion = true;
            rawMovesData = "";

            int len3 = CourseAnswers.Count;
            for (int i = 0; i < len3; i++)
                generateMovesListRecursivelyFromCourse((CourseAnswerVariation)CourseAnswers[i], 0, FEN, true, MovesList, initialVisitState);

            reverseMoveColor(MovesList);
        }
    }

    /// <summary>
    /// Walks one answer's notations against an existing list level. Matching moves are followed; on
    /// the first mismatch it descends into a sub-variation whose first move matches, or adds a new
    /// sub-variation holding the remaining moves. If the list runs out, the remaining moves are
    /// appended. Each added node is a FEN string produced by Utilities.GetMoveFEN.
    /// </summary>
    private void generateMovesListRecursivelyFromCourse(CourseAnswerVariation answerVariation, int moveIndex, string moveFen, bool isMainVariationFirstMove, List<List<object>> moveList, NodeVisitState initialVisitState)
    {
        string[] notations = answerVariation.moveNotations.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
        int notationLen = notations.Length;
        bool isSingleSide = QuestionType == CourseQuestionType.MoveSingleSide;
        int startIndex = 0;

        //Find the valid module and then execute add into a sandbox list
        //	If subvariation not found then add in as a subvariation
        //	Else add the last index

        //Find valid starting index
        int movesListCount = moveList[0].Count;
        // Index of the last node that matched the answer; its FEN is the position from which any
        // new branch or appended moves continue.
        int validMoveIndex = -1;
        for (; moveIndex < notationLen; moveIndex++)
        {
            bool isValid = false;
            for (; startIndex < movesListCount; startIndex++)
            {
                if (TAG_MOVES.Equals(moveList[0][startIndex]))
                {
                    // Field 6 of a stored move FEN holds the move notation, which is compared with
                    // the answer's notation.
                    isValid = moveList[1][startIndex].ToString().Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries)[6].Equals(notations[moveIndex]);
                    if (isValid)
                    {
                        validMoveIndex = startIndex;
                        startIndex++;
                        break;
                    }

                    // On a mismatch, the SubVariation nodes attached after this move (up to the
                    // next Moves node) are checked for one that starts with the wanted move.
                    startIndex++;

                    //Check in Sub-Variation List
                    for (; startIndex < movesListCount; startIndex++)
                    {
                        if (TAG_MOVES.Equals(moveList[0][startIndex])) break;

                        if (TAG_SUBVARIATION.Equals(moveList[0][startIndex]))
                        {
                            List<List<object>> subVariation = (List<List<object>>)moveList[1][startIndex];
                            int subVariationCount = subVariation[0].Count;
                            for (int i = 0; i < subVariationCount; i++)
                            {
                                if (TAG_MOVES.Equals(subVariation[0][i]))
                                {
                                    if (!subVariation[1][i].ToString().Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries)[6].Equals(notations[moveIndex]))
                                        break;

                                    // The rest of this answer is merged inside the matching
                                    // sub-variation, starting from the last matched position (or
                                    // the caller's FEN if nothing matched here), so this level
                                    // does no more work.
                                    generateMovesListRecursivelyFromCourse(answerVariation, moveIndex, validMoveIndex >= 0 ? moveList[1][validMoveIndex].ToString() : moveFen, validMoveIndex < 0 && isMainVariationFirstMove, subVariation, initialVisitState);
                                    return;
                                }
                            }
                        }
                    }

                    // Only the next Moves node is ever compared, so each notation has to match the
                    // tree in order; a mismatch never skips ahead along the main line.
                    break;
                }
            }

            // A new sub-variation is inserted at startIndex, which by now points past the
            // mismatched move and its existing sub-variations. The new branch therefore becomes
            // the last alternative before the next move.
            if (!isValid && movesListCount > 0)
            {
                // The new branch starts from the position after the last matched move, which is
                // the position before the mismatched one.
                if (validMoveIndex >= 0) moveFen = moveList[1][validMoveIndex].ToString();

                //Generate SubVariation FEN
                string[,] boardMatrix = Utilities.GetBoardMatrix(moveFen);
                List<object> subVariation_operationList = new List<object>();
                List<object> subVariation_valueList = new List<object>();
                List<object> subVariation_visitedNodeList = new List<object>();
                for (; moveIndex < notationLen; moveIndex++)
                {
                    moveFen = Utilities.GetMoveFEN(moveFen, notations[moveIndex], isMainVariationFirstMove, boardMatrix, "-", isSingleSide);

                    subVariation_operationList.Add(TAG_MOVES);
                    subVariation_valueList.Add(moveFen);
                    subVariation_visitedNodeList.Add(initialVisitState);

                    isMainVariationFirstMove = false;
                }

                List<List<object>> subVariationMoveList = new List<List<object>>();
                subVariationMoveList.Add(subVariation_operationList);
                subVariationMoveList.Add(subVariation_valueList);
                subVariationMoveList.Add(subVariation_visitedNodeList);

                // startIndex equals the count when the mismatched move was the last node, so the
                // branch is appended instead of inserted.
                if (startIndex < movesListCount)
                {
                    moveList[0].Insert(startIndex, TAG_SUBVARIATION);
                    moveList[1].Insert(startIndex, subVariationMoveList);
                    moveList[2].Insert(startIndex, initialVisitState);
                }
                else
                {
                    moveList[0].Add(TAG_SUBVARIATION);
                    moveList[1].Add(subVariationMoveList);
                    moveList[2].Add(initialVisitState);
                }
            }

            //Note : subVariation shouldn't check if it has reached the end of main variation and try appending the moves.
            //else reach end of main list then just add it
            else if (startIndex >= movesListCount)
            {
                // Also covers an empty list: the first answer merged into the three empty lists
                // built by GenerateMovesListFromCourse becomes the main line, appended move by
                // move.
                if (validMoveIndex >= 0) moveFen = moveList[1][validMoveIndex].ToString();

                string[,] boardMatrix = Utilities.GetBoardMatrix(moveFen);
                for (; moveIndex < notationLen; moveIndex++)
                {
                    moveFen = Utilities.GetMoveFEN(moveFen, notations[moveIndex], isMainVariationFirstMove, boardMatrix, "-", isSingleSide);

                    moveList[0].Add(TAG_MOVES);
                    moveList[1].Add(moveFen);
                    moveList[2].Add(initialVisitState);
                    isMainVariationFirstMove = false;
                }
            }
        }
    }

    /// <summary>
    /// Depth-first walk that turns each line of the tree into one answer variation, built up
    /// through moveNames and moveNotations. The whole tree needs FEN move values (fields 5, 6, 7
    /// and 1 are read), so GenerateMoveFenList has to run first. Each variation with moves is
    /// inserted at the front of CourseAnswers after its own sub-variations.
    /// </summary>
    public void GenerateCourseAnswerList<T>(List<List<object>> currentVariation, T answerVariation, string variationName = "", bool isMainVariation = true, string variationInitialFen = "") where T : BasePuzzleVariation, new()
    {
        // Returns without doing anything for a level that lacks the three lists.
        if (currentVariation == null || currentVariation.Count < 3) return;

        answerVariation.invalidMoveNo = 0;
        bool hasMoves = false;
        int len = currentVariation[0].Count;
        for (int i = 0; i < len; i++)
        {
            if (TAG_SUBVARIATION.Equals(currentVariation[0][i]))
            {
                T subVariation = new T();
                if (answerVariation.moveNames != null && answerVariation.moveNames.Contains(" "))
                {
                    // A sub-variation is an alternative to the move just recorded, so it starts
                    // from the current path without its last move. Example: path "e4 e5 Nf3" gives
                    // the branch the prefix "e4 e5".
                    subVariation.moveNames = answerVariation.moveNames.Substring(0, answerVariation.moveNames.LastIndexOf(' '));
                    subVariation.moveNotations = answerVariation.moveNotations.Substring(0, answerVariation.moveNotations.LastIndexOf(' '));
                }

                // In Analyze mode the name is passed down unchanged; otherwise each sub-variation
                // starts unnamed and names itself from its first move.
                GenerateCourseAnswerList((List<List<object>>)currentVariation[1][i], subVariation, GameLearnType == GameQuestionType.Analyze ? variationName : "", false, variationInitialFen);
            }
            else if (TAG_MOVES.Equals(currentVariation[0][i]))
            {
                string[] moveData = currentVariation[1][i].ToString().Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
                // In Analyze mode the main line's moves are not recorded and hasMoves stays false,
                // so only sub-variations become answers.
                if (GameLearnType != GameQuestionType.Analyze || !isMainVariation)
                {
                    // In Analyze mode a sub-variation's first move is not added, because the name
                    // is still empty at that point; it only names the variation below. Later moves
                    // are recorded as long as the name does not contain "Main".
                    if (GameLearnType != GameQuestionType.Analyze || variationName != null && !variationName.Trim().Equals("") && !variationName.Contains("Main"))
                    {
                        if (answerVariation.moveNames != null && answerVariation.moveNames.Length > 0)
                        {
                            answerVariation.moveNames += " ";
                            answerVariation.moveNotations += " ";
                        }

                        answerVariation.moveNames += moveData[7];
                        answerVariation.moveNotations += moveData[6];
                    }

                    // Only Game questions get a name here. In Analyze mode, initialFen stores the
                    // FEN of the branch's first move, where the student starts.
                    if (variationName.Length == 0 && QuestionType == CourseQuestionType.Game)
                    {
                        // Builds "When 12... Nf6" for a move with "b" in field 1 and "When 12.e4"
                        // otherwise.
                        variationName = "When " + moveData[5] + ("b".Equals(moveData[1]) ? "... " : ".") + moveData[6];
                        if (GameLearnType == GameQuestionType.Analyze)
                            variationInitialFen = currentVariation[1][i].ToString();
                    }

                    hasMoves = true;
                }
            }
        }

        if (hasMoves)
        {
            if (answerVariation.moveNames != null)
            {
                string[] moveNames = answerVariation.moveNames.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
                // Converts half-moves to full moves, rounding up: five move names give 5 / 2 + 5 %
                // 2 = 3.
                int totalMoves = moveNames.Length / 2 + moveNames.Length % 2;
                if (TotalMovesMade < totalMoves) TotalMovesMade = totalMoves;
            }

            if (QuestionType == CourseQuestionType.MoveSingleSide || QuestionType == CourseQuestionType.Puzzle)
            {
                // Puzzle-style answers are numbered "V-1", "V-2", … by how many answers exist at
                // the moment each one is inserted.
                answerVariation.variationName = "V-" + (CourseAnswers.Count + 1);
            }
            else if (QuestionType == CourseQuestionType.Game)
            {
                answerVariation.variationName = variationName.Length == 0 ? "Main Line" : variationName;
                answerVariation.initialFen = variationInitialFen;
            }

            // Inserted after the recursion, so a parent line lands in front of its sub-variations
            // and the main line ends up at index 0.
            CourseAnswers.Insert(0, answerVariation);
        }
    }

    /// <summary>
    /// Returns one list per line of play, each holding [white move FEN, black move FEN] pairs. It
    /// returns an empty result unless the question type uses notation and the moves are already FEN
    /// strings.
    /// </summary>
    public List<List<string[]>> GenerateRecordedVariationList()
    {
        List<List<string[]>> recordedVariationList = new List<List<string[]>>();
        if (IsNotationBasedQuestion && IsMoveFenStringGenerated)
            recursivelyGenerateRecordedVariationList(MovesList, recordedVariationList, new List<string[]>());

        return recordedVariationList;
    }

    /// <summary>
    /// Walks one level and records its moves into currentRecordedVariation. A SubVariation gets a
    /// copy of the pairs recorded so far, minus the move it replaces. Each level's list is added
    /// when that level finishes, so sub-variations appear before their parent line.
    /// </summary>
    private void recursivelyGenerateRecordedVariationList(List<List<object>> currentVariation, List<List<string[]>> recordedVariationList, List<string[]> currentRecordedVariation)
    {
        int len = currentVariation[0].Count;
        for (int i = 0; i < len; i++)
        {
            if (TAG_SUBVARIATION.Equals(currentVariation[0][i]))
            {
                List<string[]> subRecordedVariation = new List<string[]>();
                if (currentRecordedVariation != null)
                {
                    foreach (string[] movePair in currentRecordedVariation)
                    {
                        string[] movePairCopy = new string[movePair.Length];
                        for (int j = 0; j < movePair.Length; j++) movePairCopy[j] = movePair[j];

                        if (movePairCopy.Length != 0) subRecordedVariation.Add(movePairCopy);
                    }
                }

                // Removes the move the branch is an alternative to. If the last pair has a black
                // move, only that half is cleared; otherwise the whole pair is removed, because
                // the branch replaces White's move.
                if (subRecordedVariation.Count > 0)
                {
                    int lastIndex = subRecordedVariation.Count - 1;
                    if (subRecordedVariation[lastIndex][1] != null && subRecordedVariation[lastIndex][1].Length > 0)
                        subRecordedVariation[lastIndex][1] = null;
                    else
                        subRecordedVariation.RemoveAt(lastIndex);
                }

                recursivelyGenerateRecordedVariationList((List<List<object>>)currentVariation[1][i], recordedVariationList, subRecordedVariation);
            }
            else if (TAG_MOVES.Equals(currentVariation[0][i]))
            {
                string moveFen = currentVariation[1][i].ToString();
                string[] fenList = moveFen.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
                // For single-side questions moves fill the slots in order regardless of colour,
                // because every move comes from the same side.
                if (QuestionType == CourseQuestionType.MoveSingleSide)
                {
                    if (currentRecordedVariation.Count == 0 || currentRecordedVariation[currentRecordedVariation.Count - 1][1] != null)
                        currentRecordedVariation.Add(new string[] { moveFen, null });
                    else
                        currentRecordedVariation[currentRecordedVariation.Count - 1][1] = moveFen;
                }
                else if (fenList[1].Equals("b"))
                {
                    // A line that starts with a black move gets "..." in the white slot, so its
                    // pairs stay aligned.
                    if (currentRecordedVariation.Count == 0) currentRecordedVariation.Add(new string[] { "...", null });

                    currentRecordedVariation[currentRecordedVariation.Count - 1][1] = moveFen;
                }
                else
                {
                    currentRecordedVariation.Add(new string[] { moveFen, null });
                }
            }
        }

        // A level with no moves adds no entry.
        if (currentRecordedVariation.Count > 0) recordedVariationList.Add(currentRecordedVariation);
    }

    /// <summary>
    /// Scans rawMovesData from startIndex and builds one list level. Text between markers becomes
    /// Moves nodes, {…} becomes Annotation nodes, and (…) recurses into SubVariation nodes. Returns
    /// the index just after where this level ended, which for a sub-variation is one past its ')'.
    /// </summary>
    private int generateRawMoveList(int startIndex, List<List<object>> rawMoveList, bool isMainVariation, NodeVisitState initialVisitState)
    {
        int dataLen = rawMovesData.Length;
        if (dataLen <= 0) return 0;

        List<object> valueList = new List<object>();
        List<object> typeList = new List<object>();
        List<object> visitedList = new List<object>();
        int index = startIndex;
        int loopCount = 0;
        while (index < dataLen)
        {
            loopCount++;
            // Limits the number of iterations to the text length, so the scan always ends even if
            // the index stops advancing.
            if (loopCount > dataLen) break;

            int annotationStart = rawMovesData.IndexOf("{", index);
            int variationStart = rawMovesData.IndexOf("(", index);
            if (!isMainVariation)
            {
                int variationEnd = rawMovesData.IndexOf(")", index);
                // Inside a sub-variation, a ')' that comes before any '{' or '(' closes it: the
                // text before it is stored and the scan returns.
                if (variationEnd >= 0 && (variationEnd < annotationStart || annotationStart < 0) && (variationEnd < variationStart || variationStart < 0))
                {
                    addMovesData(rawMovesData.Substring(index, variationEnd - index), valueList, typeList, visitedList, isMainVariation, initialVisitState);
                    index = variationEnd + 1;
                    break;
                }
            }

            // An annotation that comes before the next '(' is handled first: the preceding move
            // text is stored, then the text between the braces. A '{' with no closing brace makes
            // Substring throw, and SetupMoves catches that.
            if (annotationStart >= 0 && (annotationStart < variationStart || variationStart < 0))
            {
                int annotationEnd = rawMovesData.IndexOf("}", annotationStart);
                addMovesData(rawMovesData.Substring(index, annotationStart - index), valueList, typeList, visitedList, isMainVariation, initialVisitState);
                index = annotationEnd + 1;
                valueList.Add(rawMovesData.Substring(annotationStart + 1, annotationEnd - annotationStart - 1));
                typeList.Add(TAG_ANNOTATION);
                visitedList.Add(initialVisitState);
                continue;
            }

            if (variationStart >= 0)
            {
                addMovesData(rawMovesData.Substring(index, variationStart - index), valueList, typeList, visitedList, isMainVariation, initialVisitState);
                List<List<object>> subVariation = new List<List<object>>();
                // The nested scan returns where the sub-variation ended; the branch is kept only
                // if that position moved past the '('.
                index = generateRawMoveList(variationStart + 1, subVariation, false, initialVisitState);
                if (index > variationStart + 1)
                {
                    valueList.Add(subVariation);
                    typeList.Add(TAG_SUBVARIATION);
                    visitedList.Add(initialVisitState);
                }
            }
            else
            {
                // With no further markers, the rest of the text is stored as one chunk and the
                // level ends.
                addMovesData(rawMovesData.Substring(index), valueList, typeList, visitedList, isMainVariation, initialVisitState);
                break;
            }
        }

        // The three lists are attached only if something was found, so an empty result leaves
        // rawMoveList without them.
        if (valueList.Count > 0)
        {
            rawMoveList.Insert(0, typeList);
            rawMoveList.Insert(1, valueList);
            rawMoveList.Insert(2, visitedList);
        }

        return index;
    }

    /// <summary>
    /// Stores one chunk of move text, which can hold several moves, as a single Moves node;
    /// recreateMovesToFenList later splits it into one node per move. For main-line text it also
    /// detects a mate and sets Result to the mating side.
    /// </summary>
    private void addMovesData(string movesData, List<object> moveList, List<object> moveTypeList, List<object> visitedList, bool isMainVariation, NodeVisitState initialVisitState)
    {
        movesData = movesData.Trim();
        // Chunks of zero or one character after trimming, such as the space between two markers,
        // are dropped.
        if (movesData.Length > 1)
        {
            // Each NameConstants.NAG entry has the form "from:to", and every "from" is replaced by
            // its "to", walking the table from the last entry to the first. GetPGNMoveListString
            // turns the stored symbol back into the "from" form.
            for (int i = NameConstants.NAG.Length - 1; i >= 0; i--)
            {
                string[] nag = NameConstants.NAG[i].Split(':');
                movesData = movesData.Replace(nag[0], nag[1]);
            }

            int dotIndex = movesData.IndexOf('.');
            // Taken once from the first chunk with a dot after its first character. Text before
            // the dot that is not a number throws, and SetupMoves catches it.
            if (moveStartNumber == 0 && dotIndex > 0) moveStartNumber = int.Parse(movesData.Substring(0, dotIndex));

            // Runs once, for main-line text containing '#' or "++". It walks the tokens backwards,
            // skipping result tokens. If the mating token itself has "..." Black mated; with "."
            // White mated. Otherwise it counts moves back to the nearest move-number token.
            if (isMainVariation && !IsMate && (movesData.Contains("#") || movesData.Contains("++")))
            {
                IsMate = true;
                string[] moves = movesData.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
                int movesCount = 0;
                for (int i = moves.Length - 1; i >= 0; i--)
                {
                    if (Regex.IsMatch(moves[i], @"^[A-Za-z0-9]") && !moves[i].Contains("0-1") && !moves[i].Contains("O-1") && !moves[i].Contains("1-0") && !moves[i].Contains("1-O"))
                    {
                        if (movesCount == 0)
                        {
                            string[] mateMove = moves[i].Split(new[] { "#", "++" }, System.StringSplitOptions.RemoveEmptyEntries);
                            if (mateMove.Length != 0)
                            {
                                if (mateMove[0].Contains("..."))
                                {
                                    Result = WinTeam.TeamB;
                                    break;
                                }

                                if (mateMove[0].Contains("."))
                                {
                                    Result = WinTeam.TeamA;
                                    break;
                                }

                                movesCount++;
                            }
                        }
                        else
                        {
                            if (moves[i].Contains("..."))
                            {
                                Result = WinTeam.TeamB;
                                break;
                            }

                            if (moves[i].Contains("."))
                            {
                                // Example "24. Qe2 Qxe2#": walking back past Qxe2# and Qe2 gives a
                                // count of 2, then "24." with count > 1 sets TeamB. With "24.
                                // Qxf7#" the count is 1 at "24.", giving TeamA. A joined token
                                // such as "24.Qe2" also splits into two parts and gives TeamB.
                                if (moves[i].Split(new[] { '.' }, System.StringSplitOptions.RemoveEmptyEntries).Length > 1 || movesCount > 1)
                                    Result = WinTeam.TeamB;
                                else
                                    Result = WinTeam.TeamA;
                                break;
                            }

                            movesCount++;
                        }
                    }
                }
            }

            moveList.Add(movesData);
            moveTypeList.Add(TAG_MOVES);
            visitedList.Add(initialVisitState);
        }
    }

    /// <summary>
    /// Returns the player at index, or appends a new player with fide set to three zeros. Callers
    /// ask for indexes in rising order from 0, so the appended player lands at the requested index.
    /// </summary>
    private PlayerGameLobby getPlayer(List<PlayerGameLobby> playerList, int index)
    {
        PlayerGameLobby player;
        if (playerList.Count > index)
        {
            player = playerList[index];
        }
        else
        {
            player = new PlayerGameLobby();
            player.fide = new List<int>();
            player.fide.Add(0);
            player.fide.Add(0);
            player.fide.Add(0);
            playerList.Add(player);
        }

        return player;
    }

    /// <summary>
    /// One player on each side, or an empty side, gives OneVsOne; several on one side gives
    /// OneVsTeam or TeamVsOne; several on both gives TeamVsTeam.
    /// </summary>
    private void setGameType()
    {
        int whiteCount = WhiteTeamPlayers.Count;
        int blackCount = BlackTeamPlayers.Count;
        if (whiteCount == 1 && blackCount > 1)
            GameType = GameType.OneVsTeam;
        else if (whiteCount > 1 && blackCount == 1)
            GameType = GameType.TeamVsOne;
        else if (whiteCount > 1 && blackCount > 1)
            GameType = GameType.TeamVsTeam;
        else
            GameType = GameType.OneVsOne;
    }

    /// <summary>
    /// Converts every raw move chunk in MovesList into per-move FEN nodes starting from fen, then
    /// flips the side field. The IsMoveFenStringGenerated check makes repeated calls do nothing.
    /// </summary>
    public void GenerateMoveFenList(NodeVisitState initialVisitState = NodeVisitState.NotVisited)
    {
        try
        {
            if (!IsNotationBasedQuestion || IsMoveFenStringGenerated) return;

            recreateMovesToFenList(MovesList, fen, QuestionType == CourseQuestionType.MoveSingleSide, true, initialVisitState);
            reverseMoveColor(MovesList);
        }
        catch (System.Exception e)
        {
            Debug.LogWarning(e.Message);
            // On failure, all three lists are emptied but kept, so later code can still index [0]
            // to [2].
            foreach (List<object> list in MovesList) list.Clear();
        }
    }

    /// <summary>
    /// Prepares the tree for an Analyze session. Each top-level sub-variation keeps only its first
    /// move and gets an "Analyze Here" annotation in front, marked VisitedForStudents;
    /// parseIntoHtmlMoveList highlights that text in Analyze mode.
    /// </summary>
    public void CreateMoveListForGameAnalyze()
    {
        int movesListCount = MovesList[0].Count;
        for (int i = 0; i < movesListCount; i++)
        {
            if (TAG_SUBVARIATION.Equals(MovesList[0][i]))
            {
                List<List<object>> tempList = (List<List<object>>)MovesList[1][i];
                // Removing the same index from all three lists keeps them aligned, and j and the
                // count are stepped back to match the shorter list.
                int tempListCount = tempList[1].Count;
                bool first = false;
                for (int j = 0; j < tempListCount; j++)
                {
                    if (TAG_MOVES.Equals(tempList[0][j]) && !first)
                    {
                        first = true;
                        continue;
                    }

                    //Remove all moves except Game Analsysis Move
                    tempList[0].RemoveAt(j);
                    tempList[1].RemoveAt(j);
                    tempList[2].RemoveAt(j);
                    j--;
                    tempListCount--;
                }

                tempList[0].Insert(0, TAG_ANNOTATION);
                tempList[1].Insert(0, "Analyze Here");
                tempList[2].Insert(0, NodeVisitState.VisitedForStudents);
            }
        }
    }

    /// <summary>
    /// True for the question types whose content is a tree of moves rather than some other form;
    /// only these go through FEN conversion and recorded-variation output.
    /// </summary>
    public bool IsNotationBasedQuestion
    {
        get => QuestionType == CourseQuestionType.None || QuestionType == CourseQuestionType.Game
                                                       || QuestionType == CourseQuestionType.Puzzle || QuestionType == CourseQuestionType.MoveSingleSide;
    }

    /// <summary>
    /// Check whether the moves list has been converted into FEN strings
    /// </summary>
    public bool IsMoveFenStringGenerated
    {
        // Only the first Moves node of the top level is tested. With no Moves node at that level
        // the result is false.
        get
        {
            int len = MovesList[0].Count;
            for (int i = 0; i < len; i++)
            {
                if (TAG_MOVES.Equals(MovesList[0][i]))
                {
                    return isFENString(MovesList[1][i].ToString());
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Replaces each raw chunk node in place with one node per move, each holding the FEN after
    /// that move from GetMoveFEN, and recurses into sub-variations. Nodes before index i are
    /// already converted by the time a sub-variation is reached, so the backward scan below finds
    /// FEN strings.
    /// </summary>
    private void recreateMovesToFenList(List<List<object>> moveList, string moveFen, bool isSingleSideMove, bool isMainVariationFirstMove, NodeVisitState initialVisitState)
    {
        string initialFen = moveFen;
        string[,] boardMatrix = Utilities.GetBoardMatrix(moveFen);

        int len = moveList[0].Count;
        for (int i = 0; i < len; i++)
        {
            if (TAG_SUBVARIATION.Equals(moveList[0][i]))
            {
                string variationMoveFen = initialFen;
                List<List<object>> _tempList = (List<List<object>>)moveList[1][i];

                bool hasVarBeenGenerated = false;
                // A branch replaces the nearest earlier move, so it starts from the position after
                // the move before that one: the second Moves node found going back. Example: in
                // "e4 e5 (c5)", the branch starts from the FEN after e4. If there is no such node,
                // it starts from this level's initial FEN.
                for (int j = i; j >= 0; j--)
                {
                    if (TAG_MOVES.Equals(moveList[0][j]))
                    {
                        if (hasVarBeenGenerated)
                        {
                            variationMoveFen = moveList[1][j]?.ToString() ?? "";
                            break;
                        }

                        hasVarBeenGenerated = true;
                    }
                }

                // The first-move flag is passed on only when the branch starts from this level's
                // own initial position.
                recreateMovesToFenList(_tempList, variationMoveFen, isSingleSideMove, variationMoveFen.Equals(initialFen), initialVisitState);
            }
            else if (TAG_MOVES.Equals(moveList[0][i]))
            {
                // A chunk such as "1. e4 e5 2. Nf3 !" splits into tokens; the chunk node is
                // removed and replaced by one FEN node per move token at the same position.
                string[] notations = moveList[1][i].ToString().Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
                int notationsCount = notations.Length;
                moveList[0].RemoveAt(i);
                moveList[1].RemoveAt(i);
                moveList[2].RemoveAt(i);

                List<string> annotation = NameConstants.AnnotationSymbols;
                string nag = "-";
                for (int j = 0; j < notationsCount; j++)
                {
                    // A token that starts with a letter or '0' (so "0-0" castling counts) is a
                    // move, except "0-1" and "O-1". Move numbers, "1-0" and "1/2-1/2" start with
                    // other digits and are skipped.
                    if (Regex.IsMatch(notations[j], @"^[A-Za-z0]") && !notations[j].Contains("0-1") && !notations[j].Contains("O-1"))
                    {
                        // A token right after a move that appears in
                        // NameConstants.AnnotationSymbols is stored with that move; the NAG value
                        // resets to "-" after each move.
                        if (j + 1 < notationsCount && annotation.Contains(notations[j + 1])) nag = notations[j + 1];

                        moveFen = Utilities.GetMoveFEN(moveFen, notations[j], isMainVariationFirstMove, boardMatrix, nag, isSingleSideMove);

                        moveList[0].Insert(i, TAG_MOVES);
                        moveList[1].Insert(i, moveFen);
                        moveList[2].Insert(i, initialVisitState);
                        i++;
                        isMainVariationFirstMove = false;
                        nag = "-";
                    }
                }

                // i has already moved past the inserted nodes, so stepping back one lets the
                // loop's i++ land on the next original node; len is refreshed because the count
                // changed. A chunk with no moves just removes itself, and this still lands on the
                // following node.
                i--;
                len = moveList[0].Count;
            }
        }
    }

    /// <summary>
    /// Treats a value as FEN when it starts with three slash-separated runs of letters and digits.
    /// Raw move text has no slashes in that position.
    /// </summary>
    private bool isFENString(string value)
    {
        return Regex.IsMatch(value, @"^[A-Za-z0-9]*/[A-Za-z0-9]*/[A-Za-z0-9]*/");
    }

    /// <summary>
    /// The fen generated viewpoint is always from white players perspective. So if the question was black, reverse the color and make it correct
    /// </summary>
    /// <param name="moveList"></param>
    private void reverseMoveColor(List<List<object>> moveList)
    {
        // Each call flips every move's side field once, including in nested branches, so calling
        // it twice restores the original. The display and PGN writers read "b" in field 1 as a
        // black move.
        int len = moveList[0].Count;
        for (int i = 0; i < len; i++)
        {
            if (TAG_SUBVARIATION.Equals(moveList[0][i]))
            {
                reverseMoveColor((List<List<object>>)moveList[1][i]);
            }
            else if (TAG_MOVES.Equals(moveList[0][i]))
            {
                string fen = (moveList[1][i]?.ToString() ?? "");
                string[] fenList = fen.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
                // Any value other than "w" becomes "w".
                fenList[1] = "w".Equals(fenList[1]) ? "b" : "w";
                moveList[1][i] = Utilities.GetFENStringFromArray(fenList);
            }
        }
    }

    /// <summary>
    /// Logs the whole tree, one line per node, for debugging.
    /// </summary>
    public void DisplayParsedMoveList(List<List<object>> moveList, string prevString = "")
    {
        string content = prevString + getParsedMoveListString(moveList);
        Debug.Log(content);
    }

    /// <summary>
    /// Prints each node as "tag :: value :: Visited = state", wrapping nested branches in "Sub
    /// Variation" start and end lines.
    /// </summary>
    private string getParsedMoveListString(List<List<object>> moveList)
    {
        string val = "";
        if (moveList.Count > 0)
        {
            int len = moveList[0].Count;
            for (int i = 0; i < len; i++)
            {
                if (TAG_SUBVARIATION.Equals(moveList[0][i]))
                {
                    val += "Sub Variation : " + (moveList.Count > 2 ? moveList[2][i] : "") + "\n";
                    val += getParsedMoveListString((List<List<object>>)moveList[1][i]);
                    val += "Sub Variation END\n";
                }
                else
                {
                    val += moveList[0][i] + " :: " + moveList[1][i] + " :: Visited = " + moveList[2][i] + "\n";
                }
            }
        }

        return val;
    }

    /// <summary>
    /// Parse List into PGN Notation
    /// </summary>
    /// <param name="moveList"></param>
    /// <param name="getStudentsPGN"></param>
    /// <returns></returns>
    public string GetPGNMoveListString(List<List<object>> moveList, bool getStudentsPGN)
    {
        // Writes the tree back as PGN move text. Move values must already be FEN strings, because
        // fields 1, 5, 6 and 8 are read. With getStudentsPGN, only nodes marked VisitedForStudents
        // are written, and output stops at the first move the student has not reached.
        if (moveList.Count <= 0)
        {
            return "";
        }

        string val = "";
        int len = moveList[0].Count;
        for (int i = 0; i < len; i++)
        {
            if (TAG_SUBVARIATION.Equals(moveList[0][i]))
            {
                // Sub-variations are written in parentheses by recursion; in student mode only the
                // ones the student has visited are written.
                if (!getStudentsPGN || (NodeVisitState)moveList[2][i] == NodeVisitState.VisitedForStudents)
                {
                    val += "(";
                    val += GetPGNMoveListString((List<List<object>>)moveList[1][i], getStudentsPGN);
                    val += ") ";
                }
            }
            else if (TAG_ANNOTATION.Equals(moveList[0][i]))
            {
                if (!getStudentsPGN || (NodeVisitState)moveList[2][i] == NodeVisitState.VisitedForStudents)
                    val += "{" + moveList[1][i] + "} ";
            }
            else if (TAG_MOVES.Equals(moveList[0][i]))
            {
                // At the first move the student has not reached, the visited branches attached to
                // it (before the next move) are still written, without parentheses, and then this
                // level ends.
                if (getStudentsPGN && (NodeVisitState)moveList[2][i] != NodeVisitState.VisitedForStudents)
                {
                    for (int ctr = i + 1; ctr < len; ctr++)
                    {
                        if (TAG_MOVES.Equals(moveList[0][ctr])) break;

                        if (TAG_SUBVARIATION.Equals(moveList[0][ctr]) && (NodeVisitState)moveList[2][ctr] == NodeVisitState.VisitedForStudents)
                            val += " " + GetPGNMoveListString((List<List<object>>)moveList[1][ctr], getStudentsPGN);
                    }

                    break;
                }


                string[] tempMove = moveList[1][i].ToString().Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
                //Append Move Number
                if ("b".Equals(tempMove[1]))
                {
                    // A black move gets its "N... " prefix only when no move comes directly before
                    // it, for example at the start of a line or after a comment or branch, as in
                    // standard PGN: "5. e4 e5" but "{…} 5... e5".
                    if (i <= 0 || !TAG_MOVES.Equals(moveList[0][i - 1]))
                        val += tempMove[5] + "... ";
                }
                else
                {
                    val += tempMove[5] + ". ";
                }

                //Append Move Name
                val += tempMove[6] + " ";
                // The stored symbol is matched against each NAG entry at a position after its
                // start, and the entry's "from" part is written, undoing the replacement made by
                // addMovesData.
                string nag = tempMove[8];
                //Insert Nag Code
                if (!"-".Equals(nag))
                    for (int j = 0; j < NameConstants.NAG.Length; j++)
                        if (NameConstants.NAG[j].IndexOf(nag, System.StringComparison.OrdinalIgnoreCase) > 0)
                        {
                            val += NameConstants.NAG[j].Split(':')[0] + " ";
                            break;
                        }
            }
        }

        return val;
    }

    /// <summary>
    /// Rich-text move list in a base grey, built from the current MovesList.
    /// </summary>
    public string GetHtmlMoveListString()
    {
        return "<color=#BBBBBB>" + parseIntoHtmlMoveList(MovesList) + COLOR_END_TAG;
    }

    private string parseIntoHtmlMoveList(List<List<object>> moveList)
    {
        // The visited highlight is shown only to a coach at a GameTableController table.
        bool isCoach = BaseController.Instance is GameTableController && GameTableController.Instance.AmIOnlineCoach;
        StringBuilder val = new StringBuilder();
        if (moveList.Count > 0)
        {
            int len = moveList[0].Count;
            for (int i = 0; i < len; i++)
            {
                switch (moveList[0][i]?.ToString() ?? string.Empty)
                {
                    case TAG_ANNOTATION:
                        val.Append("  ");
                        if (GameLearnType == GameQuestionType.Analyze && "Analyze Here".Equals(moveList[1][i]))
                            val.Append("<color=#00FF00>");
                        else
                            val.Append("<color=#777777>");

                        val.Append(moveList[1][i]).Append(COLOR_END_TAG).Append("  ");
                        break;
                    case TAG_SUBVARIATION:
                        val.Append("\n<color=#999999>[<i>").Append(parseIntoHtmlMoveList((List<List<object>>)moveList[1][i])).Append("</i>]</color>");
                        // A newline follows a sub-variation unless another sub-variation comes
                        // straight after it, so sibling branches share a line.
                        val.Append(i < len - 1 && moveList[0][i + 1].Equals(TAG_SUBVARIATION) ? "" : "\n");
                        break;
                    case TAG_MOVES:
                        string value = moveList[1]?[i]?.ToString() ?? "";
                        string[] splitList = value.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
                        string moveVal = splitList[6];
                        string moveVal2 = splitList[5];
                        string moveVal3 = splitList[8];
                        if ("b".Equals(splitList[1]))
                        {
                            if (i <= 0 || !TAG_MOVES.Equals(moveList[0][i - 1]))
                                moveVal = moveVal2 + "... " + moveVal;
                        }
                        else
                            moveVal = moveVal2 + ". " + moveVal;

                        // Field 8 is shown after the move only when it is a known annotation
                        // symbol, not "-".
                        if (NameConstants.AnnotationSymbols.Contains(moveVal3))
                            moveVal += " " + moveVal3;

                        // A single '&' on two booleans gives the same result as '&&' here; both
                        // sides are always evaluated.
                        bool isVisited = (NodeVisitState)moveList[2][i] == NodeVisitState.VisitedForStudents & isCoach;
                        val.Append("  ")
                            .Append(isVisited ? MOVE_VISITED_COLOR : "")
                            .Append("<link=\"")
                            .Append(value)
                            .Append("\">").Append(moveVal).Append("</link>")
                            .Append(isVisited ? COLOR_END_TAG : "")
                            .Append("  ");
                        break;
                }
            }
        }

        return val.ToString();
    }

    /// <summary>
    /// First round number, or 0 when no Round tag was read.
    /// </summary>
    public int RoundFirstValue
    {
        get
        {
            if (RoundList.Count > 0) return RoundList[0];
            return 0;
        }
    }

    /// <summary>
    /// Result expressed from the side to move: with Black to play and Result TeamB the text is
    /// "Win". Mate takes priority over any stored Result.
    /// </summary>
    public string ResultText
    {
        get
        {
            if (IsMate) return "Mate";
            if (Result == WinTeam.None) return "";
            if (Result == WinTeam.Draw) return "Draw";
            if (Result == WinTeam.TeamA && IsWhiteToPlay || Result == WinTeam.TeamB && !IsWhiteToPlay) return "Win";

            return "Lose";
        }
        // Inverse of the getter, using IsWhiteToPlay. Any text other than the four listed values,
        // for example "Draw", sets Draw.
        set
        {
            switch (value)
            {
                case "Mate":
                    IsMate = true;
                    Result = IsWhiteToPlay ? WinTeam.TeamA : WinTeam.TeamB;
                    break;
                case "Win":
                    Result = IsWhiteToPlay ? WinTeam.TeamA : WinTeam.TeamB;
                    break;
                case "Lose":
                    Result = IsWhiteToPlay ? WinTeam.TeamB : WinTeam.TeamA;
                    break;
                case "":
                    Result = WinTeam.None;
                    break;
                default:
                    Result = WinTeam.Draw;
                    break;
            }
        }
    }

    /// <summary>
    /// QuestionDifficulty is 1-based: difficulty 1 reads entry 0 of the stored levels, and 0 would
    /// index -1 and throw.
    /// </summary>
    public string DifficultyText => GlobalData.Instance.GetStoredSocketMessage<ABFeatures>().puzzleDifficultyLevel[QuestionDifficulty - 1];

    /// <summary>
    /// When the FEN has no side field, the exception is logged and IsWhiteToPlay keeps its previous
    /// value.
    /// </summary>
    public string FEN
    {
        get => fen;
        set
        {
            fen = value;
            try
            {
                IsWhiteToPlay = fen.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries)[1].Equals("w");
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("IGNORE : " + e.Message);
            }
        }
    }

    /// <summary>
    /// True only when the local player's id is among the white players; false does not mean the
    /// player is on the black side.
    /// </summary>
    public bool IsMyColorWhite
    {
        get
        {
            int len = WhiteTeamPlayers.Count;
            for (int i = 0; i < len; i++)
            {
                if (WhiteTeamPlayers[i].playerId == PlayerInfo.Instance.playerId)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// '&amp;&amp;' binds tighter than '||': true for a Puzzle type, or for a non-standard start
    /// with 7 or fewer full moves.
    /// </summary>
    public bool IsPuzzle => QuestionType == CourseQuestionType.Puzzle || !"rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -".Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries)[0].Equals(fen.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries)[0])
        && TotalMovesMade <= 7;

    /// <summary>
    /// The setter appends to CourseAnswers instead of replacing index 0, so the getter returns the
    /// new value only when the list was empty.
    /// </summary>
    public BasePuzzleVariation FirstAnswer
    {
        get => CourseAnswers.Count > 0 ? CourseAnswers[0] : null;
        set => CourseAnswers.Add(value);
    }

    /// <summary>
    /// True for any course question type, pending raw move text longer than five characters, or at
    /// least one node in MovesList.
    /// </summary>
    public bool HasData => QuestionType > CourseQuestionType.None || rawMovesData.Length > 5 || (MovesList.Count > 0 && MovesList[VALUE_INDEX].Count > 0);

    public bool IsCourseQuestion => QuestionType > CourseQuestionType.None;

    /// <summary>
    /// Builds the record of a just-finished game from game messages. currentMoveList holds [white
    /// FEN, black FEN] pairs, one per full move. Each move is stamped with its move number and may
    /// be followed by a clock annotation. No moves are added when moveTimeList is null.
    /// </summary>
    public void CreatePGNLinkData(GameType gameType, BoardSetup boardSetup, TournamentGameInfo tournamentGame, PlayerList playerList, GameEnd gameEnd, List<string[]> currentMoveList, List<long> moveTimeList, NodeVisitState initialVisitState)
    {
        ClearAll();
        LoadedDataType = LoadedDataTypeEnum.CompletedGame;

        if (tournamentGame != null && tournamentGame.tID > 0)
        {
            EventName = tournamentGame.name;
            EventID = tournamentGame.tID;
            // Keeps the part before the first space and replaces '-' with '.', the date style used
            // in the tags.
            EventDate = tournamentGame.startDate.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries)[0].Replace('-', '.');
            EventType = "Online Tournament";
            TableNumber = tournamentGame.tableNo;
            BoardNumber = tournamentGame.boardNo;
            TeamAName = tournamentGame.tTeamA;
            TeamBName = tournamentGame.tTeamB;
            RoundList = new List<int> { tournamentGame.roundNo };
            EventRounds = tournamentGame.totalRounds;
            EventCountry = "India";
            category = tournamentGame.categoryName;
        }
        else
        {
            EventName = "Practice";
            RoundList = new List<int>();
            category = "";
        }

        Site = "EvteFen";
        if (gameEnd.gameEndDate.Length == 0)
            Date = "";
        else
            Date = gameEnd.gameEndDate.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries)[0].Replace('-', '.');

        int len = playerList.whiteTeamPlayers.Count;
        for (int j = 0; j < len; j++)
        {
            WhiteTeamPlayers.Add(Utilities.ConvertPlayer(playerList.whiteTeamPlayers[j]));
        }

        len = playerList.blackTeamPlayers.Count;
        for (int j = 0; j < len; j++)
        {
            BlackTeamPlayers.Add(Utilities.ConvertPlayer(playerList.blackTeamPlayers[j]));
        }

        // A draw status gives Draw; otherwise the winner id is compared with the white team id, so
        // any other winner is counted as Black.
        Result = gameEnd.winState == (int)GameEndStatus.Draw ? WinTeam.Draw : gameEnd.winnerId == playerList.whiteTeamId ? WinTeam.TeamA : WinTeam.TeamB;
        Annotator = PlayerInfo.Instance.name;
        FEN = boardSetup.initialFen;
        boardID = boardSetup.boardId;
        Duration = boardSetup.gameTime;
        IncrementTime = boardSetup.incrementTime;
        setSubVariation();
        WhiteResultRating = gameEnd.winnerId == playerList.whiteTeamId ? gameEnd.winnerTeamRating : gameEnd.loserTeamRating;
        BlackResultRating = gameEnd.winnerId == playerList.blackTeamId ? gameEnd.winnerTeamRating : gameEnd.loserTeamRating;
        ResultReason = (WinType)gameEnd.winType;
        GameVariant = (GameVariation)boardSetup.gameVariation;
        GameType = gameType;

        if (moveTimeList != null)
        {
            int len2 = currentMoveList.Count;
            int len3 = moveTimeList.Count;
            int ctr = 0, j = 0;
            for (; j < len2; j++)
            {
                // j + 1 becomes the move number in field 5 of both half-moves. ctr counts
                // half-moves, so each move is paired with its own entry in moveTimeList.
                if (currentMoveList[j][0] != null && currentMoveList[j][0].Length > 0)
                {
                    MovesList[0].Add(TAG_MOVES);
                    MovesList[1].Add(addMoveNumberIndex(currentMoveList[j][0], j + 1));
                    MovesList[2].Add(initialVisitState);
                    addMoveTime(ctr++, moveTimeList, len3, initialVisitState);
                }

                if (currentMoveList[j][1] != null && currentMoveList[j][1].Length > 0)
                {
                    MovesList[0].Add(TAG_MOVES);
                    MovesList[1].Add(addMoveNumberIndex(currentMoveList[j][1], j + 1));
                    MovesList[2].Add(initialVisitState);
                    addMoveTime(ctr++, moveTimeList, len3, initialVisitState);
                }
            }
        }
    }

    /// <summary>
    /// Adds a "[%clk h:mm:ss.t]" annotation node after the move, but only when CurrentInstitutionID
    /// is 1 and a time exists for index j. Example: 3723456 ms gives hours 1, minutes 62 % 60 = 2,
    /// seconds 3723 % 60 = 3, tenths 456 / 100 = 4, so "[%clk 1:02:03.4]".
    /// </summary>
    private void addMoveTime(int j, List<long> moveTimeList, int totalMoveTime, NodeVisitState initialVisitState)
    {
        if (GlobalData.Instance.CurrentInstitutionID == 1 && j < totalMoveTime)
        {
            long time = moveTimeList[j];
            long millis = time % 1000 / 100;
            long Hours = time / (60 * 60 * 1000) % (24 * 60 * 60);
            long Minutes = time / (60 * 1000) % 60;
            long Seconds = time / 1000 % 60;
            string clkTime = Hours + ":" + (Minutes <= 9 ? "0" : "") + Minutes + ":" + (Seconds <= 9 ? "0" : "") + Seconds + "." + millis;
            MovesList[0].Add(TAG_ANNOTATION);
            MovesList[1].Add("[%clk " + clkTime + "]");
            MovesList[2].Add(initialVisitState);
        }
    }

    /// <summary>
    /// Builds the record of a completed game from a server response. Moves come from
    /// ChessMoveUtils.GetFenList as one FEN node each, each followed by an optional clock
    /// annotation. Date parsing errors are logged and the fields keep their cleared values.
    /// </summary>
    public void CreatePGNLinkData(CompletedGameInfoResponse completedGame, NodeVisitState initialVisitState)
    {
        ClearAll();
        LoadedDataType = LoadedDataTypeEnum.CompletedGame;
        if (completedGame.tID > 0)
        {
            EventName = completedGame.tName;
            EventID = completedGame.tID;
            try
            {
                EventDate = completedGame.tStartDate.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries)[0].Replace('-', '.');
            }
            catch (System.Exception e)
            {
                Debug.LogError("Error while creating event date : " + e.Message);
            }

            EventType = "Online Tournament";
            TableNumber = completedGame.tTableNo;
            BoardNumber = completedGame.tBoardNo;
            TeamAName = completedGame.tTeamA;
            TeamBName = completedGame.tTeamB;
            EventRounds = completedGame.tTotalRounds;
            EventCountry = "India";
            RoundList = new List<int> { completedGame.tRoundNo };
        }
        else
        {
            EventName = "Practice";
            RoundList = new List<int>();
        }

        Site = "EvteFen";
        try
        {
            Date = completedGame.gameEndDate.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries)[0].Replace('-', '.');
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error while setting Completed Date : " + e.Message);
        }

        // The response's own lists are assigned, not copied, so a later ClearAll on this object
        // empties them in the response as well.
        WhiteTeamPlayers = completedGame.whiteTeamPlayers;
        BlackTeamPlayers = completedGame.blackTeamPlayers;
        Result = completedGame.winState == (int)GameEndStatus.Draw ? WinTeam.Draw : completedGame.winnerId == completedGame.whiteTeamId ? WinTeam.TeamA : WinTeam.TeamB;
        Annotator = PlayerInfo.Instance.name;
        FEN = completedGame.initialFen ?? "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -";
        boardID = completedGame.boardId;
        Duration = completedGame.gameTime;
        IncrementTime = completedGame.incrementTime;
        setSubVariation();
        WhiteResultRating = completedGame.winnerId == completedGame.whiteTeamId ? completedGame.winnerTeamRating : completedGame.loserTeamRating;
        BlackResultRating = completedGame.winnerId == completedGame.blackTeamId ? completedGame.winnerTeamRating : completedGame.loserTeamRating;
        ResultReason = (WinType)completedGame.winType;
        GameVariant = (GameVariation)completedGame.gameVariation;
        GameType = (GameType)completedGame.gameType;
        category = completedGame.tCategoryName;

        // The i-th FEN is paired with the i-th entry of moveTimeList for its clock annotation.
        List<string> fenList = ChessMoveUtils.GetFenList(FEN, completedGame.moveList, false);
        int len = fenList.Count;
        int len3 = completedGame.moveTimeList.Count;
        for (int i = 0; i < len; i++)
        {
            MovesList[0].Add(TAG_MOVES);
            MovesList[1].Add(fenList[i]);
            MovesList[2].Add(initialVisitState);
            addMoveTime(i, completedGame.moveTimeList, len3, initialVisitState);
        }
    }

    /// <summary>
    /// Pads a short FEN with the default's later fields up to nine, so fields 6 to 8 exist as "-",
    /// then writes moveCount into field 5. Example: a six-field FEN with moveCount 3 gets field 5
    /// set to "3" and three trailing "-".
    /// </summary>
    private string addMoveNumberIndex(string fenString, int moveCount)
    {
        string[] fenList = fenString.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
        int len = fenList.Length;
        int count = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -".Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries).Length;
        if (len < count)
        {
            string[] temp = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -".Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < len; i++)
            {
                temp[i] = fenList[i];
            }

            fenList = temp;
        }

        // The null-coalescing operator never applies, because int.ToString never returns null.
        fenList[5] = moveCount.ToString() ?? "";
        return Utilities.GetFENStringFromArray(fenList);
    }

    /// <summary>
    /// Copies the arrows into a new list of the requested arrow subtype, keeping colour and square
    /// names.
    /// </summary>
    private List<T> getArrowList<T>() where T : BaseArrow, new()
    {
        List<T> arrowList = new List<T>();
        if (ArrowList != null)
        {
            foreach (var arr in ArrowList)
            {
                arrowList.Add(new T { arrowColor = arr.arrowColor, squareNames = arr.squareNames });
            }
        }

        return arrowList;
    }

    /// <summary>
    /// Copies every answer into a new object of the requested variation subtype, carrying over all
    /// five shared fields.
    /// </summary>
    private List<T> getAnswerList<T>() where T : BasePuzzleVariation, new()
    {
        List<T> answerList = new List<T>();
        if (CourseAnswers != null)
        {
            foreach (var variation in CourseAnswers)
            {
                answerList.Add(new T
                {
                    moveNames = variation.moveNames,
                    moveNotations = variation.moveNotations,
                    invalidMoveNo = variation.invalidMoveNo,
                    variationName = variation.variationName,
                    initialFen = variation.initialFen
                });
            }
        }

        return answerList;
    }

    /// <summary>
    /// Builds the message to save this data as a course question. Type None is promoted to Game on
    /// this object itself. Game questions store compressed move text with GameLearnType in
    /// puzzleResult; other types encode the result relative to the side to move.
    /// </summary>
    public CoachCourseQuestion GetCoachCourseQuestion()
    {
        if (QuestionType == CourseQuestionType.None)
        {
            QuestionType = CourseQuestionType.Game;
        }

        CoachCourseQuestion question = new CoachCourseQuestion();

        question.qID = QuestionID;
        question.fileID = FileID;
        question.indexValue = Index;
        question.type = (int)QuestionType;
        question.difficulty = QuestionDifficulty;
        question.idealTimeToSolve = IdealTimeToSolveInSeconds;
        question.title = QuestionTitle;
        question.hint = QuestionHint;
        question.rotateBoard = RotateBoard;
        // The direct cast needs SelectedSquares to be null or a CourseSelectedSquares; any other
        // subtype throws InvalidCastException.
        question.courseSelectedSquare = (CourseSelectedSquares)SelectedSquares;
        question.fen = FEN;
        question.answerList = new List<CourseAnswerVariation>();
        question.arrowList = new List<CourseArrow>();
        if (ArrowList != null)
        {
            foreach (var arr in ArrowList)
            {
                question.arrowList.Add(new CourseArrow { arrowColor = arr.arrowColor, squareNames = arr.squareNames });
            }
        }

        // The move text is written from FEN nodes, so GenerateMoveFenList runs first. For Practice
        // and Analyze the answers are rebuilt from the tree, with the main line named "Main Line"
        // outside Analyze mode.
        if (question.type == (int)CourseQuestionType.Game)
        {
            question.puzzleResult = (int)GameLearnType;
            GenerateMoveFenList();
            question.pgn = Utilities.CompressString(GetPGNMoveListString(MovesList, false));

            if (GameLearnType != GameQuestionType.Learn)
            {
                CourseAnswers.Clear();
                GenerateCourseAnswerList(MovesList, new CourseAnswerVariation(), GameLearnType == GameQuestionType.Analyze ? "" : "Main Line");
            }
        }
        else
        {
            // Mirrors the decoding in SetData(BaseQuestion): 2 mate, 3 draw, 0 no result, 1 side
            // to move wins, 4 side to move loses.
            if (IsMate)
            {
                question.puzzleResult = 2;
            }
            else if (Result == WinTeam.Draw)
            {
                question.puzzleResult = 3;
            }
            else if (Result == WinTeam.None)
            {
                question.puzzleResult = 0;
            }
            else if (IsWhiteToPlay && Result == WinTeam.TeamA || !IsWhiteToPlay && Result == WinTeam.TeamB)
            {
                question.puzzleResult = 1;
            }
            else
            {
                question.puzzleResult = 4;
            }
        }

        if (CourseAnswers != null)
        {
            // The foreach casts each entry to CourseAnswerVariation, so an answer of another
            // subtype in the list throws here.
            foreach (CourseAnswerVariation variation in CourseAnswers)
            {
                question.answerList.Add(variation);
            }
        }

        return question;
    }

    /// <summary>
    /// Builds the coaching task message. taskID is QuestionID narrowed to int.
    /// </summary>
    public CoachingTaskMessage GetCoachingTaskMessage()
    {
        CoachingTaskMessage task = new CoachingTaskMessage();
        task.taskID = (int)QuestionID;
        task.type = (int)QuestionType;

        // Type None sends the full PGN text, and none of the question fields below are filled.
        if (QuestionType == CourseQuestionType.None)
        {
            //Pass The Pgn
            task.pgn = GetPGNString();
        }
        else
        {
            task.difficulty = QuestionDifficulty;
            // Falls back to the computed solve time when no positive value is set.
            task.idealTimeToSolve = IdealTimeToSolveInSeconds > 0 ? IdealTimeToSolveInSeconds : Utilities.GetSolveTime((int)QuestionType, QuestionDifficulty);
            task.title = QuestionTitle;
            task.hint = QuestionHint;
            task.rotateBoard = RotateBoard;
            task.selectedSquares = new CoachingSelectedSquares();
            task.selectedSquares.squareNameList = new List<string>();
            task.selectedSquares.markColorList = new List<string>();

            // The loop length comes from markColorList, so squareNameList must be at least as
            // long.
            int len = SelectedSquares != null && SelectedSquares.markColorList != null ? SelectedSquares.markColorList.Count : 0;
            for (int j = 0; j < len; j++)
            {
                task.selectedSquares.squareNameList.Add(SelectedSquares.squareNameList[j]);
                task.selectedSquares.markColorList.Add(SelectedSquares.markColorList[j]);
            }

            task.fen = FEN;
            task.answerList = new List<TaskAnswerVariation>();
            task.arrowList = new List<CoachingArrow>();
            if (ArrowList != null)
            {
                foreach (var arr in ArrowList)
                {
                    task.arrowList.Add(new CoachingArrow { arrowColor = arr.arrowColor, squareNames = arr.squareNames });
                }
            }

            if (task.type == (int)CourseQuestionType.Game)
            {
                task.puzzleResult = (int)GameLearnType;
                GenerateMoveFenList();
                task.pgn = Utilities.CompressString(GetPGNMoveListString(MovesList, false));

                if (GameLearnType != GameQuestionType.Learn)
                {
                    CourseAnswers.Clear();
                    GenerateCourseAnswerList(MovesList, new TaskAnswerVariation(), GameLearnType == GameQuestionType.Analyze ? "" : "Main Line");
                }
            }
            else
            {
                if (IsMate)
                {
                    task.puzzleResult = 2;
                }
                else if (Result == WinTeam.Draw)
                {
                    task.puzzleResult = 3;
                }
                else if (Result == WinTeam.None)
                {
                    task.puzzleResult = 0;
                }
                else if (IsWhiteToPlay && Result == WinTeam.TeamA || !IsWhiteToPlay && Result == WinTeam.TeamB)
                {
                    task.puzzleResult = 1;
                }
                else
                {
                    task.puzzleResult = 4;
                }
            }

            if (CourseAnswers != null)
            {
                // Each answer is copied into a new TaskAnswerVariation, so any stored subtype is
                // accepted here.
                foreach (BasePuzzleVariation variation in CourseAnswers)
                {
                    task.answerList.Add(new TaskAnswerVariation
                    {
                        moveNames = variation.moveNames,
                        moveNotations = variation.moveNotations,
                        invalidMoveNo = variation.invalidMoveNo,
                        variationName = variation.variationName,
                        initialFen = variation.initialFen
                    });
                }
            }
        }

        return task;
    }

    /// <summary>
    /// Writes complete PGN text: tags first, then moves. SetupMoves runs first so that any pending
    /// raw move text is parsed before the tree is printed.
    /// </summary>
    public string GetPGNString()
    {
        SetupMoves(LoadedDataType, null, NodeVisitState.NotVisited);
        string pgn = "";

        pgn += "[Event \"" + EventName + "\"]\n";
        pgn += "[Site \"" + Site + "\"]\n";
        pgn += "[Date \"" + Date + "\"]\n";
        int len = RoundList.Count;
        if (len > 0)
        {
            pgn += "[Round \"" + RoundList[0];
            for (int i = 1; i < len; i++)
            {
                pgn += "." + RoundList[i];
            }

            pgn += "\"]\n";
        }

        int totalWhitePlayers = WhiteTeamPlayers.Count;
        int totalBlackPlayers = BlackTeamPlayers.Count;
        if (totalWhitePlayers > 0)
        {
            pgn += "[White \"" + WhiteTeamPlayers[0].name;
            for (int i = 1; i < totalWhitePlayers; i++)
            {
                pgn += ":" + WhiteTeamPlayers[i].name;
            }

            pgn += "\"]\n";
        }

        if (totalBlackPlayers > 0)
        {
            pgn += "[Black \"" + BlackTeamPlayers[0].name;
            for (int i = 1; i < totalBlackPlayers; i++)
            {
                pgn += ":" + BlackTeamPlayers[i].name;
            }

            pgn += "\"]\n";
        }

        // Result None is written as a draw, so it comes back as Draw when re-read.
        string result = Result == WinTeam.TeamA ? "1-0" : Result == WinTeam.TeamB ? "0-1" : "1/2-1/2";
        pgn += "[Result \"" + result + "\"]\n";

        if (totalWhitePlayers > 0)
        {
            pgn += "[WhiteElo \"" + (WhiteTeamPlayers[0].fide != null && WhiteTeamPlayers[0].fide.Count > 0 ? WhiteTeamPlayers[0].fide[0] : 0);
            for (int i = 1; i < totalWhitePlayers; i++)
            {
                pgn += ":" + (WhiteTeamPlayers[i].fide != null && WhiteTeamPlayers[i].fide.Count > 0 ? WhiteTeamPlayers[i].fide[0] : 0);
            }

            pgn += "\"]\n";

            pgn += "[WhiteRapidELO \"" + (WhiteTeamPlayers[0].fide != null && WhiteTeamPlayers[0].fide.Count > 1 ? WhiteTeamPlayers[0].fide[1] : 0);
            for (int i = 1; i < totalWhitePlayers; i++)
            {
                pgn += ":" + (WhiteTeamPlayers[i].fide != null && WhiteTeamPlayers[i].fide.Count > 1 ? WhiteTeamPlayers[i].fide[1] : 0);
            }

            pgn += "\"]\n";

            pgn += "[WhiteBlitzELO \"" + (WhiteTeamPlayers[0].fide != null && WhiteTeamPlayers[0].fide.Count > 2 ? WhiteTeamPlayers[0].fide[2] : 0);
            for (int i = 1; i < totalWhitePlayers; i++)
            {
                pgn += ":" + (WhiteTeamPlayers[i].fide != null && WhiteTeamPlayers[i].fide.Count > 2 ? WhiteTeamPlayers[i].fide[2] : 0);
            }

            pgn += "\"]\n";
        }

        if (totalBlackPlayers > 0)
        {
            pgn += "[BlackElo \"" + (BlackTeamPlayers[0].fide != null && BlackTeamPlayers[0].fide.Count > 0 ? BlackTeamPlayers[0].fide[0] : 0);
            for (int i = 1; i < totalBlackPlayers; i++)
            {
                pgn += ":" + (BlackTeamPlayers[i].fide != null && BlackTeamPlayers[i].fide.Count > 0 ? BlackTeamPlayers[i].fide[0] : 0);
            }

            pgn += "\"]\n";

            pgn += "[BlackRapidELO \"" + (BlackTeamPlayers[0].fide != null && BlackTeamPlayers[0].fide.Count > 1 ? BlackTeamPlayers[0].fide[1] : 0);
            for (int i = 1; i < totalBlackPlayers; i++)
            {
                pgn += ":" + (BlackTeamPlayers[i].fide != null && BlackTeamPlayers[i].fide.Count > 1 ? BlackTeamPlayers[i].fide[1] : 0);
            }

            pgn += "\"]\n";

            pgn += "[BlackBlitzELO \"" + (BlackTeamPlayers[0].fide != null && BlackTeamPlayers[0].fide.Count > 2 ? BlackTeamPlayers[0].fide[2] : 0);
            for (int i = 1; i < totalBlackPlayers; i++)
            {
                pgn += ":" + (BlackTeamPlayers[i].fide != null && BlackTeamPlayers[i].fide.Count > 2 ? BlackTeamPlayers[i].fide[2] : 0);
            }

            pgn += "\"]\n";
        }

        if (totalWhitePlayers > 0)
        {
            pgn += "[WhiteEvteFenELO \"" + WhiteTeamPlayers[0].rating;
            for (int i = 1; i < totalWhitePlayers; i++)
            {
                pgn += ":" + WhiteTeamPlayers[i].rating;
            }

            pgn += "\"]\n";
        }

        if (totalBlackPlayers > 0)
        {
            pgn += "[BlackEvteFenELO \"" + BlackTeamPlayers[0].rating;
            for (int i = 1; i < totalBlackPlayers; i++)
            {
                pgn += ":" + BlackTeamPlayers[i].rating;
            }

            pgn += "\"]\n";
        }

        if (totalWhitePlayers > 0)
        {
            pgn += "[WhiteID \"" + WhiteTeamPlayers[0].playerId;
            for (int i = 1; i < totalWhitePlayers; i++)
            {
                pgn += ":" + WhiteTeamPlayers[i].playerId;
            }

            pgn += "\"]\n";
        }

        if (totalBlackPlayers > 0)
        {
            pgn += "[BlackID \"" + BlackTeamPlayers[0].playerId;
            for (int i = 1; i < totalBlackPlayers; i++)
            {
                pgn += ":" + BlackTeamPlayers[i].playerId;
            }

            pgn += "\"]\n";
        }

        if (Annotator != null && Annotator.Length > 0)
        {
            pgn += "[Annotator \"" + Annotator + "\"]\n";
        }

        pgn += "[SetUp \"";
        // SetUp is "1" with a FEN tag only when the piece placement differs from the standard
        // start; otherwise SetUp is "0" and no FEN tag is written.
        if (fen != null && fen.Length > 0 && !fen.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries)[0].Equals("rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -".Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries)[0]))
        {
            pgn += "1\"]\n";
            pgn += "[FEN \"" + fen + "\"]\n";
        }
        else
        {
            pgn += "0\"]\n";
        }

        if (boardID > 0)
        {
            pgn += "[BoardID \"" + boardID + "\"]\n";
        }

        if (GameVariant != GameVariation.Standard)
        {
            pgn += "[Variant \"" + GameVariant + "\"]\n";
        }

        if (category != null && category.Length > 0)
        {
            pgn += "[Category \"" + category + "\"]\n";
        }

        // Example: Duration 600000 and IncrementTime 5000 give "600+5", which SetData parses back
        // to the same values.
        pgn += "[TimeControl \"" + Duration / 1000 + (IncrementTime > 0 ? "+" + IncrementTime / 1000 : "") + "\"]\n";

        pgn += "[WhiteResultEvteFenElo \"" + WhiteResultRating + "\"]\n";
        pgn += "[BlackResultEvteFenElo \"" + BlackResultRating + "\"]\n";
        if (ResultReason != WinType.None)
        {
            pgn += "[ResultReason \"" + ResultReason + "\"]\n";
        }

        if (EventID > 0)
        {
            pgn += "[EventID \"" + EventID + "\"]\n";
            pgn += "[EventDate \"" + EventDate + "\"]\n";
            pgn += "[EventType \"" + EventType + "\"]\n";
            pgn += "[TableNumber \"" + TableNumber + "\"]\n";
            if (BoardNumber > 0)
            {
                pgn += "[Board \"" + BoardNumber + "\"]\n";
                pgn += "[TeamA \"" + TeamAName + "\"]\n";
                pgn += "[TeamB \"" + TeamBName + "\"]\n";
            }

            pgn += "[EventRounds \"" + EventRounds + "\"]\n";
            pgn += "[EventCountry \"" + EventCountry + "\"]\n";
        }

        if (QuestionTitle.Length > 0)
        {
            pgn += "[QTitle \"" + QuestionTitle + "\"]\n";
        }

        if (QuestionType > CourseQuestionType.None)
        {
            pgn += "[QType \"" + (int)QuestionType + "\"]\n";
        }

        if (QuestionDifficulty > 0)
        {
            pgn += "[QDifficulty \"" + QuestionDifficulty + "\"]\n";
        }

        if (IdealTimeToSolveInSeconds > 0)
        {
            pgn += "[QTimeToSolve \"" + IdealTimeToSolveInSeconds + "\"]\n";
        }

        if (QuestionID > 0)
        {
            pgn += "[QID \"" + QuestionID + "\"]\n";
        }

        if (Index > 0)
        {
            pgn += "[Index \"" + Index + "\"]\n";
        }

        if (RotateBoard)
        {
            pgn += "[RotateBoard \"Y\"]\n";
        }

        if (QuestionHint.Length > 0)
        {
            pgn += "[QHint \"" + QuestionHint + "\"]\n";
        }

        // Squares with empty names are skipped; a missing colour is written as "Green". The
        // trailing space is dropped, and the tag is written only if at least one square was added.
        if (SelectedSquares != null && SelectedSquares.squareNameList.Count > 0)
        {
            string selectSq = "[SelectedSquares \"";
            int len2 = SelectedSquares.squareNameList.Count;
            bool found = false;
            for (int i = 0; i < len2; i++)
            {
                if (SelectedSquares.squareNameList[i] != null && SelectedSquares.squareNameList[i].Length > 0)
                {
                    found = true;
                    selectSq += SelectedSquares.squareNameList[i] + "," + (SelectedSquares.markColorList.Count > i ? SelectedSquares.markColorList[i] : "Green") + " ";
                }
            }

            selectSq = selectSq.Substring(0, selectSq.Length - 1) + "\"]\n";
            if (found) pgn += selectSq;
        }

        if (ArrowList.Count > 0)
        {
            pgn += "[Arrows \"";
            if (ArrowList != null)
            {
                foreach (var arrow in ArrowList)
                {
                    pgn += arrow.squareNames + "," + arrow.arrowColor + " ";
                }
            }

            // Drops the space left after the last arrow entry before closing the tag.
            pgn = pgn.Substring(0, pgn.Length - 1) + "\"]\n";
        }

        System.DateTime date = System.DateTime.Now;
        pgn += "[Source \"EvteFen\"]\n";
        // SourceDate comes from the local clock at the time of writing, formatted year.month.day
        // with zero padding.
        pgn += "[SourceDate \"" + (date.Year + "." + (date.Month < 10 ? "0" : "") + date.Month + "." + (date.Day < 10 ? "0" : "") + date.Day) + "\"]";

        //Handle Course Questions

        if (QuestionType > CourseQuestionType.None && QuestionType < CourseQuestionType.Puzzle)
        {
            // Types strictly between None and Puzzle write the raw move text as stored. SetupMoves
            // leaves that text unparsed for them.
            pgn += "\n\n" + rawMovesData + "\n\n";
        }
        else
        {
            // Other types print the converted tree, followed by the result token also used in the
            // Result tag.
            GenerateMoveFenList();
            pgn += "\n\n" + GetPGNMoveListString(MovesList, false) + " " + result + "\n\n";
        }

        return pgn;
    }

    /// <summary>
    /// Resets every node at every level to NotVisited; nested branches are reached through their
    /// SubVariation nodes.
    /// </summary>
    public void ClearAllNodeVisits(List<List<object>> moveList)
    {
        if (moveList.Count > 0)
        {
            int len = moveList[0].Count;
            for (int i = 0; i < len; i++)
            {
                moveList[2][i] = NodeVisitState.NotVisited;
                if (TAG_SUBVARIATION.Equals(moveList[0][i]))
                {
                    ClearAllNodeVisits((List<List<object>>)moveList[1][i]);
                }
            }
        }
    }

    /// <summary>
    /// Copies all state into a new instance. Players and selected squares are deep-copied through a
    /// JSON round trip, and arrows and answers become new Course objects. MovesList is copied level
    /// by level, while LoadedCourseQuestion stays a shared reference and SharedGroups is not
    /// carried over.
    /// </summary>
    public PGNLinkData Clone()
    {
        PGNLinkData newData = new PGNLinkData();
        newData.EventName = EventName;
        newData.Site = Site;
        newData.Date = Date;

        if (RoundList != null)
            foreach (var val in RoundList)
                newData.RoundList.Add(val);

        // The JSON round trip gives the copy its own player objects, so editing them does not
        // affect this instance.
        if (WhiteTeamPlayers != null)
            foreach (var val in WhiteTeamPlayers)
                newData.WhiteTeamPlayers.Add(SocketMessageParser.GetMessage<PlayerGameLobby>(val.toJSON()));

        if (BlackTeamPlayers != null)
            foreach (var val in BlackTeamPlayers)
                newData.BlackTeamPlayers.Add(SocketMessageParser.GetMessage<PlayerGameLobby>(val.toJSON()));

        newData.Result = Result;
        newData.Annotator = Annotator;
        // Assigned directly, bypassing the FEN property; IsWhiteToPlay is copied separately
        // further down.
        newData.fen = fen;
        newData.boardID = boardID;
        newData.Duration = Duration;
        newData.IncrementTime = IncrementTime;
        newData.WhiteResultRating = WhiteResultRating;
        newData.BlackResultRating = BlackResultRating;
        newData.ResultReason = ResultReason;
        newData.SubVariation = SubVariation;

        newData.EventID = EventID;
        newData.EventDate = EventDate;
        newData.EventType = EventType;
        newData.TableNumber = TableNumber;
        newData.BoardNumber = BoardNumber;
        newData.TeamAName = TeamAName;
        newData.TeamBName = TeamBName;
        newData.EventRounds = EventRounds;
        newData.EventCountry = EventCountry;
        newData.category = category;

        newData.GameVariant = GameVariant;
        newData.GameType = GameType;
        newData.GameLearnType = GameLearnType;

        newData.QuestionTitle = QuestionTitle;
        newData.QuestionType = QuestionType;
        newData.QuestionDifficulty = QuestionDifficulty;
        newData.IdealTimeToSolveInSeconds = IdealTimeToSolveInSeconds;
        newData.QuestionID = QuestionID;
        newData.Index = Index;
        newData.RotateBoard = RotateBoard;
        newData.QuestionHint = QuestionHint;
        // Squares are copied only when there is at least one. The subtype is kept so the coaching
        // and course message paths can still cast it.
        if (SelectedSquares != null && SelectedSquares.squareNameList.Count > 0)
        {
            if (SelectedSquares is CoachingSelectedSquares)
                newData.SelectedSquares = SocketMessageParser.GetMessage<CoachingSelectedSquares>(SelectedSquares.toJSON());
            else
                newData.SelectedSquares = SocketMessageParser.GetMessage<CourseSelectedSquares>(SelectedSquares.toJSON());
        }

        if (ArrowList != null)
        {
            foreach (var val in ArrowList)
            {
                newData.ArrowList.Add(new CourseArrow { arrowColor = val.arrowColor, squareNames = val.squareNames });
            }
        }

        newData.FileID = FileID;

        if (CourseAnswers != null)
        {
            foreach (BasePuzzleVariation variation in CourseAnswers)
            {
                newData.CourseAnswers.Add(new CourseAnswerVariation
                {
                    moveNames = variation.moveNames,
                    moveNotations = variation.moveNotations,
                    invalidMoveNo = variation.invalidMoveNo,
                    variationName = variation.variationName
                });
            }
        }

        //Duplicate Node Link
        newData.MovesList = cloneMoveList(MovesList);

        newData.rawMovesData = rawMovesData;
        newData.moveStartNumber = moveStartNumber;

        newData.TotalMovesMade = TotalMovesMade;
        newData.IsMate = IsMate;

        newData.IsWhiteToPlay = IsWhiteToPlay;
        newData.IsSelected = IsSelected;
        newData.createdFromCourseQuestion = createdFromCourseQuestion;
        newData.LoadedDataType = LoadedDataType;
        newData.LoadedCourseQuestion = LoadedCourseQuestion;

        return newData;
    }

    /// <summary>
    /// Creates new lists at every level and recurses into SubVariation values. Other values
    /// (strings and boxed visit states) are shared, which is harmless because they cannot be
    /// changed in place. An input with no lists gives an empty result.
    /// </summary>
    private List<List<object>> cloneMoveList(List<List<object>> moveList)
    {
        List<List<object>> localMoveList = new List<List<object>>();
        int movesLen = moveList.Count;

        if (movesLen > 0)
        {
            for (int i = 0; i < movesLen; i++)
            {
                localMoveList.Add(new List<object>());
            }

            int len = moveList[TAG_INDEX].Count;
            for (int i = 0; i < len; i++)
            {
                localMoveList[TAG_INDEX].Add(moveList[TAG_INDEX][i]);
                localMoveList[VISITED_INDEX].Add(moveList[VISITED_INDEX][i]);

                if (TAG_SUBVARIATION.Equals(moveList[TAG_INDEX][i]))
                {
                    localMoveList[VALUE_INDEX].Add(cloneMoveList((List<List<object>>)moveList[VALUE_INDEX][i]));
                }
                else
                {
                    localMoveList[VALUE_INDEX].Add(moveList[VALUE_INDEX][i]);
                }
            }
        }

        return localMoveList;
    }

    /// <summary>
    /// Gives another instance its own copy of this move tree, leaving that instance's other fields
    /// untouched.
    /// </summary>
    public void CloneMoveList(PGNLinkData newData)
    {
        newData.MovesList = cloneMoveList(MovesList);
    }

    /// <summary>
    /// Resets every field to its default. Lists are cleared in place, so any outside holder of the
    /// same list sees it empty. Type and difficulty are reset before the solve time, so its default
    /// is computed for type None at difficulty 1.
    /// </summary>
    public void ClearAll()
    {
        EventName = "";
        Site = "";
        Date = "";
        RoundList.Clear();
        WhiteTeamPlayers.Clear();
        BlackTeamPlayers.Clear();
        Result = WinTeam.Draw;
        Annotator = "";
        fen = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -";
        boardID = 0;
        Duration = 0;
        IncrementTime = 0;
        WhiteResultRating = 0;
        BlackResultRating = 0;
        ResultReason = WinType.None;
        SubVariation = GameSubVariation.Rapid;

        EventID = 0;
        EventDate = "";
        EventType = "";
        TableNumber = 0;
        BoardNumber = 0;
        TeamAName = "";
        TeamBName = "";
        EventRounds = 0;
        EventCountry = "";
        category = "";

        GameVariant = GameVariation.Standard;
        GameType = GameType.OneVsOne;

        QuestionTitle = "";
        QuestionType = CourseQuestionType.None;
        QuestionDifficulty = 1;
        IdealTimeToSolveInSeconds = 0;
        QuestionID = 0;
        Index = 0;
        RotateBoard = false;
        QuestionHint = "";
        SelectedSquares = null;
        ArrowList.Clear();
        FileID = 0;
        CourseAnswers.Clear();
        SharedGroups.Clear();

        // Rebuilds the three empty parallel lists that every traversal indexes without checking.
        MovesList.Clear();
        MovesList.Add(new List<object>());
        MovesList.Add(new List<object>());
        MovesList.Add(new List<object>());

        rawMovesData = "";
        moveStartNumber = 0;
        TotalMovesMade = 0;
        IsMate = false;
        IsWhiteToPlay = true;
        IsSelected = true;
        LoadedCourseQuestion = null;

        createdFromCourseQuestion = false;
        LoadedDataType = LoadedDataTypeEnum.LoadingRawPGN;
    }
}
