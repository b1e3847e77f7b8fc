/*
 * Declares the arbiter-call, in-game and tournament-info payload types of the Messages namespace
 * as plain property bags. Each class derives from BaseMessage, BaseGameMessage or BasePlayer. Its
 * parameterless constructor passes messageType 1 and the class's own MessageId value to the base,
 * and that is the only behaviour any class here adds. Several types nest others: ArbiterEndCall
 * carries an ArbiterResolutionSelection, CurrentArbiterCallState and OnGoingArbiterCall carry
 * ArbiterCallResponse, GameChatList carries GameChat, and GameChat and PlayerList carry
 * PlayerGame. Most arbiter messages identify a call by the tID, callID and boardId fields
 * together.
 */
using NetworkLib;
using System.Collections.Generic;

namespace Messages
{
    /// <summary>
    /// Carries a text message for targetPlayer within the call named by tID, callID and boardId.
    /// displayType is passed as a raw int, with no allowed values given here.
    /// </summary>
    public class ArbiterMessageRespond : BaseMessage
    {
        public long tID { get; set; }
        public int callID { get; set; }
        public long boardId { get; set; }
        public long targetPlayer { get; set; }
        public string message { get; set; }
        public int displayType { get; set; }

        /// <summary>
        /// Each constructor in this file has this shape: no parameters, messageType 1, and the
        /// type's own MessageId cast to int. Payload fields are set afterwards through the public
        /// setters.
        /// </summary>
        public ArbiterMessageRespond() : base(
            messageType: 1,
            messageId: (int)MessageId.ARBITER_MESSAGE_RESPOND)
        { }
    }
    /// <summary>
    /// Has the same three call-identifying fields as ArbiterCallJoinRequest but no isFromInvite
    /// flag and no reason text. The failure is expressed by the message type alone.
    /// </summary>
    public class ArbiterCallJoinFailure : BaseMessage
    {
        public long tID { get; set; }
        public int callID { get; set; }
        public long boardId { get; set; }

        public ArbiterCallJoinFailure() : base(
            messageType: 1,
            messageId: (int)MessageId.ARBITER_CALL_JOIN_FAILURE)
        { }
    }

    public class ArbiterCallJoinRequest : BaseMessage
    {
        public long tID { get; set; }
        public int callID { get; set; }
        public long boardId { get; set; }
        /// <summary>
        /// A bool, so it reads false whenever the sender leaves it unset.
        /// </summary>
        public bool isFromInvite { get; set; }

        public ArbiterCallJoinRequest() : base(
            messageType: 1,
            messageId: (int)MessageId.ARBITER_CALL_JOIN_REQUEST)
        { }
    }

    public class ArbiterCallPopup : BaseMessage
    {
        public long tID { get; set; }
        public int callID { get; set; }
        public long boardId { get; set; }
        /// <summary>
        /// Reports only whether the popup is open for this call. An unset value reads as closed
        /// (false).
        /// </summary>
        public bool isPopupOpen { get; set; }

        public ArbiterCallPopup() : base(
            messageType: 1,
            messageId: (int)MessageId.ARBITER_CALL_POPUP)
        { }
    }

    /// <summary>
    /// Unlike the other join messages, names the call only by callID and boardId and carries no
    /// tID. An unset callID reads as 0.
    /// </summary>
    public class ArbiterCallRejoinRequest : BaseMessage
    {
        public int callID { get; set; }
        public long boardId { get; set; }

        public ArbiterCallRejoinRequest() : base(
            messageType: 1,
            messageId: (int)MessageId.ARBITER_CALL_REJOIN)
        { }
    }

    /// <summary>
    /// Asks for a new call, so it has no callID yet. callType is a raw int, and ArbiterCallResponse
    /// has a field of the same name and type.
    /// </summary>
    public class ArbiterCallRequest : BaseMessage
    {
        public long tID { get; set; }
        public long boardId { get; set; }
        public int callType { get; set; }

