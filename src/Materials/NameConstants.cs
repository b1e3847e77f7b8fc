/*
 * Holds the string keys, message names and fixed labels shared across the app, plus the table of
 * chess move-annotation codes. Values declared as const are copied into each calling assembly when
 * it compiles, so changing one takes effect only after those callers are rebuilt. The static
 * members behave differently. AnnotationSymbols builds its list from NAG the first time it is
 * read, and STATISTICS_DURATION_LIST is built from ALL_TIME and CURRENT_SEASON when the type is
 * initialised.
 */
using System.Collections.Generic;

public class NameConstants {
	/// <summary>
	/// SOCKET_SERVER and SOCKET_PORT are lower-case names, and string comparison is case-sensitive,
	/// so the casing is part of the value.
	/// </summary>
	public const string SOCKET_SERVER = "server";
	public const string SOCKET_PORT = "port";

	/// <summary>
	/// QUERY_USERNAME and QUERY_PASSWORD are single-letter names, so any code that builds or reads
	/// them must use exactly "u" and "p".
	/// </summary>
	public const string QUERY_USERNAME = "u";
	public const string QUERY_PASSWORD = "p";

	// System Variables:
	public const string MY_SCREEN_SIZE = "MyScreenSize";

	/// <summary>
	/// From here down to TOURNAMENT_ID the values are plain identifiers. Each one names a message,
	/// view, popup or parameter by its own string, and no two of them share a value.
	/// </summary>
	public const string GAME_START_MESSAGE = "GameStart";
	public const string ANALYZE_GAME_MESSAGE = "AnalyzeGame";
	public const string PUZZLE_START_MESSAGE = "PuzzleStart";

	public const string DISCUSS_PUZZLE_VIEW = "DiscussPuzzle";
	public const string ADD_COURSE_QUESTION_VIEW = "AddCourseQuestion";
	public const string SOLVE_COURSE_QUESTION_VIEW = "SolveCourseQuestion";
	public const string ONLINE_COURSE_TABLE_VIEW = "OnlineCourseTable";
	public const string ONLINE_COURSE_RECON_TABLE_VIEW = "OnlineCourseReconTable";
	public const string ONLINE_COACHING_HISTORY_VIEW = "OnlineCoachingHistoryView";
	public const string CREATE_PUZZLE_VIEW = "CreatePuzzle";

	public const string MULTIPLE_LOGIN = "MultipleLogin";

	public const string CHAT_GROUP_ID = "ChatGroupID";

	public const string OPEN_CREATE_WAR = "OpenCreateWar";
	public const string OPEN_WAR_ZONE = "OpenWarZone";
	public const string PUZZLE_POPUP = "PuzzlePopup";

	public const string CURRENT_TOURNAMENT = "CurrentTournament";
	public const string TOURNAMENT_LIST = "TournamentList";

	public const string COURSE_LIST_POPUP = "CourseListPopup";
	public const string COACHING_LIST_POPUP = "CoachingListPopup";
	public const string DISCUSS_COURSE_VIEW = "DiscussCourse";

	public const string OPEN_MONITOR_TABLES = "OpenMonitorTables";

	/// <summary>
	/// TOURNAMENT_ID is "tID", while BOARD_ID and PUZZLE_ID are spelled out in camel case, so each
	/// key has to be matched exactly as written here.
	/// </summary>
	public const string LINK_TYPE = "linkType";
	public const string BOARD_ID = "boardId";
	public const string PUZZLE_ID = "puzzleId";
	public const string TOURNAMENT_ID = "tID";

	// Local Variables:
	public const string AB_FEATURES = "ABFeatures";

	// User Preferences:
	public const string SOUND_STATE = "sound on/off";
	/// <summary>
	/// These preference keys contain spaces and a slash. They are used as given, so any rename
	/// changes the key itself, not just a label.
	/// </summary>
	public const string VIBRATION_STATE = "vibration on/off";
	public const string NOTIFICATION_STATE = "notification on/off";
	public const string OPPONENTS_VOLUME = "opponentVolume";

	public const string LOGGED_IN_USER = "loggedInUser";
	public const string CURRENT_INSTITUTION = "currentInstitution";

	public const string AVAILABLE_GAME_TYPE_VERSION = "availableGameTypeVersion";
	public const string AVAILABLE_GAME_TYPE_DATA = "availableGameTypeData";
	public const string ASKED_TOURNAMENT_UPDATES = "AskedTournamentUpdates";

	/// <summary>
	/// CURRENT_BOARD_ID, WATCH_BOARD_ID and COMPLETED_BOARD_ID are three separate keys, so one
	/// board id stored under each can exist side by side.
	/// </summary>
	public const string CURRENT_BOARD_ID = "currentBoardID";
	public const string WATCH_BOARD_ID = "watchBoardID";
	public const string COMPLETED_BOARD_ID = "completedBoardID";

	public const string REG_KEY = "RegKey";
	public const string HAS_REG_KEY_CHANGED = "HasRegKeyChanged";

	public const string SEASON_DETAILS_RECEIVED_TIME = "SeasonDetailsReceivedTime";
	public const string SEASON_ID = "SeasonID";

	public const string LEADERBOARD_RESPONSE = "LeaderboardResponse";
	public const string LEADERBOARD_RECEIVED_TIME = "LeaderboardReceivedTime";

