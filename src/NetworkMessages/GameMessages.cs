/*
 * Declares game-link, lobby, completed-game and cheat-report payload types in the Messages
 * namespace. Each is a set of auto-properties plus a parameterless constructor that passes
 * messageType 1 and its own MessageId to the base. Bases vary among BaseMessage, BaseGameMessage,
 * BasePlayer, BaseGameLink and BaseGameTemplate. Report types nest: FullTournamentCheatResponse
 * holds TournamentCheatDetection, the round and player responses hold PlayerRoundCheatDetection,
 * which holds RoundCheatDetection, and PlayerGameDetailedCheatResponse holds
 * PlayerGameCheatDetection, which holds AppSwitchData and RemoteAppData lists.
 */
using NetworkLib;
using System.Collections.Generic;

namespace Messages
{
    /// <summary>
    /// Refers to the link by gameLinkId. joinTeamA is a bool, so it is false when the sender leaves
    /// it unset.
    /// </summary>
    public class AcceptGame : BaseMessage
    {
        public long gameLinkId { get; set; }
        public bool joinTeamA { get; set; }
        public AcceptGame() : base(
            messageType: 1,
            messageId: (int)MessageId.ACCEPT_GAME)
        { }
    }

    /// <summary>
    /// Returns both team lists as PlayerGameLobby, linkStatus as a raw int and acceptTime as a long
    /// with no unit given.
    /// </summary>
    public class AcceptGameResponse : BaseMessage
    {
        public long gameLinkId { get; set; }
        public List<PlayerGameLobby> teamAPlayers { get; set; }
        public List<PlayerGameLobby> teamBPlayers { get; set; }
        public int linkStatus { get; set; }
        public long acceptTime { get; set; }
        public AcceptGameResponse() : base(
            messageType: 1,
            messageId: (int)MessageId.ACCEPT_GAME_RESPONSE)
        { }
    }
    /// <summary>
    /// playerList is a list of long ids beside tID. AllMyTmtGamesResponse carries the matching list
    /// of CompletedGameInfoResponse entries.
    /// </summary>
    public class AllMyTmtGamesRequest : BaseMessage
    {
        public long tID { get; set; }
        public List<long> playerList { get; set; }

        public AllMyTmtGamesRequest() : base(
            messageType: 1,
            messageId: (int)MessageId.ALL_MY_TOURNAMENT_COMPLETED_GAME_ID)
        { }
    }

    public class AllMyTmtGamesResponse : BaseMessage
    {
        public long tID { get; set; }
        public List<CompletedGameInfoResponse> myGamesList { get; set; }

        public AllMyTmtGamesResponse() : base(
            messageType: 1,
            messageId: (int)MessageId.ALL_MY_TOURNAMENT_COMPLETED_GAME_ID_RESPONSE)
        { }
    }
    /// <summary>
    /// Same shape as AllMyTmtGamesRequest with an added round int. The response type repeats round
    /// beside its games list.
    /// </summary>
    public class AllTmtRoundGamesRequest : BaseMessage
    {
        public long tID { get; set; }
        public int round { get; set; }
        public List<long> playerList { get; set; }

        public AllTmtRoundGamesRequest() : base(
            messageType: 1,
            messageId: (int)MessageId.ALL_TOURNAMENT_ROUND_COMPLETED_GAME_ID)
        { }
    }

    public class AllTmtRoundGamesResponse : BaseMessage
    {
        public long tID { get; set; }
        public int round { get; set; }
        public List<CompletedGameInfoResponse> gamesList { get; set; }

        public AllTmtRoundGamesResponse() : base(
            messageType: 1,
            messageId: (int)MessageId.ALL_TOURNAMENT_ROUND_COMPLETED_GAME_ID_RESPONSE)
        { }
    }
    /// <summary>
    /// Records one app switch: a pause flag, whether it was the sender's move, move number,
    /// remaining time as both a long and a string, and openedApps. Lists of it are nested in
    /// PlayerGameCheatDetection.appSwitchList.
    /// </summary>
    public class AppSwitchData : BaseMessage
    {
        public bool isPause { get; set; }
        public bool isMyMove { get; set; }
        public int moveNumber { get; set; }
        public long myTimeRemaining { get; set; }
        public string myTimeString { get; set; }
        public List<string> openedApps { get; set; }

        public AppSwitchData() : base(
            messageType: 1,
            messageId: (int)MessageId.APP_SWITCH_DATA)
        { }
    }

    public class CancelNewGameRequest : BaseMessage
    {
        public long gameLinkId { get; set; }
        public CancelNewGameRequest() : base(
            messageType: 1,
            messageId: (int)MessageId.CANCEL_NEW_GAME_REQUEST)
        { }
    }

