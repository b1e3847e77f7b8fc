/// <summary>
/// Holds the fixed texts shown to users, such as headers, error messages, confirmations and
/// empty-list notes, along with two vacation durations in seconds. Texts that need values filled in
/// at runtime carry the literal tokens "&lt;0&gt;" and "&lt;1&gt;". Most messages are built by
/// joining REPLACE_0 or REPLACE_1 into const concatenations, which the compiler merges into one
/// literal, so the tokens stay inside the finished text. A few messages type "&lt;0&gt;" directly,
/// and one uses a separate "$1" token. MINIMUM_PASSWORD_LENGTH_ERROR and PASSWORD_RULES are static
/// readonly fields, not consts, so they are set when the type is initialised rather than copied
/// into callers.
/// </summary>
public class UserMessageConstants
{
	// Replacings
	public const string REPLACE_0 = "<0>";
	/// <summary>
	/// REPLACE_1 marks a second slot, distinct from REPLACE_0. Messages that use both tokens need
	/// two different values put in.
	/// </summary>
	public const string REPLACE_1 = "<1>";

	// Headers
	public const string REGISTRATION_ERROR = "Registration Error";
	public const string PASSWORD_MISMATCH = "Password Mismatch";
	public const string ACCEPT_TERMS_AND_CONDITIONS_ERROR = "Please Read and Accept the\nTerms & Conditions."; 
	public const string SOCIAL_REG_HEADER = "New Account";
	/// <summary>
	/// This compiles to "Do you want to register a new account with '&lt;0&gt;'?", with the quotes
	/// kept around the token.
	/// </summary>
	public const string SOCIAL_REG_MESSAGE = "Do you want to register a new account with '" + REPLACE_0 + "'?";
	public const string LOGIN_ERROR = "Login Error";
    /// <summary>
    /// This joins a number into a string, so it cannot be a const. It is built once at type
    /// initialisation and reads "Password must contain at least 6 characters". Because the 6 is
    /// written into the text, changing the length requires editing this line.
    /// </summary>
    public static readonly string MINIMUM_PASSWORD_LENGTH_ERROR = "Password must contain at least "+6+" characters";
	/// <summary>
	/// The \n breaks split the rule into three display lines, and the listed special characters are
	/// separated by spaces.
	/// </summary>
	public static readonly string PASSWORD_RULES = "Password must only contain either Alphanumeric\nand/or any of these Special Characters\n @ $ ! % * ? & # - + . < > [ ] { } ( ) ~ ^_ = ; : ,";
    public const string IMPROPER_PASSWORD = "Please enter a proper password.";
    public const string EMAIL_ALREADY_EXISTS = "Email Address already exists";
	public const string MOBILE_ALREADY_EXISTS = "Mobile Number already exists";

	public const string EMAIL_DOESNT_EXIST = "Email Address does not exist";
	public const string MOBILE_DOESNT_EXIST = "Mobile Number does not exist";
	public const string WRONG_PASSWORD = "Incorrect Password.";
	/// <summary>
	/// WRONG_PASSWORD and ENTER_RIGHT_PASSWORD are distinct texts. Code that checks for a
	/// particular message must compare against the right one.
	/// </summary>
	public const string ENTER_RIGHT_PASSWORD = "Please enter a valid Current Password.";
	public const string PASSWORD_CHANGE_SUCCESS = "Password changed successfully !!";

	public const string EMPTY_NAME = "Please enter Player's name";
	public const string EMPTY_GENDER = "Please select the gender";
	public const string INVALID_DOB = "Please enter a valid Date of Birth";
	public const string INVALID_DATE = "Please enter a valid Date";
	public const string FUTURE_DATE = "You cannot select a future date";
	public const string EMPTY_DOB = "Date of Birth cannot be left empty";
	public const string INVALID_EMAIL = "Please enter a valid Email Address";
	public const string INVALID_MOBILE = "Please enter a valid Mobile Number";
	public const string INVALID_EMAIL_MOBILE = "Please enter a valid\nEmail Address or Mobile Number";
	public const string SAME_MOBILE_NUMBER = "Same mobile number in both the fields. Please provide different numbers.";
	public const string ENTER_YOUR_NAME = "Please enter your name";