	public const string CURRENT_SERVER = "CurrentServer";
	public const string PHOTO_CHANGE_TIME = "PhotoChangeTime";

	public const string IMAGE_CACHE_START_TIME = "ImageCacheStartTime";
	public const string PROFILE_PIC_CACHE_LIST = "ProfilePicCacheList";
	public const string GROUP_PIC_CACHE_LIST = "GroupPicCacheList";
	public const string ACADEMY_LOGO_CACHE_LIST = "AcademyLogoCacheList";
	public const string SIGNATURE_CACHE_LIST = "SignatureCacheList";
	public const string ORGANISER_CACHE_LIST = "OrganiserCacheList";
	public const string COACH_CACHE_LIST = "CoachCacheList";

	public const string TOURNAMENT_CATEGORY = "TournamentCategory";
	public const string WATCHED_WISHING_VIDEO = "WatchedWishingVideo";
	public const string TOURNAMENT_ACCEPTED_TERMS_AND_CONDITIONS = "TournamentTermsAndConditions";

	public const string OPEN_COACHES_PANEL = "OpenCoachesPanel";
	public const string OPEN_MEMBERS_PANEL = "OpenMembersPanel";

	public const string ASSIGNING_TASK_PANEL = "AssigningTaskPanel";
	public const string TASK_HISTORY_PANEL = "TaskHistoryPanel";
	public const string ENLARGED_BOARD = "EnlargedBoard";
	public const string LIVE_ANSWERS_PANEL = "LiveAnswersPanel";
	public const string GAME_ANALYSIS_QUESTION_PANEL = "GameAnalysisQuestionPanel";
	public const string CURRENT_COACHING_ID = "CurrentCoachingID";

	public const string NEW_VERSION_DOWNLOADED = "NewVersionDownloaded";

	//Constants
	public const string SUBSCRIPTION_GOLD = "Gold";
	/// <summary>
	/// The four subscription tiers are compared as exact strings, and their capitalisation is part
	/// of the value.
	/// </summary>
	public const string SUBSCRIPTION_SILVER = "Silver";
	public const string SUBSCRIPTION_BRONZE = "Bronze";
	public const string SUBSCRIPTION_FREE = "Free";

	public const string LOGIN = "Login";
	public const string FORGOT_PASSWORD = "Forgot Password";
	public const string REGISTER_NOW = "Create an Account";
	public const string EMAIL_ID = "Email ID";
	public const string MOBILE_NUMBER = "Mobile number";
	/// <summary>
	/// COMPUTER holds the text "Level", so the value shown or compared is "Level", not the member
	/// name.
	/// </summary>
	public const string COMPUTER = "Level";
	public const string ALL_TIME = "All Time";
	public const string CURRENT_SEASON = "Current Season";
	/// <summary>
	/// Fills the shared annotationSymbols list lazily from NAG, taking the middle field of each
	/// "code:symbol:description" entry. It returns the same list instance on every call, so
	/// anything a caller adds to or removes from it is seen by all later readers.
	/// </summary>
	public static List<string> AnnotationSymbols {
		get {
			// Building happens only while the list is empty. A populated list is returned as it
			// stands, and a list that a caller has emptied is refilled on the next read.
			if (annotationSymbols.Count == 0) {
				foreach (var SYMBOL in NAG) {
					// Index 1 is the text between the first and second colon. For example,
					// "$3:!!:Excellent Move" gives "!!". For "$0::No Annotation" it gives an empty
					// string.
					string symbol = SYMBOL.Split (':') [1];
					// The length test drops the empty symbol from "$0", so the 16 NAG entries
					// produce 15 symbols, in the same order as NAG.
					if (symbol != null && symbol.Length > 0) {
						annotationSymbols.Add (symbol);
					}
				}
			}
			// The list is not copied here, so callers receive the stored instance itself.
			return annotationSymbols;
		}
	}

	/// <summary>
	/// Being readonly only stops the field from being reassigned. The list itself can still be
	/// changed, and it starts with ALL_TIME first, then CURRENT_SEASON.
	/// </summary>
	public static readonly List<string> STATISTICS_DURATION_LIST = new List<string> (){ NameConstants.ALL_TIME, NameConstants.CURRENT_SEASON };

	/// <summary>
	/// Each entry has the form "$number:symbol:description", and every entry has at least two
	/// colons, so Split(':')[1] always has an index 1 to read. No symbol contains a colon, so the
	/// middle field is the whole symbol. The numbers are not contiguous: $7, $9, $11 and $12 are
	/// absent.
	/// </summary>
	public static readonly string[] NAG = { "$0::No Annotation", "$1:!:Good Move", "$2:?:Bad Move", "$3:!!:Excellent Move", "$4:??:Blunder", "$5:!?:Speculative Move",
		"$6:?!:Questionable Move", "$8:□:Only Move", "$10:=:Drawish", "$13:∞:Unclear", "$14:+=:White has a slight advantage",
		"$15:=+:Black has a slight advantage", "$16:+/-:White has a moderate advantage", "$17:-/+:Black has a moderate advantage",
		"$18:+-:White has a decisive advantage", "$19:-+:Black has a decisive advantage" };

	/// <summary>
	/// Static field initialisers run in the order they appear in the text, and the getter only runs
	/// after type initialisation. By then this list exists and NAG is filled, even though this
	/// field is declared after NAG.
	/// </summary>
	static List<string> annotationSymbols = new List<string> ();
}
