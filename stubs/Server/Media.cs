// Stand-in for the chess academy game server: the video call options (the addresses of the signalling, TURN and STUN servers)
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public static partial class Ids
    {
        public const int VideoOptionRequest = 1100086;
        public const int VideoOptionResponse = 1100087;
    }

    public partial class GameServer
    {
        // The seed's video options for the place asked; the addresses are on this machine, where no video service answers
        [Handles(Ids.VideoOptionRequest)]
        private void onVideoOption(Connection connection, Account account, JObject message)
        {
            JObject response = frame(connection, Ids.VideoOptionResponse);
            foreach (JProperty option in ((JObject)state.Seed["videoOption"]).Properties())
            {
                response[option.Name] = option.Value;
            }
            response["videoPlace"] = message["videoPlace"] ?? 0;
            connection.Send(response);
        }
    }
}
