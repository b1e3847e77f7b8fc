/*
 * Exposes the current player's id from CommonLib.PlayerInfo, read on every access.
 */
namespace CRM
{
    public static class UserInfo
    {
        public static long userID
        {
            get { return CommonLib.PlayerInfo.Instance.playerId; }
        }
    }
}
