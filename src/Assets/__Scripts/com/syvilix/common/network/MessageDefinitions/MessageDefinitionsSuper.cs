/*
 * Base classes for the concrete message types. Each one adds shared properties to BaseMessage and
 * passes its four constructor arguments unchanged to the BaseMessage constructor. BaseGameLink,
 * BaseGameMessage, BaseGameTemplate and BasePlayer give every parameter a default (player -1, type
 * 1, message id 0), so they can be built with no arguments. The arrow, discussion chat, variation,
 * question, list item, squares and solve-player bases take four required arguments, so every
 * subclass must pass its own message id. BaseSolvePlayer extends BasePlayer, so solve records also
 * carry every player field.
 */
using System.Collections.Generic;

namespace Messages
{
	/// <summary>
	/// An arrow's squares travel as a single squareNames string, and its color as a single string
	/// too.
	/// </summary>
	public class BaseArrow:BaseMessage{
		public string squareNames {get;set;}
		public string arrowColor {get;set;}
		public BaseArrow(long playerId, int appNo, string sessionId, int messageId) : base(playerId, appNo, sessionId, messageId) {}
	}
	/// <summary>
	/// CourseChat builds on this class. SingleChat in the chat messages declares similar reply
	/// fields of its own rather than inheriting them.
	/// </summary>
	public class BaseDiscussionChat:BaseMessage{
		public long sourceID {get;set;}
		public long chatId {get;set;}
		public int chatType {get;set;}
		public string chatMessage {get;set;}
		public string replyPlayerName {get;set;}
		public string replyText {get;set;}
		public long replyChatId {get;set;}
		public BaseDiscussionChat(long playerId, int appNo, string sessionId, int messageId) : base(playerId, appNo, sessionId, messageId) {}
	}
	/// <summary>
	/// computerLevel is declared here and again on the nested BaseGameTemplate, so the two are
	/// separate values. Groups appear twice, as selectedGroupNames strings and as selectedGroupList
	/// ids.
	/// </summary>
	public class BaseGameLink:BaseMessage{
		public long gameLinkId {get;set;}
		public string description {get;set;}
		public List<BasePlayer> teamAPlayers {get;set;}
		public List<BasePlayer> teamBPlayers {get;set;}
		public string currentFen {get;set;}
		public int linkStatus {get;set;}
		public int joinStatus {get;set;}
		public BaseGameTemplate gameTemplate {get;set;}
		public int institutionId {get;set;}
		public bool isRated {get;set;}
		public long expiryTime {get;set;}
		public long runningBoardId {get;set;}
		public int winTeam {get;set;}
		public int winType {get;set;}
		public long completedTime {get;set;}
		public List<string> selectedGroupNames {get;set;}
		public List<long> selectedGroupList {get;set;}
		public int computerLevel {get;set;}
		public BaseGameLink(long playerId = -1, int messageType = 1, string sessionId = "", int messageId = 0) : base(playerId, messageType, sessionId, messageId) {}
	}
	public class BaseGameMessage:BaseMessage{
		public long boardId {get;set;}
		public BaseGameMessage(long playerId = -1, int messageType = 1, string sessionId = "", int messageId = 0) : base(playerId, messageType, sessionId, messageId) {}
	}
	public class BaseGameTemplate:BaseMessage{
		public int gameType {get;set;}
		public string name {get;set;}
		public long duration {get;set;}
		public long incrementTime {get;set;}
		public bool isMoveTimeConsidered {get;set;}
		public int computerLevel {get;set;}
		public int gameVariation {get;set;}
		public int gameSubVariation {get;set;}
		public string initialFen {get;set;}
		public long walkoverTime {get;set;}
		public BaseGameTemplate(long playerId = -1, int messageType = 1, string sessionId = "", int messageId = 0) : base(playerId, messageType, sessionId, messageId) {}
	}
	/// <summary>
	/// PlayerChat, PlayerCourse and DashboardPlayerCourse all derive from this class. A property
	/// added here therefore appears in every player record of the chat and course messages.
	/// </summary>
	public class BasePlayer:BaseMessage{
		public string name {get;set;}
		public int rating {get;set;}
		public long fbId {get;set;}
		public bool isCoach {get;set;}
		public int profilePicType {get;set;}
		public List<int> institutionIdList {get;set;}
		public int packageType {get;set;}
		public List<int> fide {get;set;}
		public int birthYear {get;set;}
		public string gender {get;set;}
		public BasePlayer(long playerId = -1, int messageType = 1, string sessionId = "", int messageId = 0) : base(playerId, messageType, sessionId, messageId) {}
	}
	/// <summary>
	/// Moves are held as two whole strings, moveNames and moveNotations, not as lists.
	/// invalidMoveNo reads 0 when never assigned.
	/// </summary>
	public class BasePuzzleVariation:BaseMessage{
		public string moveNames {get;set;}
		public string moveNotations {get;set;}
		public string variationName {get;set;}
		public int invalidMoveNo {get;set;}
		public string initialFen {get;set;}
		public string positionScore {get;set;}
		public BasePuzzleVariation(long playerId, int appNo, string sessionId, int messageId) : base(playerId, appNo, sessionId, messageId) {}
	}
	/// <summary>
	/// type is declared here and again on CourseQuestionListItem. A CourseQuestion therefore has
	/// one type of its own and another inside its questionItem.
	/// </summary>
	public class BaseQuestion:BaseMessage{
		public string title {get;set;}
		public string hint {get;set;}
		public int type {get;set;}
		public int difficulty {get;set;}
		public bool rotateBoard {get;set;}
		public string fen {get;set;}
		public int puzzleResult {get;set;}
		public string pgn {get;set;}
		public int idealTimeToSolve {get;set;}
		public string positionScore {get;set;}
		public BaseQuestion(long playerId, int appNo, string sessionId, int messageId) : base(playerId, appNo, sessionId, messageId) {}
	}
	public class BaseQuestionListItem:BaseMessage{
		public long qID {get;set;}
		public long fileID {get;set;}
		public int indexValue {get;set;}
		public int totalScore {get;set;}
		public bool isLocked {get;set;}
		public int totalParticipants {get;set;}
		public int solvingParticipants {get;set;}
		public BaseQuestionListItem(long playerId, int appNo, string sessionId, int messageId) : base(playerId, appNo, sessionId, messageId) {}
	}
	/// <summary>
	/// Squares and their colors are two separate string lists with nothing linking their lengths.
	/// </summary>
	public class BaseSelectedSquares:BaseMessage{
		public List<string> squareNameList {get;set;}
		public List<string> markColorList {get;set;}
		public BaseSelectedSquares(long playerId, int appNo, string sessionId, int messageId) : base(playerId, appNo, sessionId, messageId) {}
	}
	public class BaseSolvePlayer:BasePlayer{
		public long timeTaken {get;set;}
		public int status {get;set;}
		public int myScore {get;set;}
		public BaseSolvePlayer(long playerId, int appNo, string sessionId, int messageId) : base(playerId, appNo, sessionId, messageId) {}
	}
}