	public const string ENTER_SUPPORT_SUBJECT = "Please enter a Subject for the Support.";
	public const string ENTER_SUPPORT_DESCRIPTION = "Please enter a Description for the Support.";

	/// <summary>
	/// This becomes "User '&lt;0&gt;' has been added successfully to '&lt;1&gt;'.", where &lt;0&gt;
	/// takes the user's name and &lt;1&gt; takes the target's name, in that order.
	/// </summary>
	public const string USER_ADD_MESSAGE = "User '" + REPLACE_0 + "' has been added successfully to '" + REPLACE_1 + "'.";
	public const string ADD_COACH_CONFIRM_MESSAGE = "Do you want to add '" + REPLACE_0 + "' as a Coach?";
	public const string USER_ALREADY_EXISTS = "User '" + REPLACE_0 + "' is already a member of '" + REPLACE_1 + "'";
	public const string DRAW_HEADER = "Draw";
	/// <summary>
	/// DRAW_REQUEST_MESSAGE, RESIGN_REQUEST_MESSAGE and ARE_YOU_SURE hold the same text but are
	/// separate constants. Editing one leaves the others unchanged.
	/// </summary>
	public const string DRAW_REQUEST_MESSAGE = "Are you sure?";
	public const string DRAW_RESPONSE_MESSAGE = "Your opponent is offering a Draw.\nWould you like to accept it?";
	public const string DRAW_REJECT_MESSAGE = "Your opponent rejected the draw offer.";
	public const string DRAW_SUGGESTION_MESSAGE = "Let's offer Draw";

	public const string RESIGN_HEADER = "Resign";
	public const string RESIGN_REQUEST_MESSAGE = "Are you sure?";
	public const string RESIGN_SUGGESTION_MESSAGE = "Let's Resign";

	public const string VACATION_HEADER = "On Vacation";
	public const string VACATION_MESSAGE = "Select your vacation duration";
	public const string VACATION_1_NAME = "7 Days";
	/// <summary>
	/// The value is in seconds: 7 days × 86400 seconds per day = 604800, which matches the "7 Days"
	/// label above it.
	/// </summary>
	public const long VACATION_1_VALUE = 604800;
	public const string VACATION_2_NAME = "15 Days";
	/// <summary>
	/// 15 days × 86400 seconds per day = 1296000, which matches the "15 Days" label. Each name and
	/// value pair must be changed together.
	/// </summary>
	public const long VACATION_2_VALUE = 1296000;

	public const string MY_TEAM_NAME = "My Team";
	public const string OPPONENTS_TEAM_NAME = "Opponents";
	public const string TEAM = "Team";

	public const string ERROR = "Error";
	public const string SUCCESS = "Success";
	public const string FAILURE = "Failure";
	public const string CONFIRM = "Confirm?";
	public const string ARE_YOU_SURE = "Are you sure?";

	public const string FORGOT_PASSWORD_SUCCESS = "A temporary password has been sent to\n'" + REPLACE_0 + "'";
	/// <summary>
	/// This message starts with the token, so it compiles to "&lt;0&gt; doesn't exist!!".
	/// </summary>
	public const string FORGOT_PASSWORD_ERROR = REPLACE_0 + " doesn't exist!!";

	public const string CHECK_SPAM_FOLDER_MESSAGE = "Please check the 'Spam' folder if you do not see it in the mail box.";

	public const string EXIT_GROUP_MESSAGE = "Exit from '" + REPLACE_0 + "'?";
	/// <summary>
	/// REMOVE_USER_MESSAGE and USER_ALREADY_EXISTS put the user in &lt;0&gt; and the group in
	/// &lt;1&gt;, while EXIT_GROUP_MESSAGE uses only &lt;0&gt;.
	/// </summary>
	public const string REMOVE_USER_MESSAGE = "Remove '" + REPLACE_0 + "' from '" + REPLACE_1 + "'?";
	public const string MAKE_ADMIN_MESSAGE = "Make '" + REPLACE_0 + "' as a group admin?";
	public const string DEMOTE_ADMIN_MESSAGE = "Demote '" + REPLACE_0 + "' from the admin rights?";