        public ArbiterCallRequest() : base(
            messageType: 1,
            messageId: (int)MessageId.ARBITER_CALL_REQUEST)
        { }
    }

    /// <summary>
    /// Describes one call together with a game snapshot: who called, both sides' remaining time and
    /// the move number. It is also the element type of CurrentArbiterCallState.pendingRequests and
    /// the callResponse of OnGoingArbiterCall.
    /// </summary>
    public class ArbiterCallResponse : BaseMessage
    {
        public long tID { get; set; }
        public int callID { get; set; }
        public long boardId { get; set; }
        public int callType { get; set; }
        /// <summary>
        /// A long id of the caller, the same type used for targetPlayer, leavingArbiter and
        /// arbiterID in this file.
        /// </summary>
        public long callingPerson { get; set; }
        /// <summary>
        /// Both remaining-time fields are longs with no unit stated. MakeMoveResponse, TimeSync and
        /// CurrentBoardState use the same names and types, so values can be copied across without
        /// conversion.
        /// </summary>
        public long whiteTimeRemaining { get; set; }
        public long blackTimeRemaining { get; set; }
        public int moveNumber { get; set; }

        public ArbiterCallResponse() : base(
            messageType: 1,
            messageId: (int)MessageId.ARBITER_CALL_RESPONSE)
        { }
    }

    /// <summary>
    /// Carries only tID, so the requested state is scoped by that value alone and not by a board or
    /// call. The type built with ARBITER_CALL_STATE is CurrentArbiterCallState.
    /// </summary>
    public class ArbiterCallStateRequest : BaseMessage
    {
        public long tID { get; set; }

        public ArbiterCallStateRequest() : base(
            messageType: 1,
            messageId: (int)MessageId.ARBITER_CALL_STATE_REQUEST)
        { }
    }

    /// <summary>
    /// Wraps a full ArbiterResolutionSelection, which has its own tID, callID and boardId, beside a
    /// separate boardId here. Nothing in these classes keeps the two boardId values equal.
    /// </summary>
    public class ArbiterEndCall : BaseMessage
    {
        /// <summary>
        /// Null until assigned, since there is no initializer. A nested instance still gets its own
        /// messageType and MessageId from its constructor.
        /// </summary>
        public ArbiterResolutionSelection resolutionSelection { get; set; }
        public long boardId { get; set; }
        public ArbiterEndCall() : base(
            messageType: 1,
            messageId: (int)MessageId.ARBITER_END_CALL)
        { }
    }

    /// <summary>
    /// Names the departing arbiter by a long id next to the usual call triple.
    /// </summary>
    public class ArbiterLeaveCall : BaseMessage
    {
        public long tID { get; set; }
        public int callID { get; set; }
        public long boardId { get; set; }
        public long leavingArbiter { get; set; }
        public ArbiterLeaveCall() : base(
            messageType: 1,
            messageId: (int)MessageId.ARBITER_LEAVE_CALL)
        { }
    }

    /// <summary>
    /// Used to update the mute state of the player.
    /// </summary>
    public class ArbiterMute : BaseMessage
    {
        public long tID { get; set; }
        public int callID { get; set; }
        public long boardId { get; set; }
        /// <summary>
        /// isMute and isVideoOff are independent flags, so one message reports audio and video
        /// state together. arbiterID says whose state it is.
        /// </summary>
        public bool isMute { get; set; }
        public bool isVideoOff { get; set; }
        public long arbiterID { get; set; }
        public ArbiterMute() : base(
            messageType: 1,
            messageId: (int)MessageId.ARBITER_MUTE)
        { }
    }