    /// <summary>
    /// Repeats gameLinkId and adds a success flag that reads false unless set.
    /// </summary>
    public class CancelNewGameResponse : BaseMessage
    {
        public long gameLinkId { get; set; }
        public bool success { get; set; }
        public CancelNewGameResponse() : base(
            messageType: 1,
            messageId: (int)MessageId.CANCEL_NEW_GAME_RESPONSE)
        { }
    }

    /// <summary>
    /// Adds no fields, so the game it refers to is identified only through BaseGameMessage.
    /// </summary>
    public class CompletedGameInfoRequest : BaseGameMessage
    {

        public CompletedGameInfoRequest() : base(
            messageType: 1,
            messageId: (int)MessageId.COMPLETED_GAME_INFO)
        { }

    }

    /// <summary>
    /// Full record of a finished game in one flat object. It has the move list and move times, both
    /// teams, clock and variation settings as in BoardSetup, result fields as in GameEnd, and
    /// tournament fields prefixed with t as in TournamentGameInfo.
    /// </summary>
    public class CompletedGameInfoResponse : BaseGameMessage
    {
        public string moveList { get; set; }
        public List<long> moveTimeList { get; set; }
        public long whiteTeamId { get; set; }
        public List<PlayerGameLobby> whiteTeamPlayers { get; set; }
        public long blackTeamId { get; set; }
        public List<PlayerGameLobby> blackTeamPlayers { get; set; }
        public long gameTime { get; set; }
        public long incrementTime { get; set; }
        public bool isMoveTimeConsidered { get; set; }
        public int gameType { get; set; }
        public int gameVariation { get; set; }
        public int gameSubVariation { get; set; }
        public int maxPlayersInMyTeam { get; set; }
        public bool isMyColorWhite { get; set; }
        public string initialFen { get; set; }
        /// <summary>
        /// A string here, whereas GameChatList.chatList is List&lt;GameChat&gt;. This type does not
        /// parse it.
        /// </summary>
        public string chatList { get; set; }
        public long winnerId { get; set; }
        public int winState { get; set; }
        public int gameStatus { get; set; }
        public int winType { get; set; }
        public int winnerTeamRating { get; set; }
        public int loserTeamRating { get; set; }
        public int computerLevel { get; set; }
        public long tID { get; set; }
        public string tName { get; set; }
        public int tRoundNo { get; set; }
        public int tTotalRounds { get; set; }
        public int tTableNo { get; set; }
        public string tCategoryName { get; set; }
        public string tStartDate { get; set; }
        public string gameEndDate { get; set; }
        public int tBoardNo { get; set; }
        public string tTeamA { get; set; }
        public string tTeamB { get; set; }
        public int selectedTimeSlot { get; set; }
        public int winnerRanking { get; set; }
        public int loserRanking { get; set; }

        public CompletedGameInfoResponse() : base(
            messageType: 1,
            messageId: (int)MessageId.COMPLETED_GAME_INFO_RESPONSE)
        { }

    }
    public class FullTournamentCheatRequest : BaseMessage
    {
        public long tID { get; set; }

        public FullTournamentCheatRequest() : base(
            messageType: 1,
            messageId: (int)MessageId.FULL_TOURNAMENT_CHEAT_REQUEST)
        { }
    }

    public class FullTournamentCheatResponse : BaseMessage
    {
        public long tID { get; set; }
        /// <summary>
        /// Null until assigned. It holds one TournamentCheatDetection per entry.
        /// </summary>
        public List<TournamentCheatDetection> cheatDetectionList { get; set; }

        public FullTournamentCheatResponse() : base(
            messageType: 1,
            messageId: (int)MessageId.FULL_TOURNAMENT_CHEAT_RESPONSE)
        { }
    }
    public class GameFailure : BaseMessage
    {
        public GameFailure() : base(
            messageType: 1,
            messageId: (int)MessageId.GAME_FAILURE)
        { }
    }

    /// <summary>
    /// Adds no fields to BaseGameLink. It is the element type of MyWarsResponse.warsList and
    /// PracticeGameResponse.practiceGameList.
    /// </summary>
    public class GameLink : BaseGameLink
    {
        public GameLink() : base(
            messageType: 1,
            messageId: (int)MessageId.GAME_LINK)
        { }
    }

    /// <summary>
    /// Adds no fields to BaseGameTemplate. It is nested as NewGameCreationRequest.gameTemplate.
    /// </summary>
    public class GameTemplate : BaseGameTemplate
    {
        public GameTemplate() : base(
            messageType: 1,
            messageId: (int)MessageId.GAME_TEMPLATE)
        { }
    }
    public class MyWarsRequest : BaseMessage
    {
        public MyWarsRequest() : base(
            messageType: 1,
            messageId: (int)MessageId.MY_WARS_REQUEST)
        { }
    }