	public const string RESIGN_AND_GO_BACK_MESSAGE = "Resign and go to Lobby.\nAre you sure?";
	public const string TO_LOBBY_ERROR_MESSAGE = "You cannot leave the running game.";
	public const string TO_LOBBY_ERROR_BUTTON = "Suggest Resignation";

	public const string EXIT_HEADER = "Exit Game";
	public const string LOGOUT_HEADER = "Logout";

	/// <summary>
	/// The header and the message below it both carry &lt;0&gt;, so the same variation name is
	/// needed in each.
	/// </summary>
	public const string VARIATION_DELETE_HEADER = "Delete '" + REPLACE_0 + "'";
	public const string VARIATION_DELETE_MESSAGE = "Are you sure you want to delete the variation '" + REPLACE_0 + "'?\nYou cannot retrieve it.";

	public const string UNSAVED_VARIATION_HEADER = "Unsaved Variation";
	/// <summary>
	/// This two-part concatenation compiles into one literal: "Variation '&lt;0&gt;' is not
	/// saved.\nPlease save it before editing Variation '&lt;1&gt;'.", where &lt;0&gt; is the
	/// unsaved variation and &lt;1&gt; is the one being opened.
	/// </summary>
	public const string UNSAVED_VARIATION_MESSAGE = "Variation '" + REPLACE_0 + "' is not saved.\n" +
	                                                       "Please save it before editing Variation '" + REPLACE_1 + "'.";

	// Puzzle
	public const string PUZZLE_CREATE_ERROR = "Improper Puzzle";
	public const string PUZZLE_INITIAL_BOARD = "The Puzzle should not be the Initial Board Setup. Please create a proper puzzle to continue.";
	public const string PUZZLE_EMPTY_BOARD = "Please create a puzzle to continue.";
	public const string PUZZLE_NO_KING = "A Puzzle should contain\na " + REPLACE_0 + " King";
	public const string PUZZLE_MORE_KINGS = "A Puzzle should contain\nonly One " + REPLACE_0 + " King";
	/// <summary>
	/// The pawn limit of 8 is written into the text, while the rook, knight, bishop and queen
	/// messages give no number.
	/// </summary>
	public const string PUZZLE_MORE_PAWNS = REPLACE_0 + " has more than 8 pawns";
	public const string PUZZLE_MORE_ROOKS = REPLACE_0 + " has more Rooks than possible";
	public const string PUZZLE_MORE_KNIGHTS = REPLACE_0 + " has more Knights than possible";
	public const string PUZZLE_MORE_BISHOPS = REPLACE_0 + " has more Bishops than possible";
	public const string PUZZLE_MORE_QUEENS = REPLACE_0 + " has more Queens than possible";
	public const string PUZZLE_INSUFFICIENT_PIECES = "Insufficient pieces to end the game";
	public const string PUZZLE_NO_MOVE = REPLACE_0 + " cannot move any pawn";
	public const string PUZZLE_HAS_CHECK = REPLACE_0 + " King is already under attack";
	/// <summary>
	/// &lt;0&gt; takes a rank description, so the result reads "Pawns cannot be placed in &lt;0&gt;
	/// Rank".
	/// </summary>
	public const string PUZZLE_PAWN_IN_EDGE = "Pawns cannot be placed in " + REPLACE_0 + " Rank";
	/// <summary>
	/// These concatenations across lines fold into one const string with a single \n between the
	/// two sentences.
	/// </summary>
	public const string PUZZLE_GO_BACK_CONFIRM_MESSAGE = "You will lose all the variations.\n" +
                                                                "Are you sure you want to go back?";
	public const string PUZZLE_UNSAVED_WARNING_MESSAGE = "You will lose all the unsaved variations.\n" +
                                                                "Are you sure you want to go back?";
	public const string PUZZLE_SUBMIT_SUCCESS_MESSAGE = "Your solutions submitted successfully.\n" +
                                                                "Check other answers and discuss over it.";
	public const string PUZZLE_START_DISCUSSION_CONFIRM = "Others' non submitted variations may be deleted.\nDo you want to Continue?";
	public const string PUZZLE_END_DISCUSSION_CONFIRM = "End Discussion?";
	public const string PUZZLE_DISCUSSION_END_HEADER = "End of Discussion";
	public const string PUZZLE_DISCUSSION_END_MESSAGE = REPLACE_0 + " has ended this discussion.\nThank you for your participation.";
	/// <summary>
	/// The text stops straight after the token with no unit or full stop, so whatever fills
	/// &lt;0&gt; has to finish the sentence.
	/// </summary>
	public const string PUZZLE_INVALID_SOLUTION_MORE_MOVES = "A solution should not contain more than " + REPLACE_0;
	/// <summary>
	/// The token is followed by "'s move.", so &lt;0&gt; must be a side or player name that reads
	/// correctly in the possessive.
	/// </summary>
	public const string PUZZLE_INVALID_SOLUTION_WRONG_END = "A solution should end with " + REPLACE_0 + "'s move.";
	public const string PUZZLE_INVALID_SOLUTION_NO_MATE_END = "A solution should end with a Checkmate";
	public const string PUZZLE_INVALID_SOLUTION_MATE_END = "A solution should not end with a Checkmate";
	public const string PUZZLE_INVALID_SOLUTION_NO_WIN_END = "A solution should end with a WINNING position for " + REPLACE_0;
	public const string PUZZLE_INVALID_SOLUTION_NO_LOSE_END = "A solution should end with a LOSING position for " + REPLACE_0;
	public const string PUZZLE_EMPTY_SOLUTIONS_HEADER = "No Solutions";
	public const string PUZZLE_EMPTY_SOLUTIONS_MESSAGE = "Please provide solution for the puzzle";
	public const string PUZZLE_INCOMPLETE_VARIATION = "The variation '" + REPLACE_0 + "' is incomplete. Please Complete it before submitting.";
	/// <summary>
	/// This begins with \n, so it can be appended after another message and start on a fresh line.
	/// </summary>
	public const string CORRECT_VARIATION_MESSAGE = "\nPlease either DELETE " + REPLACE_0 + " or CORRECT it.";
	public const string PUZZLE_HINT_PLACE_HOLDER = "Give additional information about the puzzle...";
	public const string ONLINE_COACHING_PLACE_HOLDER = "Enter the Current Coaching Topic...";
	public const string COURSE_QUESTION_PLACE_HOLDER = "Enter Course Question...";