    /// <summary>
    /// Sends a position as the string fenString for the call triple. The string is stored as given,
    /// with no parsing or validation in this type.
    /// </summary>
    public class ArbiterMoveSelect : BaseMessage
    {
        public long tID { get; set; }
        public int callID { get; set; }
        public long boardId { get; set; }
        public string fenString { get; set; }
        public ArbiterMoveSelect() : base(
            messageType: 1,
            messageId: (int)MessageId.ARBITER_MOVE_SELECT)
        { }
    }
    /// <summary>
    /// Holds an outcome for a call: winType as a raw int, one clock adjustment in seconds per side,
    /// and conclusionMessage text. The same type is nested as ArbiterEndCall.resolutionSelection.
    /// </summary>
    public class ArbiterResolutionSelection : BaseMessage
    {
        public long tID { get; set; }
        public int callID { get; set; }
        public long boardId { get; set; }
        public int winType { get; set; }
        /// <summary>
        /// Signed ints, so either value may be negative. Both read 0 when the sender leaves them
        /// unset.
        /// </summary>
        public int whiteTimeChangeInSecs { get; set; }
        public int blackTimeChangeInSecs { get; set; }
        public string conclusionMessage { get; set; }
        public ArbiterResolutionSelection() : base(
            messageType: 1,
            messageId: (int)MessageId.ARBITER_RESOLUTION_SELECTION)
        { }
    }

    /// <summary>
    /// Carries only the call triple and names no arbiter. The controlling arbiter is recorded as a
    /// field only on OnGoingArbiterCall.controllingArbiter.
    /// </summary>
    public class ArbiterTakeControl : BaseMessage
    {
        public long tID { get; set; }
        public int callID { get; set; }
        public long boardId { get; set; }
        public ArbiterTakeControl() : base(
            messageType: 1,
            messageId: (int)MessageId.ARBITER_TAKE_CONTROL)
        { }
    }
    /// <summary>
    /// Derives from BaseGameMessage like the other in-game types here, and keeps a separate flag
    /// for each colour.
    /// </summary>
    public class BerserkEnabledPlayers : BaseGameMessage
    {
        public long tID { get; set; }
        public bool isWhiteEnabled { get; set; }
        public bool isBlackEnabled { get; set; }

        public BerserkEnabledPlayers() : base(
            messageType: 1,
            messageId: (int)MessageId.BERSERK_ENABLED_PLAYERS)
        { }
    }
    /// <summary>
    /// Gives the starting conditions of a board: an initial position string, variation and
    /// sub-variation ints, clock settings and the recipient's colour and role flags.
    /// CompletedGameInfoResponse repeats most of these fields under the same names.
    /// </summary>
    public class BoardSetup : BaseGameMessage
    {
        public string initialFen { get; set; }
        public int gameVariation { get; set; }
        public int gameSubVariation { get; set; }

        /// <summary>
        /// Longs with no unit stated here. CompletedGameInfoResponse uses the same two names and
        /// types.
        /// </summary>
        public long gameTime { get; set; }
        public long incrementTime { get; set; }

        public bool isMyColorWhite { get; set; }
        public bool amIActive { get; set; }
        public bool isMoveTimeConsidered { get; set; }
        public bool isPremoveEnabled { get; set; }
        public BoardSetup() : base(
            messageType: 1,
            messageId: (int)MessageId.BOARD_SETUP)
        { }
    }
    /// <summary>
    /// This is to cancel an existing call from the one new user.
    /// </summary>
    public class CancelArbiterCallRequest : BaseMessage
    {
        /// <summary>
        /// Identifies the call by the usual triple. CancelArbiterCallResponse declares exactly the
        /// same three fields.
        /// </summary>
        public long tID { get; set; }
        public int callID { get; set; }
        public long boardId { get; set; }
        public CancelArbiterCallRequest() : base(
            messageType: 1,
            messageId: (int)MessageId.CANCEL_CALL_REQUEST)
        { }
    }

    public class CancelArbiterCallResponse : BaseMessage
    {
        public long tID { get; set; }
        public int callID { get; set; }
        public long boardId { get; set; }
        public CancelArbiterCallResponse() : base(
            messageType: 1,
            messageId: (int)MessageId.CANCEL_CALL_RESPONSE)
        { }
    }

