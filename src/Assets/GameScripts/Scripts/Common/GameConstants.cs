/*
 * Holds shared chess and layout values: scene ids, screen bounds, piece letters and material
 * values, starting piece orders, board naming, extended FEN strings with field indices, knight and
 * king offsets, per-mode layout numbers and a question-type map. The static fields are computed
 * once, in declaration order, when the class is first used, so any field derived from another must
 * stay below it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Messages;

public class GameConstants
{

    public const int APP_NUMBER = 1;


    public const short SCENE_0 = 0;
    public const short SPLASH_SCENE = 1;
    public const short LOGIN_SCENE = 2;
    public const short LOBBY_SCENE = 3;
    public const short CHAT_SCENE = 4;
    public const short GAME_TABLE_SCENE = 5;
    public const short TOURNAMENT_LOBBY_SCENE = 6;

    /// <summary>
    /// Static, not readonly, and read once by the four edge values below; with width 720 and height
    /// 1280 they become LEFT_END -360, RIGHT_END 360, TOP_END 640 and BOTTOM_END -640, and later
    /// changes to width or height do not update them.
    /// </summary>
    public static int TOTAL_SCREEN_WIDTH = LANDSCAPE_BOTTOM_BG_WIDTH;
    public static int TOTAL_SCREEN_HEIGHT = 1280;
    public static int  LEFT_END   = -TOTAL_SCREEN_WIDTH/2;
    public static  int RIGHT_END  =  TOTAL_SCREEN_WIDTH/2;
    public static int  TOP_END    =  TOTAL_SCREEN_HEIGHT/2;
    public static int  BOTTOM_END = -TOTAL_SCREEN_HEIGHT/2;

    public const int PORTRAIT_TOP_BG_HEIGHT = 825;//gamelist data window height

    public const int LANDSCAPE_BOTTOM_BG_WIDTH = 720;//chatwindow width
    public const int LANDSCAPE_TOP_BG_WIDTH = 1550;//gamelist data window width

    /// <summary>
    /// Uppercase letters are white pieces and lowercase are black, the same letters used in the
    /// board strings below.
    /// </summary>
    public const string ROOK_WHITE = "R";
    public const string KNIGHT_WHITE = "N";
    public const string BISHOP_WHITE = "B";
    public const string QUEEN_WHITE = "Q";
    public const string KING_WHITE = "K";
    public const string PAWN_WHITE = "P";
    public const string ROOK_BLACK = "r";
    public const string KNIGHT_BLACK = "n";
    public const string BISHOP_BLACK = "b";
    public const string QUEEN_BLACK = "q";
    public const string KING_BLACK = "k";
    public const string PAWN_BLACK = "p";

    public const string BLACK = "b";
    public const string WHITE = "w";

    /// <summary>
    /// Castling has two accepted spellings per side, one with digit zeros and one with letter O.
    /// </summary>
    public const string CASTLE_KING_SIDE = "0-0";
    public const string CASTLE_KING_SIDE_OH = "O-O";
    public const string CASTLE_QUEEN_SIDE = "0-0-0";
    public const string CASTLE_QUEEN_SIDE_OH = "O-O-O";

    /// <summary>
    /// White scores positive, black negative and kings zero, so a sum over all pieces is 0 for the
    /// start position and becomes +3 after black loses a knight.
    /// </summary>
    public static readonly Dictionary<String,int> PIECE_VALUE = new Dictionary<String, int>()
    {
        {"K",0},
        {"k",0},
        {"P",1},
        {"p",-1},
        {"N",3},
        {"n",-3},
        {"B",3},
        {"b",-3},
        {"R",5},
        {"r",-5},
        {"Q",9},
        {"q",-9}
    };

    /// <summary>
    /// Sixteen entries: the back rank in file order a to h (rook, knight, bishop, queen, king,
    /// bishop, knight, rook), then eight pawns.
    /// </summary>
    public static readonly List<string> WHITE_PIECE_LIST = new List<string>(){
        ROOK_WHITE,KNIGHT_WHITE,BISHOP_WHITE,QUEEN_WHITE,KING_WHITE,BISHOP_WHITE,KNIGHT_WHITE,ROOK_WHITE,PAWN_WHITE,PAWN_WHITE,
        PAWN_WHITE,PAWN_WHITE,PAWN_WHITE,PAWN_WHITE,PAWN_WHITE,PAWN_WHITE
    };

    public static readonly List<string> BLACK_PIECE_LIST = new List<string>(){
        ROOK_BLACK,KNIGHT_BLACK,BISHOP_BLACK,QUEEN_BLACK,KING_BLACK,BISHOP_BLACK,KNIGHT_BLACK,ROOK_BLACK,PAWN_BLACK,PAWN_BLACK,
        PAWN_BLACK,PAWN_BLACK,PAWN_BLACK,PAWN_BLACK,PAWN_BLACK,PAWN_BLACK
    };

    public static readonly Vector2 SQUARE_START = new Vector2(269.5f,269.5f);

    public const int TOTAL_SQUARES = 64;
    public static readonly string[] ROW_NAMES = {"1", "2", "3", "4", "5", "6", "7", "8"};
    public static readonly string[] COLUMN_NAMES = {"a", "b", "c", "d", "e", "f", "g", "h"};

    /// <summary>
    /// Both come to 8 from the name arrays, which must be declared above them.
    /// </summary>
    public static readonly int TOTAL_ROWS = ROW_NAMES.Length;
    public static readonly int TOTAL_COLUMNS = COLUMN_NAMES.Length;
    /// <summary>
    /// King destination columns when castling, as zero-based indexes into COLUMN_NAMES: 6 is g and
    /// 2 is c.
    /// </summary>
    public const int KING_SIDE_CASTLE_COL_INDEX = 6;
    public const int QUEEN_SIDE_CASTLE_COL_INDEX = 2;

    /// <summary>
    /// Ranks are 1-based: white's home rank is 1, and BLACK_ROW takes TOTAL_ROWS, which is 8.
    /// </summary>
    public const int WHITE_ROW = 1;
    public static readonly int BLACK_ROW = TOTAL_ROWS;

    public const int MAX_PLAYERS_IN_A_TEAM = 4;

    public const string NO_EN_PASSANT = "No En Passant";

    /// <summary>
    /// Board strings hold the six standard FEN fields plus three extra '-' fields; split on spaces,
    /// their positions match the indices below, so field 1 is 'w' and field 2 is 'KQkq' for the
    /// initial board.
    /// </summary>
    public const string INITIAL_BOARD = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -";
    public const string EMPTY_BOARD = "8/8/8/8/8/8/8/8 w - - 0 1 - - -";

    public const int BOARD_SETUP_INDEX = 0;
    public const int MOVE_COLOR_INDEX = 1;
    public const int CASTLING_INDEX = 2;
    public const int EN_PASSANT_INDEX = 3;
    public const int HALF_MOVE_INDEX = 4;
    public const int MOVE_COUNT_INDEX = 5;

    public const int MOVE_NOTATION_INDEX = 6;
    public const int MOVE_VALUE_INDEX = 7;
    public const int MOVE_ANNOTATION_INDEX = 8;

    /// <summary>
    /// The count must equal the number of rows in the table below; each pair combines a two-square
    /// step with a one-square step on the other axis.
    /// </summary>
    public const int TOTAL_POSSIBLE_KNIGHT_SQUARES = 8;
    public static readonly int[,] POSSIBLE_KNIGHT_SQUARES = {
        {2,1},{2,-1},{1,2},{1,-2},{-2,1},{-2,-1},{-1,2},{-1,-2}
    };

    /// <summary>
    /// All eight neighbouring offsets of a square; the count must match the table's rows.
    /// </summary>
    public const int TOTAL_POSSIBLE_KING_SQUARES = 8;
    public static readonly int[,] POSSIBLE_KING_SQUARES = {
        {1,1},{1,0},{1,-1},{0,-1},{-1,-1},{-1,0},{-1,1},{0,1}
    };

    #region TEAM_GAME_SCONSTANTS
    /// <summary>
    /// Team-game layout values; the top and bottom positions for the timer and captured pieces
    /// mirror each other in sign (355 and -355).
    /// </summary>
    public const float TEAM_GAME_PORTRAIT_BOARD_SCALE = 1.14f;
    public const float TEAM_GAME_LANDSCAPE_BOARD_SCALE = 1.5f;

    // Timer
    public const int TEAM_GAME_TIMER_TOP_Y = 355;
    public const int TEAM_GAME_TIMER_BOTTOM_Y = -355;

    // Captured pieces
    public const int TEAM_GAME_CAPTURED_PIECES_TOP_X = -300;
    public const int TEAM_GAME_CAPTURED_PIECES_TOP_Y = 355;
    public const int TEAM_GAME_CAPTURED_PIECES_BOTTOM_X = -300;
    public const int TEAM_GAME_CAPTURED_PIECES_BOTTOM_Y = -355;

    // Board
    public const int TEAM_GAME_BOARD_PORTRAIT_Y = 410;
    public const int TEAM_GAME_SCALED_BOARD_PORTRAIT_Y = 460;

    // Move notation
    public const int TEAM_GAME_MOVE_NOTATION_Y = 930;

    // Player view
    public const int TEAM_GAME_SCALED_PLAYER_VIEW_TOP = 55;
    public const int TEAM_GAME_SCALED_PLAYER_VIEW_BOTTOM = 864;

    public const int TEAM_GAME_PLAYER_VIEW_TOP = 55;
    public const int TEAM_GAME_PLAYER_VIEW_BOTTOM = 765;

    public const int TEAM_GAME_BOARD_LANDSCAPE_Y = 25;
    public const int TEAM_GAME_PLAYER_VIEW_TOP_LANDSCAPE = 60;
    public const int TEAM_GAME_PLAYER_VIEW_BOTTOM_LANDSCAPE = 130;
    public const int TEAM_GAME_LANDSCAPE_MOVE_NOTATION_Y_FROM_BOTTOM = 50;
    #endregion TEAM_GAME_SCONSTANTS

    #region ONE_V_ONE_VARIABLES

    /// <summary>
    /// One-on-one layout follows the same pattern with 365 and -365, while the landscape timer and
    /// player view use ±345 and ±572.
    /// </summary>
    public const float ONE_ON_ONE_PORTRAIT_BOARD_SCALE = 1.14f;
    public const float ONE_ON_ONE_LANDSCAPE_BOARD_SCALE = 1.6f;

    //Timer 
    public const int ONE_ON_ONE_TIMER_TOP_Y = 365;
    public const int ONE_ON_ONE_TIMER_BOTTOM_Y = -365;

    //capture Pieces
    public const int ONE_ON_ONE_CAPTURED_PIECES_TOP_X = -300;
    public const int ONE_ON_ONE_CAPTURED_PIECES_TOP_Y = 365;
    public const int ONE_ON_ONE_CAPTURED_PIECES_BOTTOM_X = -300;
    public const int ONE_ON_ONE_CAPTURED_PIECES_BOTTOM_Y = -365;

    //Board
    public const int ONE_ON_ONE_GAME_BOARD_PORTRAIT_Y = 75;

    //Move notation
    public const int ONE_ON_ONE_MOVE_NOTATION_Y = -425;

    //player View
    public const int ONE_ON_ONE_PLAYER_VIEW_TOP = 430;
    public const int ONE_ON_ONE_PLAYER_VIEW_BOTTOM = -300;

    public const int ONE_ON_ONE_GAME_BOARD_LANDSCAPE_Y = 0;

    public const int ONE_ON_ONE_LANDSCAPE_TIMER_TOP_Y = 345;

    public const int ONE_ON_ONE_LANDSCAPE_TIMER_BOTTOM_Y = -345;

    public const int ONE_ON_ONE_PLAYER_VIEW_TOP_LANDSCAPE = 572;

    public const int ONE_ON_ONE_PLAYER_VIEW_BOTTOM_LANDSCAPE = -572;

    #endregion ONE_V_ONE_VARIABLES

    #region COACHING_CONSTANTS
    public const int COACHING_BOARD_LANDSCAPE_Y = 50;
    public const int SINGLE_PLAYER_XPOS = 150;
    public const int SINGLE_PLAYER_XPOS_LANDSCAPE = 432;

    #endregion COACHING_CONSTANTS

    public const int RANDOM_TEAM_ID = -100;
    public const int RANDOM_SINGLE_ID = -101;
    public const int MY_GROUP_ID = 0;

    /// <summary>
    /// Each member takes its integer from the message question type it names, so casting to or from
    /// that enum keeps the value; the local names differ from the message names, so match them by
    /// value.
    /// </summary>
    public enum QuestionType
    {
        SINGLE_BOARD_PUZZLE = (int)MessageDataConstants.CourseQuestionType.IdentifyBoardAfterMoves,
        SERIES_BOARD_PUZZLE = (int)MessageDataConstants.CourseQuestionType.MoveSingleSide,
        CHESS_TEXT_QUESTION = (int)MessageDataConstants.CourseQuestionType.Puzzle,
        PUZZLE_ITEM = (int)MessageDataConstants.CourseQuestionType.Video,
        TABLE_ITEM = (int)MessageDataConstants.CourseQuestionType.Theory
    }
}
