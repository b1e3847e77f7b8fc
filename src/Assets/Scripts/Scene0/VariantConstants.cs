using CommonLib;
using Messages;

// Server numbers under the names some variants use. Where MessageDataConstants holds the same set, the same numbers.

// The arbiter's resolution of a call (winType of the resolution and of the call history; -1 = none)
public enum ArbiterResult
{
    DRAW,
    WHITE_WIN,
    BLACK_WIN,
    WHITE_FORFEIT,
    BLACK_FORFEIT,
    BOTH_FORFEIT
}

// A tournament arbiter's arbiterType: the index of its name in MessageDataConstants.ArbiterTypeList
public enum ArbiterType
{
    HEAD_ARBITER,
    ASST_ARBITER,
    ARBITER
}

// The result of a pairing (PairingItem.gameStatus), as PairingLinkForGameResultUpdate sets it
public enum ResultDefines
{
    White = (int)MessageDataConstants.PairingLinkStatus.Team1Wins,
    Black = 3,
    ForfeitWhite = 5,
    ForfeitBlack = 6,
    ForfeitBoth = (int)MessageDataConstants.PairingLinkStatus.BothForfeitLoss
}

// A game link's linkStatus (GameOver), and a game end's gameStatus (the pairing results)
public enum GameStatus
{
    GameOver = (int)MessageDataConstants.GAME_LINK_STATUS.GameOver,
    Draw = (int)MessageDataConstants.PairingLinkStatus.Draw,
    WhiteResign = (int)ResultDefines.ForfeitWhite,
    BlackResign = (int)ResultDefines.ForfeitBlack,
    ExceedMaxMoves = (int)ResultDefines.ForfeitBoth
}

// TournamentInfo.resultScoreType
public enum TournamentResult
{
    STANDARD = (int)MessageDataConstants.ResultScoreType.HalfOne,
    BLITZ = (int)MessageDataConstants.ResultScoreType.TwoZero
}

public enum TournamentResultScoreType
{
    TWO_POINT_ZERO = (int)MessageDataConstants.ResultScoreType.HalfOne,
    TWO_POINT_ONE = (int)MessageDataConstants.ResultScoreType.HalfOne,
    THREE_POINT_ZERO = (int)MessageDataConstants.ResultScoreType.TwoZero
}

// TournamentInfo.pairingColourType
public enum PlayerPairingColorType
{
    FORCED_SURE_BALANCED = (int)MessageDataConstants.PairingColourType.AlwaysSameColour
}

public class TournamentConstants
{
    // A player's result in a game (PlayerGameCheatDetection.result), as a game end's winState
    public enum TournamentResultType
    {
        WINNER = 1,
        DRAW = (int)MessageDataConstants.GameEndStatus.Draw
    }
}

public class TournamentDefines
{
    // TournamentItem.tType
    public enum TournamentType
    {
        INDIVIDUAL_CHAMPIONSHIP = (int)MessageDataConstants.TournamentType.Normal,
        TEAM_CHAMPIONSHIP = (int)MessageDataConstants.TournamentType.TEAM
    }
}

// A player's progress on a question given in an online coaching (OnlineCoachingPlayer.status)
public enum TaskSolutionStatus
{
    Picked = (int)MessageDataConstants.PlayerPuzzleStatus.NotPicked,
    Solving = (int)MessageDataConstants.PlayerPuzzleStatus.Picked,
    Solved = (int)MessageDataConstants.PlayerPuzzleStatus.Submitted
}

public enum PlayerTaskStatus
{
    pending = (int)MessageDataConstants.PlayerPuzzleStatus.NotPicked,
    trying = (int)MessageDataConstants.PlayerPuzzleStatus.Picked,
    completed = (int)MessageDataConstants.PlayerPuzzleStatus.Submitted
}

// OnlineScheduleListItem.status of a coaching that is over
public enum OnlineSheduleStatus
{
    COMPLETED = 2
}

// PlayerInfo.userType: above this, a coach or an academy's staff
public static class UserType
{
    public const int Viewer = (int)PlayerInfo.Privilege.Player;
}

public enum PlayerType
{
    coach = (int)PlayerInfo.Privilege.Player
}

public static class ParticipantsPopupSlidePos
{
    public const int slideLeft = MessageDataConstants.PopupSlidingDirection.Left;
}