    /// <summary>
    /// A single bool vote on the chat entry chatId. ChatVoteResponse uses the same chatId field
    /// together with a list of voter ids.
    /// </summary>
    public class ChatVoteRequest : BaseGameMessage
    {
        public int chatId { get; set; }
        public bool vote { get; set; }

        public ChatVoteRequest() : base(
            messageType: 1,
            messageId: (int)MessageId.CHAT_VOTE_REQ)
        { }
    }

    public class ChatVoteResponse : BaseGameMessage
    {
        public int chatId { get; set; }
        /// <summary>
        /// Null unless assigned. Holds one long per voter, and this type does not check for
        /// duplicates.
        /// </summary>
        public List<long> votedPlayers { get; set; }

        public ChatVoteResponse() : base(
            messageType: 1,
            messageId: (int)MessageId.CHAT_VOTE_RESP)
        { }
    }

    /// <summary>
    /// Reports openedApps, a list of strings, tagged with boardId, moveNumber and the sender's
    /// remaining time. RemoteAppData has the same fields, but without boardId and with an added
    /// myTimeString.
    /// </summary>
    public class CheckRemoteApps : BaseMessage
    {
        public long boardId { get; set; }
        public int moveNumber { get; set; }
        public long myTimeRemaining { get; set; }
        public List<string> openedApps { get; set; }

        public CheckRemoteApps() : base(
            messageType: 1,
            messageId: (int)MessageId.CHECK_REMOTE_APPS)
        { }
    }

    /// <summary>
    /// Lists callID values as ints, matching the type of the callID fields in this file. The list
    /// is null unless assigned.
    /// </summary>
    public class CompletedCallIDList : BaseMessage
    {
        public long tID { get; set; }

        public List<int> completedCallIDs { get; set; }
        public CompletedCallIDList() : base(
            messageType: 1,
            messageId: (int)MessageId.COMPLETED_CALL_ID_LIST)
        { }
    }

    /// <summary>
    /// Snapshot of calls in three lists: pending ones as ArbiterCallResponse, ongoing ones as
    /// OnGoingArbiterCall and completed ones as ArbiterCallBoardHistory. Each list is null until
    /// assigned.
    /// </summary>
    public class CurrentArbiterCallState : BaseMessage
    {
        public List<ArbiterCallResponse> pendingRequests { get; set; }
        public List<OnGoingArbiterCall> onGoingCalls { get; set; }
        public List<ArbiterCallBoardHistory> completedCalls { get; set; }

        public CurrentArbiterCallState() : base(
            messageType: 1,
            messageId: (int)MessageId.ARBITER_CALL_STATE)
        { }
    }
    public class CurrentBoardState : BaseGameMessage
    {
        /// <summary>
        /// A single string, not a list, unlike GameEnd.moveTimeList, which is List&lt;long&gt;.
        /// </summary>
        public string moveList { get; set; }
        public long whiteTimeRemaining { get; set; }
        public long blackTimeRemaining { get; set; }

        public CurrentBoardState() : base(
            messageType: 1,
            messageId: (int)MessageId.CURRENT_BOARD_STATE)
        { }
    }

    /// <summary>
    /// Carries only tID beyond what BaseGameMessage supplies.
    /// </summary>
    public class EnableBerserk : BaseGameMessage
    {
        public long tID { get; set; }

        public EnableBerserk() : base(
            messageType: 1,
            messageId: (int)MessageId.ENABLE_BERSERK)
        { }
    }