    public class MyWarsResponse : BaseMessage
    {
        public List<GameLink> warsList { get; set; }

        public MyWarsResponse() : base(
            messageType: 1,
            messageId: (int)MessageId.MY_WARS_RESPONSE)
        { }
    }

    public class NewGameCreationRequest : BaseMessage
    {
        /// <summary>
        /// Null until assigned. The other fields are set beside it rather than inside the template.
        /// </summary>
        public GameTemplate gameTemplate { get; set; }
        public int institutionId { get; set; }
        /// <summary>
        /// minRating and maxRating are separate ints with no ordering check here, and both read 0
        /// when unset. colorPreference is a raw int.
        /// </summary>
        public int minRating { get; set; }
        public int maxRating { get; set; }
        public bool isRated { get; set; }
        public int colorPreference { get; set; }
        public string initialFen { get; set; }
        public NewGameCreationRequest() : base(
            messageType: 1,
            messageId: (int)MessageId.NEW_GAME_CREATION_REQUEST)
        { }
    }

    public class NewGameCreationResponse : BaseMessage
    {
        /// <summary>
        /// templateId and errorMessage are independent properties. Nothing in this type ties one
        /// being set to the other being empty.
        /// </summary>
        public long templateId { get; set; }
        public string errorMessage { get; set; }

        public NewGameCreationResponse() : base(
            messageType: 1,
            messageId: (int)MessageId.NEW_GAME_CREATION_RESPONSE)
        { }
    }

    public class PlayerGameCheatDetection : BaseMessage
    {
        /// <summary>
        /// Spelled boardID with a capital ID, unlike boardId elsewhere, which matters to any
        /// serializer that matches names exactly.
        /// </summary>
        public long boardID { get; set; }
        public string category { get; set; }
        public int roundNo { get; set; }
        public int tableNo { get; set; }
        public int boardNo { get; set; }
        public bool amIWhite { get; set; }
        public string opponent { get; set; }
        /// <summary>
        /// result is a raw int. moveTimeList and both nested lists are null until assigned.
        /// </summary>
        public int result { get; set; }
        public List<long> moveTimeList { get; set; }
        public List<AppSwitchData> appSwitchList { get; set; }
        public List<RemoteAppData> remoteAppList { get; set; }

        public PlayerGameCheatDetection() : base(
            messageType: 1,
            messageId: (int)MessageId.PLAYER_GAME_CHEAT_DETECTION)
        { }
    }

    public class PlayerGameDetailedCheatRequest : BaseMessage
    {
        /// <summary>
        /// Picks the player by selectedPlayerID within tID and round roundNo.
        /// </summary>
        public long selectedPlayerID { get; set; }
        public long tID { get; set; }
        public int roundNo { get; set; }
        public PlayerGameDetailedCheatRequest() : base(
            messageType: 1,
            messageId: (int)MessageId.PLAYER_GAME_DETAILED_CHEAT_REQUEST)
        { }
    }

    /// <summary>
    /// Derives from BasePlayer, so the player's own fields come from the base, and it adds a list
    /// of per-game reports.
    /// </summary>
    public class PlayerGameDetailedCheatResponse : BasePlayer
    {
        public long tID { get; set; }
        public List<PlayerGameCheatDetection> playerCategoryGameList { get; set; }

        public PlayerGameDetailedCheatResponse() : base(
            messageType: 1,
            messageId: (int)MessageId.PLAYER_GAME_DETAILED_CHEAT_RESPONSE)
        { }
    }
    /// <summary>
    /// Adds no fields to BasePlayer. It is the player type in AcceptGameResponse and
    /// CompletedGameInfoResponse.
    /// </summary>
    public class PlayerGameLobby : BasePlayer
    {
        public PlayerGameLobby() : base(
            messageType: 1,
            messageId: (int)MessageId.PLAYER_GAME_LOBBY)
        { }
    }

    public class PlayerRoundCheatDetection : BasePlayer
    {
        public int roundNo { get; set; }
        /// <summary>
        /// isSinglePlayerList is a plain flag, and roundCheatDetection is null until assigned.
        /// </summary>
        public bool isSinglePlayerList { get; set; }
        public List<RoundCheatDetection> roundCheatDetection { get; set; }
        public PlayerRoundCheatDetection() : base(
            messageType: 1,
            messageId: (int)MessageId.PLAYER_ROUND_CHEAT_DETECTION)
        { }
    }