	// Default sort List Names
	public const string MY_RANDOM_TEAM = "Random\nMy Team";
	/// <summary>
	/// The \n puts each list name on two display lines.
	/// </summary>
	public const string RANDOM_OPPONENT = "Random\nOpponent";

	public const string SELECT_OPPONENTS = "Select\nOpponents";

	public const string MAKE_GROUP_ADMIN = "Make Group Admin";
	public const string DEMOTE_FROM_ADMIN = "Demote from Admin";

	/// <summary>
	/// COLOR_CHANGE_WITH_RATED_HEADER and COLOR_CHANGE_WITH_RATED_MESSAGE form a pair, as do
	/// UNRATED_HEADER and RATING_CHANGE_VS_COMP_MESSAGE.
	/// </summary>
	public const string COLOR_CHANGE_WITH_RATED_HEADER = "Rated Game";
	public const string COLOR_CHANGE_WITH_RATED_MESSAGE = "You cannot choose your own color with a Rated Game.";

	public const string UNRATED_HEADER = "Unrated Game";
	public const string RATING_CHANGE_VS_COMP_MESSAGE = "You cannot play a rated game against Computer.";

	// Tournament
	public const string MY_GROUPS = "My Groups";
	public const string GAME_SEASON = "Game Season";
	public const string GAME_TYPE = "Game Type";
	public const string MIN_RATING = "Minimum Rating";
	public const string MAX_RATING = "Maximum Rating";
	public const string NO_LIMIT = "No Limit";

	// Puzzle Filter
	public const string DIFFICULTY_LEVEL = "Difficulty Level";
	public const string PUZZLE_RESULT = "Puzzle Result";
	public const string QUESTION_TYPE = "Question Type";