    /// <summary>
    /// One chat entry that can also hold a move suggestion. moveNames and moveNotations are strings
    /// placed by startingMoveNumber and isWhiteMove, and canVote, votedPlayers and voteExpiry track
    /// voting. The reply fields store the replied entry's player name and text beside its
    /// replyChatId.
    /// </summary>
    public class GameChat : BaseGameMessage
    {
        public int chatId { get; set; }
        public long teamId { get; set; }
        public int chatType { get; set; }
        /// <summary>
        /// A nested PlayerGame, null until assigned.
        /// </summary>
        public PlayerGame chatOwner { get; set; }
        public bool canVote { get; set; }
        public string moveNames { get; set; }
        public string moveNotations { get; set; }
        public string chatMessage { get; set; }
        public List<long> votedPlayers { get; set; }
        /// <summary>
        /// voteExpiry and sentTime are longs with no unit stated in this type.
        /// </summary>
        public long voteExpiry { get; set; }
        public string replyPlayerName { get; set; }
        public string replyText { get; set; }
        /// <summary>
        /// An int that reads 0 when unset, so a zero here cannot be told apart from a missing reply
        /// by this type alone.
        /// </summary>
        public int replyChatId { get; set; }
        public int startingMoveNumber { get; set; }
        public bool isWhiteMove { get; set; }
        public long sentTime { get; set; }
        public GameChat() : base(
            messageType: 1,
            messageId: (int)MessageId.GAME_CHAT)
        { }
    }

    public class GameChatList : BaseGameMessage
    {
        /// <summary>
        /// Null until assigned. Each element is a full GameChat with its own message header.
        /// </summary>
        public List<GameChat> chatList { get; set; }
        public GameChatList() : base(
            messageType: 1,
            messageId: (int)MessageId.GAME_CHATS)
        { }
    }

    /// <summary>
    /// Final result of a game: winnerId, raw int status codes, both teams' ratings and rankings, an
    /// end date and per-move times.
    /// </summary>
    public class GameEnd : BaseGameMessage
    {
        public long winnerId { get; set; }
        public int winState { get; set; }
        public int gameStatus { get; set; }
        public int winType { get; set; }
        public int winnerTeamRating { get; set; }
        public int loserTeamRating { get; set; }
        /// <summary>
        /// A string rather than a date type, so its format is whatever the sender wrote.
        /// </summary>
        public string gameEndDate { get; set; }
        /// <summary>
        /// One long per entry, with no unit stated, and null unless assigned.
        /// </summary>
        public List<long> moveTimeList { get; set; }
        public int winnerRanking { get; set; }
        public int loserRanking { get; set; }
        public GameEnd() : base(
            messageType: 1,
            messageId: (int)MessageId.GAME_END)
        { }
    }

    public class GameEndRequest : BaseGameMessage
    {
        public long teamId { get; set; }
        /// <summary>
        /// requestType is a raw int with no allowed values given here.
        /// </summary>
        public int requestType { get; set; }
        public GameEndRequest() : base(
            messageType: 1,
            messageId: (int)MessageId.GAME_END_REQUEST)
        { }
    }

    public class GameEndResponse : BaseGameMessage
    {
        public long teamId { get; set; }
        /// <summary>
        /// A bool, so the answer for teamId is only yes or no, and false when unset.
        /// </summary>
        public bool acceptType { get; set; }
        public GameEndResponse() : base(
            messageType: 1,
            messageId: (int)MessageId.GAME_END_RESPONSE)
        { }
    }

    public class GameStart : BaseGameMessage
    {
        public int gameType { get; set; }
        /// <summary>
        /// An int that reads 0 when unset. CompletedGameInfoResponse carries the same field.
        /// </summary>
        public int computerLevel { get; set; }
        public int maxPlayersInMyTeam { get; set; }
        public string name { get; set; }
        public GameStart() : base(
            messageType: 1,
            messageId: (int)MessageId.GAME_START)
        { }
    }

    /// <summary>
    /// Asks by tID and boardId together. Neither is checked for being non-zero here.
    /// </summary>
    public class GetArbiterCallHistory : BaseMessage
    {
        public long tID { get; set; }
        public long boardId { get; set; }
        public GetArbiterCallHistory() : base(
            messageType: 1,
            messageId: (int)MessageId.GET_ARBITER_CALL_HISTORY)
        { }
    }
    /// <summary>
    /// Adds no fields, so everything it carries comes from BaseGameMessage.
    /// </summary>
    public class LobbyRequest : BaseGameMessage
    {
        public LobbyRequest() : base(
            messageType: 1,
            messageId: (int)MessageId.LOBBY_REQUEST)
        { }
    }

