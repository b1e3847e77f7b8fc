/*
 * Collects the numeric codes shared with the server and used to pick UI lists: enums and int
 * constants. Many members are aliases that share a number with another member. Several enums start
 * at 1 or have explicit values, so each number is fixed and must not move when members are added
 * or reordered.
 */
using System.Collections.Generic;

namespace Messages {
	public static class MessageDataConstants {
		public const int MAX_4_V_4_COUNT = 4;

		public static List<string> ArbiterTypeList = new List<string> { "Chief Arbiter", "Deputy Chief Arbiter", "Arbiter" };

		public enum ArbiterCallAutoReplyType {
			CallingPlayer = 1,
			OpponentPlayer = 2
		}

		public enum ArbiterCallType {
			None,
			CallRequest,
			OnGoingCall,
			CallHistory
		}

		public enum ArbiterMessageDisplayType {
			Chat,
			Popup,
			OnTheBoard
		}

		public enum CategoryGender {
			Female = 1,
			Male = 2
		}

		public enum CategoryType {
			Age,
			Fide,
			Open
		}

		/// <summary>
		/// GameStart and GameLink are both 9. SingleChatType counts SimpleChat 1 to UserRemove 5,
		/// then ChangeGroupIcon 7, ChangeGroupName 8 and GameLink 9.
		/// </summary>
		public static class ChatType {
			public const int GameStart = 9;
			public const int GameLink = (int)SingleChatType.GameLink;
		}

		public enum ConditionType {
			EqualToOrHigherThan,
			LowerThanEqualTo,
			EitherCanPlay
		}

		/// <summary>
		/// None is -1 and Theory is 0, so Theory to OpeningDrill run from 0 to 14. Each alias below
		/// reuses one of those numbers; for example, MCQ and Reading are 0 and Position is 13. A
		/// switch may name only one member per number, or it does not compile.
		/// </summary>
		public enum CourseQuestionType {
			None = -1,
			Theory,
			Video,
			YesNo,
			MultipleChoice,
			WriteNotation,
			MarkOnBoard,
			IdentifyChessmen,
			RelativeValueOfChessmen,
			MoveSingleSide,
			IdentifyBoardAfterMoves,
			Puzzle,
			Game,
			Evaluation,
			PlayerDiscussionGames,
			OpeningDrill,
			Reading = Theory,
			Explore = Theory,
			Quiz = Theory,
			Watch = Theory,
			MCQ = Theory,
			Videos = Video,
			ExplanatoryAlgo = Video,
			FullScreenVideoEquestrian = Video,
			Identification = IdentifyChessmen,
			IdentifyPiece = IdentifyChessmen,
			Identify_Chesman = IdentifyChessmen,
			IdentifyChessmentTrainer = IdentifyChessmen,
			Exchange = MoveSingleSide,
			VideoQuestion = MoveSingleSide,
			EndGame = MoveSingleSide,
			Replay = IdentifyBoardAfterMoves,
			BestMove = Puzzle,
			FreeStyle = Game,
			Position = PlayerDiscussionGames
		}

		public enum DBFileType {
			Folder,
			File,
			CourseQuestion,
			LoadForCoaching,
			Question = CourseQuestion
		}

		/// <summary>
		/// GameOver is 5, the value of GameLinkStatus.Completed.
		/// </summary>
		public enum GAME_LINK_STATUS {
			GameOver = (int)GameLinkStatus.Completed
		}

		public enum GameChatType {
			SimpleChat,
			CustomChat,
			Suggestion,
			MoveDisplay,
			Draw,
			DrawAccept,
			Resign,
			Available,
			OnVacation
		}

		public enum GameEndStatus {
			Draw = 2
		}

		/// <summary>
		/// Open is 1 and the rest follow, so Completed is 5 and PlayerWithdraw is 6. HasPartner
		/// equals Registering (2) and Accepted equals RegClosed (3).
		/// </summary>
		public enum GameLinkStatus {
			Open = 1,
			Registering,
			RegClosed,
			GameStarted,
			Completed,
			PlayerWithdraw,
			HasPartner = Registering,
			Accepted = RegClosed
		}

		public enum GameQuestionResult {
			Checkmate = 2,
			NotCheckmate = 3
		}

		/// <summary>
		/// Learn is 10, Practice 11 and Analyze 12, and Assess is also 10. PuzzleCompletionStatus,
		/// PuzzleResult and QuestionResult take their numbers from here.
		/// </summary>
		public enum GameQuestionType {
			Learn = 10,
			Practice,
			Analyze,
			Assess = Learn
		}

		public enum GameSubVariation {
			Bullet = 1,
			Blitz,
			Rapid,
			Classic,
			DailyChess,
			WARZONE,
			BULLET = Bullet,
			BLITZ = Blitz,
			RAPID = Rapid,
			CLASSICAL = Classic,
			BlitzChess = Blitz,
			RapidChess = Rapid,
			StandardChess = Classic
		}

