// Stand-in for the chess academy game server: an arbiter in an on-going call invites the tournament's other arbiters into it (the calls are Arbiter.cs's)
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public partial class GameServer
    {
        // The invited arbiters join the call's callingArbiterList; the news goes where the call's does, and each invited arbiter's app tells its arbiter
        [Handles(Ids.ArbiterCallingAnotherArbiter)]
        private void onArbiterCallingAnotherArbiter(Connection connection, Account account, JObject request)
        {
            ArbiterCall call = state.FindCall((long?)request["tID"] ?? 0, (int?)request["callID"] ?? 0);
            if (call == null || call.status != CallStatus.OnGoing || !call.attendingArbiters.Contains(account.playerId)) return;
            Tournament t = state.FindTournament(call.tID);
            foreach (long invited in (request["callingArbiters"] as JArray ?? new JArray()).Select(a => (long)a))
            {
                if (arbitersOf(t).Contains(invited) && !call.attendingArbiters.Contains(invited) && !call.callingArbiters.Contains(invited))
                {
                    call.callingArbiters.Add(invited);
                }
            }
            sendOnGoing(call);
        }
    }
}