	// Game War
	public const string WAR_CHALLENGE_MESSAGE = "<Challenged a War>";
	/// <summary>
	/// WAR_CHALLENGE_MESSAGE above is written with angle brackets but is not one of the
	/// &lt;0&gt;/&lt;1&gt; tokens. It is a fixed piece of text.
	/// </summary>
	public const string CHOOSE_MY_TEAM_HEADER = "Choose My Team";
	public const string CHOOSE_OPPONENT_HEADER = "Choose Opponents";
	public const string WAR_JOINED_SUCCESSFULLY_MESSAGE = "You will be notified when the war begins";
	public const string WAR_JOIN_FAILURE_MESSAGE = "Sorry!!\nYou failed to join the war.";
	public const string WAR_STARTED_HEADER = "A War has begun";
	public const string WAR_STARTED_MESSAGE = "Check War Zone to Battle your War";
	public const string WAR_CREATED_HEADER = "War Created";
	public const string WAR_CREATED_MESSAGE = "You can check the status either in";
	public const string WAR_ZONE_BUTTON_TEXT = "War Zone";
	public const string CHATS_BUTTON_TEXT = "Chats";
	public const string CANCEL_WAR_ERROR_MESSAGE = "Could not cancel the war";
	public const string WITHDRAW_WAR_ERROR_MESSAGE = "Could not withdraw from the war";
	public const string CANCEL_WAR_MESSAGE = "Do you want to cancel this war request?";
	public const string WITHDRAW_WAR_MESSAGE = "Do you want to withdraw from this war?";



	// MOVE HISTORY VIEW
	public const string WON = "Won";
	public const string LOST = "Lost";
	public const string DRAW = "Draw";
	public const string FORFEIT = "Forfeit";

	// Reasons
	public const string BY_TIMEOUT = " by Time";
	/// <summary>
	/// Each reason begins with a space, so appending it to a result word joins cleanly. For
	/// example, WON + BY_CHECKMATE gives "Won by Checkmate".
	/// </summary>
	public const string BY_RESIGN = " by Resignation";
	public const string BY_CHECKMATE = " by Checkmate";
	public const string BY_AGREED = " by Agreement";
	public const string BY_STALEMATE = " by Stalemate";
	public const string BY_INSUFFICIENT_PIECES = " by Insufficient Pieces";
	public const string BY_THREEFOLD_REPETITION = " by Threefold Repetition";
	/// <summary>
	/// The "50" is fixed text, not a token.
	/// </summary>
	public const string BY_FIFTY_MOVE_RULE = " by 50 Move Rule";
	public const string BY_ARBITER_CALL = " by Arbiter Call";

	// Puzzle List Views
	public const string EMPTY_MY_PUZZLE_LIST_MESSAGE = "You did not pick or start any puzzle.\nTry posting a puzzle of your own.";
	public const string EMPTY_PUZZLE_REQUEST_MESSAGE = "No puzzle requests.\nTry posting a puzzle of your own.";
	/// <summary>
	/// "$1" is a different token from "&lt;0&gt;" and "&lt;1&gt;". Here it appears only in
	/// EMPTY_OTHERS_COMPLETED_WARS_MESSAGE, placed just before the closing full stop.
	/// </summary>
	public const string EMPTY_MESSAGE_REPLACER_1 = "$1";

