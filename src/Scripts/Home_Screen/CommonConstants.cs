/// <summary>
/// Holds a shared constant equal to three times ValueConstants.ONE_HOUR.
/// </summary>
public class CommonConstants
{
    public const long SECONDS_IN_THREE_HOURS = 3 * ValueConstants.ONE_HOUR;
}