    public class LobbyResponse : BaseGameMessage
    {
        public LobbyResponse() : base(
            messageType: 1,
            messageId: (int)MessageId.LOBBY_RESPONSE)
        { }
        /// <summary>
        /// Declared after the constructor. Member order has no effect in C#, so this is an ordinary
        /// settable property that defaults to false.
        /// </summary>
        public bool success { get; set; }
    }
    /// <summary>
    /// Names the move by the string moveName for teamId. MakeMoveResponse has these same two fields
    /// and adds both remaining times.
    /// </summary>
    public class MakeMoveRequest : BaseGameMessage
    {
        public long teamId { get; set; }
        public string moveName { get; set; }
        public MakeMoveRequest() : base(
            messageType: 1,
            messageId: (int)MessageId.MAKE_MOVE_REQUEST)
        { }
    }

    public class MakeMoveResponse : BaseGameMessage
    {
        public long teamId { get; set; }
        public string moveName { get; set; }
        public long whiteTimeRemaining { get; set; }
        public long blackTimeRemaining { get; set; }
        public MakeMoveResponse() : base(
            messageType: 1,
            messageId: (int)MessageId.MAKE_MOVE_RESPONSE)
        { }
    }

    /// <summary>
    /// Wraps an ArbiterCallResponse and adds who is in the call: attendingArbiters,
    /// callingArbiterList and one controllingArbiter id, plus elapsed whole seconds.
    /// </summary>
    public class OnGoingArbiterCall : BaseMessage
    {
        public ArbiterCallResponse callResponse { get; set; }
        public List<long> attendingArbiters { get; set; }
        public int timeTakenInSecs { get; set; }
        public List<long> callingArbiterList { get; set; }
        /// <summary>
        /// A single long, so at most one controlling arbiter is recorded. It reads 0 when unset.
        /// </summary>
        public long controllingArbiter { get; set; }

        public OnGoingArbiterCall() : base(
            messageType: 1,
            messageId: (int)MessageId.ONGOING_ARBITER_CALL)
        { }
    }
    /// <summary>
    /// Derives from BasePlayer, not BaseMessage. It adds the board id, the initial and current
    /// standings, and points.
    /// </summary>
    public class PlayerGame : BasePlayer
    {
        public long boardId { get; set; }
        public int initialStanding { get; set; }
        public int currentStanding { get; set; }
        /// <summary>
        /// Floats, so fractional scores such as 0.5 fit. pointsChange may be negative.
        /// </summary>
        public float points { get; set; }
        public float pointsChange { get; set; }
        public PlayerGame() : base(
            messageType: 1,
            messageId: (int)MessageId.PLAYER_GAME)
        { }
    }
    public class PlayerJoin : BaseGameMessage
    {
        public PlayerJoin() : base(
            messageType: 1,
            messageId: (int)MessageId.PLAYER_JOIN)
        { }
    }

    /// <summary>
    /// Derives from BaseMessage rather than BaseGameMessage, unlike PlayerJoin, and carries no
    /// fields.
    /// </summary>
    public class PlayerJoinFailure : BaseMessage
    {
        public PlayerJoinFailure() : base(
            messageType: 1,
            messageId: (int)MessageId.PLAYER_JOIN_FAILURE)
        { }
    }

    /// <summary>
    /// Gives both teams, each as an id plus a PlayerGame list, and one flag for showing personal
    /// data. Both lists are null until assigned.
    /// </summary>
    public class PlayerList : BaseGameMessage
    {
        public long whiteTeamId { get; set; }
        public List<PlayerGame> whiteTeamPlayers { get; set; }
        public long blackTeamId { get; set; }
        public List<PlayerGame> blackTeamPlayers { get; set; }
        public bool showPlayerPersonalData { get; set; }
        public PlayerList() : base(
            messageType: 1,
            messageId: (int)MessageId.PLAYER_LIST)
        { }
    }