	// War List View
	public const string EMPTY_MY_WARS_LIST_MESSAGE = "No Running Wars.\nTry creating a war.";
	public const string EMPTY_COMPLETED_WARS_MESSAGE = "You did not complete any wars.\nTry creating a war.";
	public const string EMPTY_WAR_REQUEST_MESSAGE = "You do not have any war requests.\nTry creating a war.";
	public const string EMPTY_LIVE_WARS_MESSAGE = "No wars running in your group.\nTry creating a war.";
	public const string EMPTY_UPLOAD_WARS_MESSAGE = "You have not uploaded any wars.\nTry uploading from PGN.";
	public const string EMPTY_TASK_ASSIGN_MESSAGE = "There are no questions to Assign.\nPlease select other file.";
	/// <summary>
	/// This compiles to "The selected user has not played any war$1.", so the "$1" slot sits
	/// directly against "war" with no space.
	/// </summary>
	public const string EMPTY_OTHERS_COMPLETED_WARS_MESSAGE = "The selected user has not played any war"+EMPTY_MESSAGE_REPLACER_1+".";
	/// <summary>
	/// These coaching messages write "&lt;0&gt;" as a literal rather than using REPLACE_0. The text
	/// is the same, but a change to REPLACE_0 would not reach them.
	/// </summary>
	public const string EMPTY_COACH_COACHING_MESSAGE = "You have not created any Online Coaching Session between the dates from <0>.\n\nCreate a session.";
	public const string EMPTY_STUDENT_COACHING_MESSAGE = "You are not part of any scheduled Online Coaching Session between the dates from <0>.";
	public const string EMPTY_COACH_COMPLETED_COACHING_MESSAGE = "You have not Completed any Online Coaching Session between the dates from <0>.\n\nCreate a session.";
	public const string EMPTY_STUDENT_COMPLETED_COACHING_MESSAGE = "You are not part of any Online Coaching Session between the dates from <0>.";

	public const string EXPIRED_WAR_HEADER = "War Expired";
	public const string EXPIRED_WAR_MESSAGE = "Oops! The War has been expired.";
	public const string COMING_SOON = "Coming Soon !!";

	public const string PHOTO_CHANGED_INFO_HEADER = "Photo Validation";
	public const string PHOTO_CHANGED_INFO_MESSAGE = "Your photo will be validated and will be visible to all within 24hrs.";
	/// <summary>
	/// &lt;0&gt; takes a duration phrase, so the first sentence reads "You cannot change your photo
	/// for &lt;0&gt;.", followed by a second line with contact details.
	/// </summary>
	public const string PHOTO_CHANGE_COOLDOWN_MESSAGE = "You cannot change your photo for <0>.\nContact your Coach or write us at support@boardacademy.example for more information.";
	public const string EMPTY_TASK_HISTORY_STUDENT_MESSAGE = "Your coach has not assigned any questions. Please wait till your coach assigns.";
	public const string EMPTY_TASK_HISTORY_STUDENT_END_SESSION_MESSAGE = "Your coach did not assign any question in this session.";
	public const string EMPTY_TASK_HISTORY_CONTROLLING_COACH_MESSAGE = "You have not assigned any questions. Please assign some questions to see the history.";
	/// <summary>
	/// REPLACE_0 appears twice here, and both spots take the same coach name.
	/// </summary>
	public const string EMPTY_TASK_HISTORY_NON_CONTROLLING_COACH_MESSAGE = "The coach " + REPLACE_0 + " has not assigned any questions yet. You can either request " + REPLACE_0 + " or take control to assign by yourself.";
	public const string EMPTY_TASK_HISTORY_COACH_END_SESSION_MESSAGE = "No questions were assigned in this session.";

	// online virtual coaching
	public const string PERMIT_PLAYER_TO_WASHROOM = "Yes, you can go!";
	public const string DENY_PLAYER_TO_WASHROOM = "NO, you can't go now!";
	public const string WASHROOM_INFORMATION_MESSAGE = "Your opponent went to washroom with our permission.";

	//Category Player List View
	public const string NO_PLAYERS_ADDED_IN_THIS_CATEGORY = "No Players are added in the Category : "+REPLACE_0;
	/// <summary>
	/// The colon and space come before the token, so the result ends with "Round : &lt;0&gt;".
	/// </summary>
	public const string NO_PLAYERS_EXCLUDED_IN_THIS_ROUND = "No Players are Excluded for the Round : "+REPLACE_0;
	public const string EVERYONE_PLAYED_IN_THIS_ROUND = "Everyone played in the selected Round(s)";

	//Berserk Mode
	public const string BERSERK_HEADER = "Berserk Mode";
	/// <summary>
	/// The header above and this confirmation make up the Berserk prompt. Neither contains a token.
	/// </summary>
	public const string BERSERK_CONFIRMATION = "Are You Sure You Want To Go Berserk?";

}