    public class PracticeGameRequest : BaseMessage
    {
        /// <summary>
        /// startDate and endDate are strings, so this type does no range or format check.
        /// </summary>
        public long selectedPlayerID { get; set; }
        public string startDate { get; set; }
        public string endDate { get; set; }
        public PracticeGameRequest() : base(
            messageType: 1,
            messageId: (int)MessageId.PRACTICE_GAME_REQUEST)
        { }
    }

    public class PracticeGameResponse : BaseMessage
    {
        public List<GameLink> practiceGameList { get; set; }

        public PracticeGameResponse() : base(
            messageType: 1,
            messageId: (int)MessageId.PRACTICE_GAME_RESPONSE)
        { }
    }

    /// <summary>
    /// Built with the REMOTE_APP_RESPONSE id. It holds the fields of CheckRemoteApps without
    /// boardId and with an added myTimeString.
    /// </summary>
    public class RemoteAppData : BaseMessage
    {
        public long myTimeRemaining { get; set; }
        public int moveNumber { get; set; }
        public List<string> openedApps { get; set; }
        public string myTimeString { get; set; }

        public RemoteAppData() : base(
            messageType: 1,
            messageId: (int)MessageId.REMOTE_APP_RESPONSE)
        { }
    }

    public class RoundCheatDetection : BaseMessage
    {
        public long boardID { get; set; }
        public string category { get; set; }
        public int tableNo { get; set; }
        public int boardNo { get; set; }
        /// <summary>
        /// noOfSwitch is stored apart from openedApps, so it need not equal the list's count.
        /// </summary>
        public int noOfSwitch { get; set; }
        public List<string> openedApps { get; set; }

        public RoundCheatDetection() : base(
            messageType: 1,
            messageId: (int)MessageId.ROUND_CHEAT_DETECTION)
        { }
    }

    public class TournamentCheatDetection : BasePlayer
    {
        public int noOfSwitch { get; set; }
        public List<string> openedApps { get; set; }
        /// <summary>
        /// Ints, null until assigned. noOfSwitch and openedApps repeat the shape used in
        /// RoundCheatDetection.
        /// </summary>
        public List<int> playingCategories { get; set; }


        public TournamentCheatDetection() : base(
            messageType: 1,
            messageId: (int)MessageId.TOURNAMENT_CHEAT_DETECTION)
        { }
    }
    /// <summary>
    /// Names one player by selectedPlayerID within tID. TournamentPlayerCheatResponse returns that
    /// player's rounds as PlayerRoundCheatDetection.
    /// </summary>
    public class TournamentPlayerCheatRequest : BaseMessage
    {
        public long tID { get; set; }
        public long selectedPlayerID { get; set; }
        public TournamentPlayerCheatRequest() : base(
            messageType: 1,
            messageId: (int)MessageId.TOURNAMENT_PLAYER_CHEAT_REQUEST)
        { }
    }

    public class TournamentPlayerCheatResponse : BaseMessage
    {
        public long tID { get; set; }
        public List<PlayerRoundCheatDetection> playerRoundList { get; set; }

        public TournamentPlayerCheatResponse() : base(
            messageType: 1,
            messageId: (int)MessageId.TOURNAMENT_PLAYER_CHEAT_RESPONSE)
        { }
    }

    /// <summary>
    /// Asks for one round by roundNo within tID. Its response lists players as
    /// PlayerRoundCheatDetection.
    /// </summary>
    public class TournamentRoundCheatRequest : BaseMessage
    {
        public long tID { get; set; }
        public int roundNo { get; set; }
        public TournamentRoundCheatRequest() : base(
            messageType: 1,
            messageId: (int)MessageId.TOURNAMENT_ROUND_CHEAT_REQUEST)
        { }
    }

    public class TournamentRoundCheatResponse : BaseMessage
    {
        public long tID { get; set; }
        public List<PlayerRoundCheatDetection> playerList { get; set; }

        public TournamentRoundCheatResponse() : base(
            messageType: 1,
            messageId: (int)MessageId.TOURNAMENT_ROUND_CHEAT_RESPONSE)
        { }
    }

    public class WithdrawGameJoinRequest : BaseMessage
    {
        public long gameLinkId { get; set; }
        public WithdrawGameJoinRequest() : base(
            messageType: 1,
            messageId: (int)MessageId.WITHDRAW_GAME_REQUEST)
        { }
    }

    /// <summary>
    /// Repeats gameLinkId and adds a success flag that reads false unless set.
    /// </summary>
    public class WithdrawGameJoinResponse : BaseMessage
    {
        public long gameLinkId { get; set; }
        public bool success { get; set; }
        public WithdrawGameJoinResponse() : base(
            messageType: 1,
            messageId: (int)MessageId.WITHDRAW_GAME_RESPONSE)
        { }
    }
}