    /// <summary>
    /// The outgoing form of a chat: teamId, text and replyChatId. GameChat holds the fuller entry
    /// with reply name and text.
    /// </summary>
    public class SendGameChat : BaseGameMessage
    {
        public long teamId { get; set; }
        public string chatMessage { get; set; }
        public int replyChatId { get; set; }
        public SendGameChat() : base(
            messageType: 1,
            messageId: (int)MessageId.SEND_GAME_CHAT)
        { }
    }

    public class SendGameEndSuggestion : BaseGameMessage
    {
        public long teamId { get; set; }
        /// <summary>
        /// endType is a raw int with no allowed values given here.
        /// </summary>
        public int endType { get; set; }
        public SendGameEndSuggestion() : base(
            messageType: 1,
            messageId: (int)MessageId.SEND_GAME_END_SUGGESTION)
        { }
    }

    /// <summary>
    /// Carries the move-suggestion subset of GameChat's fields, under the same names and types, for
    /// teamId.
    /// </summary>
    public class SendMoveSuggestion : BaseGameMessage
    {
        public long teamId { get; set; }
        public bool canVote { get; set; }
        public int replyChatId { get; set; }
        public string moveNames { get; set; }
        public string moveNotations { get; set; }
        public int startingMoveNumber { get; set; }
        public bool isWhiteMove { get; set; }
        
        public SendMoveSuggestion() : base(
            messageType: 1,
            messageId: (int)MessageId.SEND_MOVE_SUGGESTION)
        { }
    }

    /// <summary>
    /// Side to move plus both remaining times, using the same long fields as MakeMoveResponse and
    /// CurrentBoardState.
    /// </summary>
    public class TimeSync : BaseGameMessage
    {
        public bool isWhiteToPlay { get; set; }
        public long whiteTimeRemaining { get; set; }
        public long blackTimeRemaining { get; set; }

        public TimeSync() : base(
            messageType: 1,
            messageId: (int)MessageId.TIME_SYNC)
        { }
    }
    /// <summary>
    /// Flat description of a tournament game: names, round, table and board numbers, team labels, a
    /// time slot, pairing type and feature flags. CompletedGameInfoResponse repeats several of
    /// these with a t prefix.
    /// </summary>
    public class TournamentGameInfo : BaseMessage
    {
        public long tID { get; set; }
        public string name { get; set; }
        public int roundNo { get; set; }
        public int tableNo { get; set; }
        public string categoryName { get; set; }
        public int totalRounds { get; set; }
        /// <summary>
        /// startDate is a string, and endsIn is a long with no unit stated.
        /// </summary>
        public string startDate { get; set; }
        public bool videoEnabled { get; set; }
        public int boardNo { get; set; }
        public string tTeamA { get; set; }
        public string tTeamB { get; set; }
        public int selectedTimeSlot { get; set; }
        public long endsIn { get; set; }
        public int pairingType { get; set; }
        public bool enableBerserk { get; set; }

        /// <summary>
        /// allowDraw and allowResign default to false when unset, like every bool here.
        /// </summary>
        public bool allowDraw { get; set; }
        public bool allowResign { get; set; }

        public TournamentGameInfo() : base(
            messageType: 1,
            messageId: (int)MessageId.TOURNAMENT_GAME_INFO)
        { }
    }
    public class UnwatchWar : BaseGameMessage
    {
        public UnwatchWar() : base(
            messageType: 1,
            messageId: (int)MessageId.UNWATCH_WAR)
        { }
    }

    /// <summary>
    /// WatchWar and UnwatchWar carry no fields and differ only in the MessageId passed to the base.
    /// </summary>
    public class WatchWar : BaseGameMessage
    {
        public WatchWar() : base(
            messageType: 1,
            messageId: (int)MessageId.WATCH_WAR)
        { }
    }
}
