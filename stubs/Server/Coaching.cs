// Stand-in for the chess academy game server: online coaching sessions (scheduled by coaches, listed, edited, cancelled) and their members
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public static partial class Ids
    {
        public const int OnlineScheduleListItem = 1800001;
        public const int MyOnlineCoachingRequest = 1800002;
        public const int MyOnlineCoachingResponse = 1800003;
        public const int CreateCoachingSessionRequest = 1800004;
        public const int CreateCoachingSessionResponse = 1800005;
        public const int UpdateCoachingRequest = 1800006;
        public const int UpdateCoachingResponse = 1800007;
        public const int DeleteCoachingRequest = 1800008;
        public const int DeleteCoachingResponse = 1800009;
        public const int AddOrRemoveParticipant = 1800051;
    }

    // A coaching session; its times are the machine's local time, as the app writes and compares them (DateTime.Now)
    public class CoachingSession
    {
        public long coachingID;
        public int institutionID;
        public string topic;
        public DateTime scheduledTime;
        public long timeDuration;
        public DateTime? endTime; // set by EndCoachingSession
        public List<long> coachList = new List<long>();
        public List<long> invitedPlayers = new List<long>();
        public List<long> optOutPlayers = new List<long>();

        // The app's OnlineScheduleListItem.Status: 0 scheduled, 1 ongoing, 2 completed
        public int Status
        {
            get { return endTime != null ? 2 : scheduledTime > DateTime.Now ? 0 : 1; }
        }

        public bool IsCoach(long playerId)
        {
            return coachList.Contains(playerId);
        }

        public bool IsMember(long playerId)
        {
            return coachList.Contains(playerId) || invitedPlayers.Contains(playerId);
        }
    }

    public partial class State
    {
        private List<CoachingSession> coachingSessions;

        // The seed's sessions start "startInMinutes" from now; "completed" ones ended after their duration
        public List<CoachingSession> CoachingSessions
        {
            get
            {
                if (coachingSessions == null)
                {
                    DateTime now = DateTime.Now;
                    now = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
                    coachingSessions = new List<CoachingSession>();
                    foreach (JObject seed in Seed["coachingSessions"] ?? new JArray())
                    {
                        CoachingSession session = seed.ToObject<CoachingSession>();
                        session.scheduledTime = now.AddMinutes((int)seed["startInMinutes"]);
                        session.timeDuration = (long)seed["durationMinutes"] * 60000;
                        if ((bool?)seed["completed"] ?? false)
                        {
                            session.endTime = session.scheduledTime.AddMilliseconds(session.timeDuration);
                        }
                        coachingSessions.Add(session);
                    }
                }
                return coachingSessions;
            }
        }

        public CoachingSession FindCoaching(long coachingID)
        {
            return CoachingSessions.FirstOrDefault(s => s.coachingID == coachingID);
        }
    }

    public static partial class Messages
    {
        public static string JavaLocalDate(DateTime time)
        {
            return time.ToString("yyyy-MM-dd HH:mm:ss") + ".0";
        }

        // OnlineScheduleListItem: timeInMilli is the time left to the start (the row's countdown), timeTaken the time it ran
        public static JObject CoachingItem(CoachingSession session)
        {
            DateTime now = DateTime.Now;
            JObject item = Nested(Ids.OnlineScheduleListItem, -1);
            item["coachingID"] = session.coachingID;
            item["topic"] = session.topic;
            item["scheduledTime"] = JavaLocalDate(session.scheduledTime);
            item["timeInMilli"] = (long)Math.Max(0, (session.scheduledTime - now).TotalMilliseconds);
            item["status"] = session.Status;
            item["invitedPlayers"] = new JArray(session.invitedPlayers);
            item["optOutPlayers"] = new JArray(session.optOutPlayers);
            item["coachList"] = new JArray(session.coachList);
            item["timeTaken"] = (long)Math.Max(0, ((session.endTime ?? now) - session.scheduledTime).TotalMilliseconds);
            item["timeDuration"] = session.timeDuration;
            item["institutionID"] = session.institutionID;
            return item;
        }
    }

    public partial class GameServer
    {
        private static DateTime fromJavaLocalDate(string javaDate)
        {
            return DateTime.ParseExact(javaDate.Split('.')[0], "yyyy-MM-dd HH:mm:ss", null);
        }

        // The session, when the player is one of its coaches
        private CoachingSession coachedSession(Connection connection, Account account, long coachingID)
        {
            CoachingSession session = state.FindCoaching(coachingID);
            if (session == null || !session.IsCoach(account.playerId))
            {
                Console.WriteLine("#" + connection.Number + " no coaching session " + coachingID + " coached by player " + account.playerId);
                return null;
            }
            return session;
        }

        // The player's sessions of the academy: every one not yet completed, and the completed ones (the history) within the dates
        [Handles(Ids.MyOnlineCoachingRequest)]
        private void onMyOnlineCoaching(Connection connection, Account account, JObject message)
        {
            string startDate = (string)message["startDate"] ?? "", endDate = (string)message["endDate"] ?? "";
            DateTime from = startDate.Length > 0 ? fromJavaLocalDate(startDate) : DateTime.MinValue;
            DateTime to = endDate.Length > 0 ? fromJavaLocalDate(endDate) : DateTime.MaxValue;
            JObject response = frame(connection, Ids.MyOnlineCoachingResponse);
            response["itemList"] = new JArray(state.CoachingSessions
                .Where(s => s.institutionID == connection.InstitutionId && s.IsMember(account.playerId))
                .Where(s => s.Status != 2 || (s.scheduledTime >= from && s.scheduledTime <= to))
                .Select(Messages.CoachingItem));
            response["startDate"] = startDate;
            response["endDate"] = endDate;
            connection.Send(response);
        }

        // A coach schedules a session; an empty scheduledTime starts it now
        [Handles(Ids.CreateCoachingSessionRequest)]
        private void onCreateCoachingSession(Connection connection, Account account, JObject message)
        {
            if (account.userType <= 1)
            {
                Console.WriteLine("#" + connection.Number + " player " + account.playerId + " is no coach");
                return;
            }
            string scheduledTime = (string)message["scheduledTime"] ?? "";
            DateTime now = DateTime.Now;
            CoachingSession session = new CoachingSession
            {
                coachingID = state.CoachingSessions.Select(s => s.coachingID).DefaultIfEmpty(0).Max() + 1,
                institutionID = connection.InstitutionId,
                topic = (string)message["topic"] ?? "",
                scheduledTime = scheduledTime.Length > 0 ? fromJavaLocalDate(scheduledTime) : new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second),
                timeDuration = (long?)message["timeDuration"] ?? 0,
                coachList = message["coachList"]?.ToObject<List<long>>() ?? new List<long>(),
                invitedPlayers = message["invitedPlayers"]?.ToObject<List<long>>() ?? new List<long>()
            };
            state.CoachingSessions.Add(session);
            JObject response = frame(connection, Ids.CreateCoachingSessionResponse);
            response["coachingItem"] = Messages.CoachingItem(session);
            connection.Send(response);
        }

        [Handles(Ids.UpdateCoachingRequest)]
        private void onUpdateCoaching(Connection connection, Account account, JObject message)
        {
            JObject item = (JObject)message["coachingItem"] ?? new JObject();
            CoachingSession session = coachedSession(connection, account, (long?)item["coachingID"] ?? 0);
            if (session == null)
            {
                return;
            }
            string scheduledTime = (string)item["scheduledTime"] ?? "";
            session.topic = (string)item["topic"] ?? session.topic;
            session.scheduledTime = scheduledTime.Length > 0 ? fromJavaLocalDate(scheduledTime) : DateTime.Now;
            session.timeDuration = (long?)item["timeDuration"] ?? session.timeDuration;
            session.coachList = item["coachList"]?.ToObject<List<long>>() ?? session.coachList;
            session.invitedPlayers = item["invitedPlayers"]?.ToObject<List<long>>() ?? session.invitedPlayers;
            JObject response = frame(connection, Ids.UpdateCoachingResponse);
            response["coachingItem"] = Messages.CoachingItem(session);
            connection.Send(response);
        }

        [Handles(Ids.DeleteCoachingRequest)]
        private void onDeleteCoaching(Connection connection, Account account, JObject message)
        {
            CoachingSession session = coachedSession(connection, account, (long?)message["coachingID"] ?? 0);
            if (session == null)
            {
                return;
            }
            state.CoachingSessions.Remove(session);
            JObject response = frame(connection, Ids.DeleteCoachingResponse);
            response["coachingID"] = session.coachingID;
            connection.Send(response);
        }
    }
}