		/// <summary>
		/// FOUR_ON_FOUR equals TeamVsTeam, which is 4.
		/// </summary>
		public enum GameType {
			OneVsOne = 1,
			OneVsTeam,
			TeamVsOne,
			TeamVsTeam,
			RunOffGame,
			ONE_VS_ONE = OneVsOne,
			FOUR_ON_FOUR = TeamVsTeam
		}

		public enum GameVariation {
			Standard = 1,
			Chess960,
			CUSTOM_POSITION
		}

		public enum HomeworkDataDiffType {
			Daily,
			Weekly,
			Monthly,
			Quarterly,
			Yearly
		}

		public enum JoinStatus {
			PlayerJoinedA = 1,
			PlayerJoinedTeamB
		}

		public enum LoginStatus {
			Success,
			LoginIdNotExist,
			IncorrectPassword,
			LoginIdAlreadyExists
		}

		/// <summary>
		/// Members take 0 to 19 by position, so inserting one shifts every later value.
		/// </summary>
		public enum MenuList {
			Profile,
			MyAcademy,
			Academies,
			Tutorial,
			Settings,
			RateUs,
			Support,
			Logout,
			GoPremium,
			ArbiterList,
			AddExcludePlayers,
			Pairing,
			AnnouceResults,
			TournamentSetup,
			WatchAll,
			MyWars,
			Leaderboard,
			Members,
			Statistics,
			AppInfo
		}

		/// <summary>
		/// Both names are 0.
		/// </summary>
		public enum PairingColourType {
			Normal,
			AlwaysSameColour = Normal
		}

		/// <summary>
		/// The values are explicit: Team1Wins is 2, Draw 4, BothForfeitWin 6 and BothForfeitLoss 7.
		/// </summary>
		public enum PairingLinkStatus {
			NotStarted,
			Running,
			Team1Wins,
			Draw = 4,
			BothForfeitWin = 6,
			BothForfeitLoss
		}

		public enum PlayerPuzzleStatus {
			NotPicked = 1,
			Picked,
			Submitted
		}

		public static class PopupSlidingDirection {
			public const int Left = 1;
			public const int Right = 2;
		}

		public enum PuzzleChatType {
			SimpleChat = 2,
			Variation
		}

		/// <summary>
		/// WhiteToPlay is 10 and BlackToPlay is 12, taken from Learn and Analyze.
		/// </summary>
		public enum PuzzleCompletionStatus {
			WhiteToPlay = (int)GameQuestionType.Learn,
			BlackToPlay = (int)GameQuestionType.Analyze
		}

		public enum PuzzleListType {
			MyPuzzles,
			PuzzleRequests
		}

		public static class PuzzleResult {
			public const int GameLearn = (int)GameQuestionType.Learn;
		}

		public enum PuzzleStatus {
			Open = 1,
			Solving,
			Solved,
			Discussion,
			Completed = Discussion
		}

		public enum PuzzleVariationSubmitType {
			Save = 1,
			Submit
		}

		public enum QuestionResult {
			BlackWinGameLearn = (int)GameQuestionType.Learn
		}

		public enum ResultScoreType {
			HalfOne,
			TwoZero
		}

		public enum SingleChatType {
			SimpleChat = 1,
			GroupCreated,
			UserAdd,
			UserLeft,
			UserRemove,
			ChangeGroupIcon = 7,
			ChangeGroupName,
			GameLink,
			GameLinkStatusChange
		}

		public enum TournamentPairingType {
			Swiss = 2,
			RoundRobin
		}

		/// <summary>
		/// Team and TeamChampionship both equal TEAM (1), and TeamSwiss is 2.
		/// </summary>
		public enum TournamentType {
			Normal,
			TEAM,
			TeamSwiss,
			Team = TEAM,
			TeamChampionship = TEAM
		}

		public enum TournamentUserType {
			EvteFenUser = 1
		}

		public enum UpdateProfileResponse {
			Success,
			EmailExists,
			MobileNumberExists,
			InvalidDOB
		}

		public enum VideoCallPlace {
			EveryWhere,
			CoachingSession,
			MemberInTourneyGame,
			NonTourneyGame,
			OrganiserTSearch,
			PlayerTSearch,
			TournamentWatch,
			TourneyGameWithOrg
		}

		public enum WarsListType {
			WarRequests,
			MyRunningWars,
			OtherRunningWars,
			MyWarsHistory,
			OthersCompletedWars,
			UploadedWars
		}

		public enum WinTeam {
			None,
			TeamA,
			TeamB,
			Draw
		}

		/// <summary>
		/// Numbered 0 to 9 by position. None is 0, which is also the value of an unset field.
		/// </summary>
		public enum WinType {
			None,
			Checkmate,
			Resign,
			Timeout,
			Stalemate,
			Agreed,
			ThreefoldRepetition,
			FiftyMoveRule,
			InsufficientPiece,
			ArbiterCall
		}
	}
}
