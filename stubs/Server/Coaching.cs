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
        public const int PlayerCoachingJoin = 1800012;
        public const int StartOnlineCoaching = 1800013;
        public const int SetupFen = 1800014;
        public const int MakeCoachMove = 1800015;
        public const int DeleteCoachMove = 1800016;
        public const int SelectAMove = 1800017;
        public const int MoveNAG = 1800018;
        public const int MoveAnnotation = 1800019;
        public const int CoachPgnSoFar = 1800020;
        public const int StudentPgnSoFar = 1800021;
        public const int DrawArrow = 1800022;
        public const int DeleteArrow = 1800023;
        public const int FlipBoard = 1800024;
        public const int CoachingSelectedSquares = 1800025;
        public const int MuteAllUsers = 1800026;
        public const int SwitchOffAllStudentsVideo = 1800027;
        public const int UnmuteUser = 1800028;
        public const int RaiseHand = 1800029;
        public const int AssignCoachingTask = 1800031;
        public const int AppendCoachingTask = 1800032;
        public const int TryingTaskAnswerRequest = 1800034;
        public const int TryingTaskAnswerResponse = 1800035;
        public const int SubmitTaskAnswerRequest = 1800036;
        public const int StudentSubmittedTask = 1800037;
        public const int SubmitTaskAnswerResponse = 1800038;
        public const int PickTask = 1800039;
        public const int EndTask = 1800040;
        public const int EndTaskResponse = 1800041;
        public const int DeleteTask = 1800042;
        public const int ExitTaskSession = 1800043;
        public const int OnlineCoachingTaskChat = 1800044;
        public const int SubmittedTaskAnswer = 1800045;
        public const int TaskDiscussion = 1800046;
        public const int TaskDiscussionVariation = 1800047;
        public const int TaskHistoryRequest = 1800049;
        public const int TaskHistoryResponse = 1800050;
        public const int AddOrRemoveParticipant = 1800051;
        public const int JoinSession = 1800052;
        public const int LeaveSession = 1800053;
        public const int OnlineCoachingPlayer = 1800054;
        public const int OnlineCoachingChat = 1800055;
        public const int EndCoachingSession = 1800056;
        public const int TakeControl = 1800058;
        public const int GoLive = 1800059;
        public const int CoachingTopicChange = 1800060;
        public const int CoachMute = 1800061;
        public const int CoachVideoOff = 1800062;
        public const int PresentBoardState = 1800063;
        public const int OnCoachingReconnection = 1800064;
        public const int CoachingHistoryViewRequest = 1800068;
        public const int CoachingHistoryViewResponse = 1800069;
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
        // The live session: who is at the table, the board the controlling coach presents
        public List<long> present = new List<long>();
        public JObject boardState;
        public bool isLive, muteMembers, switchOffMembersVideo;
        public List<long> unmutedPlayers = new List<long>(), mutedCoaches = new List<long>(), videoOffCoaches = new List<long>(), raisedHandList = new List<long>();
        public List<JObject> chats = new List<JObject>(); // OnlineCoachingChat
        public List<CoachingTask> tasks = new List<CoachingTask>();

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

    // A task of a session: the question (CoachingTaskMessage), each assignee's work (OnlineCoachingPlayer), its discussion once ended (the seed's as they are)
    public class CoachingTask
    {
        public JObject task;
        public bool ended;
        public Dictionary<long, JObject> participants = new Dictionary<long, JObject>();
        public List<JObject> chatList = new List<JObject>();
        public List<JObject> variationList = new List<JObject>();
        public long assignedAt = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); // a task never picked counts its time from here

        public int TaskID { get { return (int)task["taskID"]; } }

        public List<string[]> Answers
        {
            get
            {
                return (task["answerList"] as JArray ?? new JArray()).Where(a => ((int?)a["invalidMoveNo"] ?? 0) == 0) // a choice marked wrong is no answer
                    .Select(a => ((string)a["moveNames"] ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToList();
            }
        }
    }

    public partial class State
    {
        private List<CoachingSession> coachingSessions;

        // The seed's sessions start "startInMinutes" from the server's start; "completed" ones ended after their duration
        public List<CoachingSession> CoachingSessions
        {
            get
            {
                if (coachingSessions == null)
                {
                    DateTime now = Started.ToLocalTime();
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

        // The running session a player is at the table of, for CurrentGameInfo at login
        public long RunningCoachingOf(long playerId)
        {
            return CoachingSessions.FirstOrDefault(s => s.Status == 1 && s.present.Contains(playerId))?.coachingID ?? 0;
        }
    }

    public static partial class Messages
    {
        // The board a session starts with: the initial position, the topic, no coach in control
        public static JObject BoardState(CoachingSession session)
        {
            if (session.boardState == null)
            {
                session.boardState = Nested(Ids.PresentBoardState, -1);
                session.boardState["coachingID"] = session.coachingID;
                session.boardState["controllingCoachID"] = session.coachList.FirstOrDefault();
                session.boardState["fen"] = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1";
                session.boardState["topic"] = session.topic;
                session.boardState["coachPgnSoFar"] = "";
                session.boardState["studentPgnSoFar"] = "";
                session.boardState["selectedLink"] = "";
                session.boardState["arrowsList"] = new JArray();
                session.boardState["isWhiteAtTheBottom"] = true;
            }
            return session.boardState;
        }

        public static string JavaLocalDate(DateTime time)
        {
            return time.ToString("yyyy-MM-dd HH:mm:ss") + ".0";
        }

        // TaskDiscussion: the task, its participants, their submitted answers grouped, the discussion
        public static JObject TaskDiscussion(CoachingSession session, CoachingTask task)
        {
            JObject discussion = Nested(Ids.TaskDiscussion, -1);
            discussion["task"] = task.task;
            discussion["participants"] = new JArray(task.participants.Values);
            discussion["submittedAnswers"] = new JArray(task.participants.Values
                .SelectMany(p => (p["submittedVariations"] as JArray ?? new JArray()).Select(v => new { v, player = (long)p["playerId"] }))
                .GroupBy(x => (string)x.v["moveNames"] ?? "")
                .Select(g =>
                {
                    JObject answer = Nested(Ids.SubmittedTaskAnswer, -1);
                    answer["answer"] = g.First().v;
                    answer["submittedPlayers"] = new JArray(g.Select(x => x.player).Distinct());
                    return answer;
                }));
            discussion["chatList"] = new JArray(task.chatList);
            discussion["variationList"] = new JArray(task.variationList);
            return discussion;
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
    
        // A member joins a running session at the game table; the other players there hear of a coach joining
        [Handles(Ids.JoinSession)]
        private void onJoinSession(Connection connection, Account account, JObject message)
        {
            CoachingSession session = state.FindCoaching((long?)message["coachingID"] ?? 0);
            if (session == null || session.Status != 1 || !session.IsMember(account.playerId))
            {
                Console.WriteLine("#" + connection.Number + " no running coaching session " + message["coachingID"] + " for player " + account.playerId);
                return;
            }
            if (!session.present.Contains(account.playerId))
            {
                session.present.Add(account.playerId);
            }
            JObject start = frame(connection, Ids.StartOnlineCoaching);
            start["coachingItem"] = Messages.CoachingItem(session);
            start["boardState"] = Messages.BoardState(session);
            connection.Send(start);
            if (session.IsCoach(account.playerId))
            {
                JObject join = frame(connection, Ids.JoinSession);
                join["coachingID"] = session.coachingID;
                join["joiningPlayer"] = account.playerId;
                relay(session, join, connection);
            }
        }

        // A message to the players at the session's table (not to the sending connection)
        private void relay(CoachingSession session, JObject message, Connection except)
        {
            foreach (Connection other in session.present.SelectMany(connectionsOf).Where(c => c != except))
            {
                JObject copy = (JObject)message.DeepClone();
                copy["sessionId"] = other.SessionId;
                other.Send(copy);
            }
        }
    
        // The session the message names, when the player is at its table
        private CoachingSession presentSession(Connection connection, Account account, JObject message)
        {
            CoachingSession session = state.FindCoaching((long?)(message["coachingID"] ?? message["coachindID"]) ?? 0);
            if (session == null || !session.present.Contains(account.playerId))
            {
                Console.WriteLine("#" + connection.Number + " player " + account.playerId + " is not at coaching session " + (message["coachingID"] ?? message["coachindID"]));
                return null;
            }
            return session;
        }

        private void sendTo(IEnumerable<long> playerIds, JObject message)
        {
            foreach (Connection other in playerIds.Distinct().SelectMany(connectionsOf))
            {
                JObject copy = (JObject)message.DeepClone();
                copy["sessionId"] = other.SessionId;
                other.Send(copy);
            }
        }

        private static void setFlag(List<long> list, long playerId, bool on)
        {
            list.Remove(playerId);
            if (on)
            {
                list.Add(playerId);
            }
        }

        // From the controlling coach only (every joiner sends GoLive and PresentBoardState): the board as presented, stored and relayed
        [Handles(Ids.SetupFen)]
        [Handles(Ids.MakeCoachMove)]
        [Handles(Ids.DeleteCoachMove)]
        [Handles(Ids.SelectAMove)]
        [Handles(Ids.MoveNAG)]
        [Handles(Ids.MoveAnnotation)]
        [Handles(Ids.CoachPgnSoFar)]
        [Handles(Ids.StudentPgnSoFar)]
        [Handles(Ids.DrawArrow)]
        [Handles(Ids.DeleteArrow)]
        [Handles(Ids.FlipBoard)]
        [Handles(Ids.CoachingSelectedSquares)]
        [Handles(Ids.GoLive)]
        [Handles(Ids.CoachingTopicChange)]
        [Handles(Ids.PresentBoardState)]
        private void onPresentedBoard(Connection connection, Account account, JObject message)
        {
            CoachingSession session = presentSession(connection, account, message);
            if (session == null)
            {
                return;
            }
            JObject board = Messages.BoardState(session);
            if ((long?)board["controllingCoachID"] != account.playerId)
            {
                Console.WriteLine("#" + connection.Number + " player " + account.playerId + " does not control coaching session " + session.coachingID);
                return;
            }
            switch ((int)message["messageId"])
            {
                case Ids.SetupFen:
                    board["fen"] = message["fen"];
                    break;
                case Ids.MakeCoachMove:
                case Ids.DeleteCoachMove:
                case Ids.SelectAMove:
                    board["selectedLink"] = message["selectedLink"];
                    break;
                case Ids.CoachPgnSoFar:
                    board["coachPgnSoFar"] = message["pgn"];
                    break;
                case Ids.StudentPgnSoFar:
                    board["studentPgnSoFar"] = message["pgn"];
                    break;
                case Ids.DrawArrow:
                    ((JArray)board["arrowsList"]).Add(message["arrow"]);
                    break;
                case Ids.DeleteArrow:
                    List<string> squares = message["squareNameList"]?.ToObject<List<string>>() ?? new List<string>();
                    // the arrows named by their squares ("e2e4"), or all of them
                    board["arrowsList"] = new JArray(((JArray)board["arrowsList"]).Where(a => squares.Count > 0 && !squares.Contains((string)a["squareNames"])));
                    break;
                case Ids.FlipBoard:
                    board["isWhiteAtTheBottom"] = message["whiteAtTheBottom"];
                    break;
                case Ids.CoachingSelectedSquares:
                    board["selectedSquare"] = message.DeepClone();
                    break;
                case Ids.GoLive:
                    session.isLive = (bool?)message["isLive"] ?? false;
                    break;
                case Ids.CoachingTopicChange:
                    board["topic"] = message["topic"];
                    break;
                case Ids.PresentBoardState:
                    message["controllingCoachID"] = account.playerId;
                    session.boardState = (JObject)message.DeepClone();
                    break;
            }
            relay(session, message, connection);
        }

        [Handles(Ids.TakeControl)]
        private void onTakeControl(Connection connection, Account account, JObject message)
        {
            CoachingSession session = presentSession(connection, account, message);
            if (session == null || !session.IsCoach(account.playerId))
            {
                return;
            }
            Messages.BoardState(session)["controllingCoachID"] = account.playerId;
            message["controllingCoachID"] = account.playerId;
            relay(session, message, connection);
        }

        // Stored where they change the session, and relayed to the table
        [Handles(Ids.MuteAllUsers)]
        [Handles(Ids.SwitchOffAllStudentsVideo)]
        [Handles(Ids.UnmuteUser)]
        [Handles(Ids.RaiseHand)]
        [Handles(Ids.CoachMute)]
        [Handles(Ids.CoachVideoOff)]
        [Handles(Ids.TaskDiscussionVariation)]
        [Handles(Ids.DeleteTask)]
        [Handles(Ids.ExitTaskSession)]
        private void onSessionChange(Connection connection, Account account, JObject message)
        {
            CoachingSession session = presentSession(connection, account, message);
            if (session == null)
            {
                return;
            }
            int messageId = (int)message["messageId"];
            bool coach = session.IsCoach(account.playerId);
            if (!coach && messageId != Ids.RaiseHand && messageId != Ids.TaskDiscussionVariation)
            {
                Console.WriteLine("#" + connection.Number + " player " + account.playerId + " is no coach of session " + session.coachingID);
                return;
            }
            switch (messageId)
            {
                case Ids.MuteAllUsers:
                    session.muteMembers = (bool?)message["mute"] ?? false;
                    session.unmutedPlayers.Clear();
                    break;
                case Ids.SwitchOffAllStudentsVideo:
                    session.switchOffMembersVideo = (bool?)message["isVideoOff"] ?? false;
                    break;
                case Ids.UnmuteUser:
                    setFlag(session.unmutedPlayers, (long?)message["selectedPlayerId"] ?? 0, !((bool?)message["mute"] ?? true));
                    break;
                case Ids.RaiseHand:
                    setFlag(session.raisedHandList, coach ? (long?)message["raisedHandUser"] ?? 0 : account.playerId, (bool?)message["raiseStatus"] ?? false);
                    break;
                case Ids.CoachMute:
                    setFlag(session.mutedCoaches, (long?)message["coachID"] ?? 0, (bool?)message["mute"] ?? false);
                    break;
                case Ids.CoachVideoOff:
                    setFlag(session.videoOffCoaches, (long?)message["coachID"] ?? 0, (bool?)message["isVideoOff"] ?? false);
                    break;
                case Ids.TaskDiscussionVariation:
                    session.tasks.FirstOrDefault(t => t.TaskID == ((int?)message["taskID"] ?? 0))?.variationList.Add((JObject)message["variation"]);
                    break;
                case Ids.DeleteTask:
                    List<int> taskIds = message["taskIDList"]?.ToObject<List<int>>() ?? new List<int>();
                    session.tasks.RemoveAll(t => taskIds.Contains(t.TaskID));
                    break;
            }
            relay(session, message, connection);
        }

        // Chats, leaving and ending: to the whole table, the sender included
        [Handles(Ids.OnlineCoachingChat)]
        [Handles(Ids.OnlineCoachingTaskChat)]
        [Handles(Ids.LeaveSession)]
        [Handles(Ids.EndCoachingSession)]
        private void onToTheTable(Connection connection, Account account, JObject message)
        {
            int messageId = (int)message["messageId"];
            if (messageId == Ids.OnlineCoachingChat)
            {
                message["coachingID"] = message["sourceID"];
            }
            CoachingSession session = presentSession(connection, account, message);
            if (session == null || (messageId == Ids.EndCoachingSession && !session.IsCoach(account.playerId)))
            {
                return;
            }
            List<long> table = session.present.ToList();
            switch (messageId)
            {
                case Ids.OnlineCoachingChat:
                    message.Remove("coachingID");
                    message["chatId"] = session.chats.Count + session.tasks.Sum(t => t.chatList.Count) + 1;
                    session.chats.Add(message);
                    break;
                case Ids.OnlineCoachingTaskChat:
                    CoachingTask task = session.tasks.FirstOrDefault(t => t.TaskID == ((int?)message["taskID"] ?? 0));
                    if (task == null)
                    {
                        return;
                    }
                    message["chat"]["chatId"] = session.chats.Count + session.tasks.Sum(t => t.chatList.Count) + 1;
                    task.chatList.Add((JObject)message["chat"]);
                    break;
                case Ids.LeaveSession:
                    message["leavingPlayer"] = account.playerId;
                    session.present.Remove(account.playerId);
                    break;
                case Ids.EndCoachingSession:
                    message["coachID"] = account.playerId;
                    session.endTime = DateTime.Now;
                    session.present.Clear();
                    break;
            }
            message["playerId"] = account.playerId;
            sendTo(table, message);
        }

        // A coach changes the members at the table: stored, sent to the table (the coach's own view follows it) and to the players added or removed
        [Handles(Ids.AddOrRemoveParticipant)]
        private void onAddOrRemoveParticipant(Connection connection, Account account, JObject message)
        {
            CoachingSession session = presentSession(connection, account, message);
            if (session == null || !session.IsCoach(account.playerId))
            {
                return;
            }
            List<long> adding = message["addingList"]?.ToObject<List<long>>() ?? new List<long>();
            List<long> removing = message["removingList"]?.ToObject<List<long>>() ?? new List<long>();
            foreach (long playerId in adding)
            {
                Account added = state.FindAccount(playerId);
                if (added != null && !session.IsMember(playerId))
                {
                    (added.userType > 1 ? session.coachList : session.invitedPlayers).Add(playerId);
                }
            }
            foreach (long playerId in removing.Where(p => p != account.playerId))
            {
                session.coachList.Remove(playerId);
                session.invitedPlayers.Remove(playerId);
            }
            List<long> told = session.present.Concat(adding).Concat(removing).ToList();
            session.present.RemoveAll(p => !session.IsMember(p));
            message["playerId"] = account.playerId;
            sendTo(told, message);
        }

        // A player back after a restart rejoins the session it was at (CurrentGameInfo.coachingID)
        [Handles(Ids.PlayerCoachingJoin)]
        private void onPlayerCoachingJoin(Connection connection, Account account, JObject message)
        {
            CoachingSession session = presentSession(connection, account, message);
            if (session == null || session.Status != 1)
            {
                return;
            }
            JObject reconnection = frame(connection, Ids.OnCoachingReconnection);
            reconnection["coachingItem"] = Messages.CoachingItem(session);
            reconnection["boardState"] = Messages.BoardState(session);
            reconnection["isLive"] = session.isLive;
            reconnection["muteMembers"] = session.muteMembers;
            reconnection["switchOffMembersVideo"] = session.switchOffMembersVideo;
            reconnection["unmutedPlayers"] = new JArray(session.unmutedPlayers);
            reconnection["mutedCoaches"] = new JArray(session.mutedCoaches);
            reconnection["videoOffCoaches"] = new JArray(session.videoOffCoaches);
            reconnection["raisedHandList"] = new JArray(session.raisedHandList);
            reconnection["chatList"] = new JArray(session.chats);
            reconnection["unsolvedTaskList"] = new JArray(session.tasks.Where(t => !t.ended && (session.IsCoach(account.playerId) || t.participants.ContainsKey(account.playerId)))
                .Select(t => taskFor(t, account.playerId)));
            reconnection["completedTaskList"] = new JArray(session.tasks.Where(t => t.ended).Select(t => Messages.TaskDiscussion(session, t)));
            reconnection["currentlyActiveTask"] = 0;
            connection.Send(reconnection);
        }

        // The task as one player sees it: a student's own work in mySolution
        private static JObject taskFor(CoachingTask task, long playerId)
        {
            JObject copy = (JObject)task.task.DeepClone();
            copy["mySolution"] = task.participants.TryGetValue(playerId, out JObject mine) ? mine : null;
            return copy;
        }

        [Handles(Ids.CoachingHistoryViewRequest)]
        private void onCoachingHistoryView(Connection connection, Account account, JObject message)
        {
            CoachingSession session = state.FindCoaching((long?)message["coachingID"] ?? 0);
            if (session == null || session.Status != 2 || !session.IsMember(account.playerId))
            {
                Console.WriteLine("#" + connection.Number + " no completed coaching session " + message["coachingID"] + " for player " + account.playerId);
                return;
            }
            JObject response = frame(connection, Ids.CoachingHistoryViewResponse);
            response["coachingItem"] = Messages.CoachingItem(session);
            response["chatList"] = new JArray(session.chats);
            response["completedTaskList"] = new JArray(session.tasks.Where(t => t.ended).Select(t => Messages.TaskDiscussion(session, t)));
            connection.Send(response);
        }

        [Handles(Ids.TaskHistoryRequest)]
        private void onTaskHistory(Connection connection, Account account, JObject message)
        {
            CoachingSession session = state.FindCoaching((long?)message["coachingID"] ?? 0);
            if (session == null || !session.IsMember(account.playerId))
            {
                return;
            }
            JObject response = frame(connection, Ids.TaskHistoryResponse);
            response["coachingID"] = session.coachingID;
            response["taskList"] = new JArray(session.tasks.Where(t => t.ended).Select(t => Messages.TaskDiscussion(session, t)));
            connection.Send(response);
        }

        // A coach assigns tasks, numbered after the session's last: to the coaches and the assignees at the table
        [Handles(Ids.AssignCoachingTask)]
        [Handles(Ids.AppendCoachingTask)]
        private void onAssignCoachingTask(Connection connection, Account account, JObject message)
        {
            CoachingSession session = presentSession(connection, account, message);
            if (session == null || !session.IsCoach(account.playerId))
            {
                return;
            }
            List<long> assignees = new List<long>();
            foreach (JObject task in message["taskList"] as JArray ?? new JArray())
            {
                task["taskID"] = session.tasks.Select(t => t.TaskID).DefaultIfEmpty(0).Max() + 1;
                task["coachingID"] = session.coachingID;
                CoachingTask added = new CoachingTask { task = task };
                foreach (long playerId in task["assignedUsers"]?.ToObject<List<long>>() ?? new List<long>())
                {
                    Account assignee = state.FindAccount(playerId);
                    if (assignee == null)
                    {
                        continue;
                    }
                    JObject work = Messages.Nested(Ids.OnlineCoachingPlayer, playerId);
                    work["name"] = assignee.name;
                    work["coachingID"] = session.coachingID;
                    work["status"] = 1; // the app's TaskSolutionStatus: 1 assigned, 2 solving, 3 solved
                    work["timeTaken"] = 0;
                    work["myScore"] = 0;
                    work["wrongAttempts"] = new JArray();
                    work["submittedVariations"] = new JArray();
                    added.participants[playerId] = work;
                    assignees.Add(playerId);
                }
                session.tasks.Add(added);
            }
            message["playerId"] = account.playerId;
            sendTo(session.present.Where(p => session.IsCoach(p) || assignees.Contains(p)), message);
        }

        private CoachingTask assignedTask(Connection connection, Account account, JObject message, out CoachingSession session, out JObject work)
        {
            work = null;
            session = presentSession(connection, account, message);
            CoachingTask task = session?.tasks.FirstOrDefault(t => t.TaskID == ((int?)message["taskID"] ?? 0) && !t.ended);
            if (task == null || !task.participants.TryGetValue(account.playerId, out work))
            {
                Console.WriteLine("#" + connection.Number + " no open task " + message["taskID"] + " for player " + account.playerId);
                return null;
            }
            return task;
        }

        [Handles(Ids.PickTask)]
        private void onPickTask(Connection connection, Account account, JObject message)
        {
            CoachingTask task = assignedTask(connection, account, message, out CoachingSession session, out JObject work);
            if (task == null)
            {
                return;
            }
            work["status"] = 2;
            work["receivedTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            message["pickedPlayer"] = account.playerId;
            sendTo(session.present.Where(session.IsCoach), message);
        }

        // A student's answer so far: the coaches see it live; the student hears whether it follows a stored answer
        [Handles(Ids.TryingTaskAnswerRequest)]
        private void onTryingTaskAnswer(Connection connection, Account account, JObject message)
        {
            CoachingTask task = assignedTask(connection, account, message, out CoachingSession session, out JObject work);
            if (task == null)
            {
                return;
            }
            message["playingPlayer"] = account.playerId;
            sendTo(session.present.Where(session.IsCoach), message);
            string[] moves = ((string)message["tryingAnswer"]?["moveNames"] ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
            List<string[]> answers = task.Answers;
            List<string[]> following = answers.Where(a => a.Length >= moves.Length && a.Take(moves.Length).SequenceEqual(moves)).ToList();
            bool isValid = answers.Count == 0 || following.Count > 0;
            if (!isValid)
            {
                ((JArray)work["wrongAttempts"]).Add(message["tryingAnswer"]);
            }
            JObject response = frame(connection, Ids.TryingTaskAnswerResponse);
            response["taskID"] = task.TaskID;
            response["coachingID"] = session.coachingID;
            response["isValid"] = isValid;
            response["bestMove"] = moves.Length % 2 == 1 ? string.Join(" ", following.Where(a => a.Length > moves.Length).Select(a => a[moves.Length]).Distinct()) : "";
            connection.Send(response);
        }

        [Handles(Ids.SubmitTaskAnswerRequest)]
        private void onSubmitTaskAnswer(Connection connection, Account account, JObject message)
        {
            CoachingTask task = assignedTask(connection, account, message, out CoachingSession session, out JObject work);
            if (task == null)
            {
                return;
            }
            work["status"] = 3;
            work["submittedVariations"] = message["answer"] ?? new JArray();
            work["timeTaken"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - ((long?)work["receivedTime"] ?? task.assignedAt);
            work["myScore"] = answerScore(task.task, ((JArray)work["submittedVariations"]).Count, ((JArray)work["wrongAttempts"]).Count, (long)work["timeTaken"], null);
            JObject response = frame(connection, Ids.SubmitTaskAnswerResponse);
            response["taskID"] = task.TaskID;
            response["coachingID"] = session.coachingID;
            response["submitType"] = message["submitType"] ?? 0;
            response["success"] = true;
            connection.Send(response);
            JObject submitted = frame(connection, Ids.StudentSubmittedTask);
            submitted["taskID"] = task.TaskID;
            submitted["solution"] = work;
            sendTo(session.present.Where(session.IsCoach), submitted);
        }

        // A coach ends tasks: each one's discussion to the whole table
        [Handles(Ids.EndTask)]
        private void onEndTask(Connection connection, Account account, JObject message)
        {
            CoachingSession session = presentSession(connection, account, message);
            if (session == null || !session.IsCoach(account.playerId))
            {
                return;
            }
            List<int> taskIds = message["taskIDList"]?.ToObject<List<int>>() ?? new List<int>();
            List<CoachingTask> ended = session.tasks.Where(t => !t.ended && taskIds.Contains(t.TaskID)).ToList();
            ended.ForEach(t => t.ended = true);
            JObject response = frame(connection, Ids.EndTaskResponse);
            response["coachingID"] = session.coachingID;
            response["endType"] = message["endType"] ?? 0;
            response["taskList"] = new JArray(ended.Select(t => Messages.TaskDiscussion(session, t)));
            sendTo(session.present, response);
        }
    }
}
