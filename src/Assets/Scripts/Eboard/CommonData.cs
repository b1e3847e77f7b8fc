using Messages;

// Game time classes and game types under the names the time selection panels use: the numbers of MessageDataConstants.
public class CommonData
{
    public enum GameSubVariation
    {
        Blitz = (int)MessageDataConstants.GameSubVariation.Blitz,
        Rapid = (int)MessageDataConstants.GameSubVariation.Rapid,
        Standard = (int)MessageDataConstants.GameSubVariation.Classic,
        Custom = (int)MessageDataConstants.GameSubVariation.Classic,
        Days = (int)MessageDataConstants.GameSubVariation.DailyChess
    }

    public enum GameType
    {
        Instantaneous = (int)MessageDataConstants.GameType.OneVsOne
    }
}
