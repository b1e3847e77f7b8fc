// Stand-in for the chess academy game server: arbiter calls at a running tournament's boards (numbered per tournament; requested, on-going, ended), from the seed's arbiterCallMessages
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public static partial class Ids
    {
        public const int TournamentGameInfo = 1400024;
        public const int ArbiterCallRequest = 1400028;
        public const int ArbiterCallResponse = 1400029;
        public const int OnGoingArbiterCall = 1400030;
        public const int ArbiterCallHistory = 1400031;
        public const int ArbiterCallBoardHistory = 1400032;
        public const int ArbiterCallingAnotherArbiter = 1400033;
        public const int ArbiterMessageRespond = 1400034;
        public const int ArbiterCallJoinRequest = 1400035;
        public const int ArbiterCallJoinFailure = 1400036;
        public const int ArbiterCallPopup = 1400037;
        public const int ArbiterResolutionSelection = 1400039;
        public const int ArbiterMute = 1400040;
        public const int ArbiterTakeControl = 1400041;
        public const int ArbiterLeaveCall = 1400042;
        public const int ArbiterEndCall = 1400043;
        public const int ArbiterCallStateRequest = 1400044;
        public const int CurrentArbiterCallState = 1400045;
        public const int CompletedCallIDList = 1400047;
        public const int GetArbiterCallHistory = 1400048;
        public const int ArbiterCallHistoryResponse = 1400049;
        public const int CancelArbiterCallRequest = 1400050;
        public const int CancelArbiterCallResponse = 1400051;
        public const int PredefinedArbiterQuestion = 1600044;
        public const int GetArbiterCallPredefinedMessages = 1600045;
        public const int ArbiterCallPredefinedMessages = 1600046;
        public const int MuteTournamentPlayer = 1600048;
    }

    public enum CallStatus { Requested, OnGoing, Ended }

    // A player's call at a tournament board: callType 0 calls an arbiter to the board (its clocks stop), another is the index of a predefined question
    public class ArbiterCall
    {
        public long tID;
        public int callID; // numbered per tournament, from 1
        public long boardId;
        public int callType;
        public long callingPerson;
        public CallStatus status;
        public long whiteTimeRemaining, blackTimeRemaining; // the clocks when it was called
        public int moveNumber;
        public long requestedAt, joinedAt, endedAt; // epoch ms
        public List<long> attendingArbiters = new List<long>();
        public List<long> callingArbiters = new List<long>(); // arbiters invited into it
        public long controllingArbiter;
        public JObject resolution; // the last ArbiterResolutionSelection (winType, time changes, conclusionMessage)
        public bool cancelled; // withdrawn by its caller before an arbiter joined: ended, in no history

        public int TimeTakenInSecs { get { return joinedAt == 0 ? 0 : (int)(((endedAt == 0 ? State.Now : endedAt) - joinedAt) / 1000); } }
    }

    public partial class State
    {
        public readonly List<ArbiterCall> ArbiterCalls = new List<ArbiterCall>();

        public JObject ArbiterCallMessages { get { return (JObject)Seed["arbiterCallMessages"]; } }

        public int NextCallId(long tID)
        {
            return ArbiterCalls.Count(c => c.tID == tID) + 1;
        }

        // The tournament's ended calls' numbers, cancelled ones included (the app counts a caller's place in the queue from them)
        public List<int> CompletedCallIds(long tID)
        {
            return ArbiterCalls.Where(c => c.tID == tID && c.status == CallStatus.Ended).Select(c => c.callID).OrderBy(id => id).ToList();
        }

        // The board's calls not ended yet: waiting ones, and the one arbiters are in
        public List<ArbiterCall> OpenCallsOf(long boardId)
        {
            return ArbiterCalls.Where(c => c.boardId == boardId && c.status != CallStatus.Ended).ToList();
        }

        public ArbiterCall FindCall(long tID, int callID)
        {
            return ArbiterCalls.FirstOrDefault(c => c.tID == tID && c.callID == callID);
        }
    }

    public static partial class Messages
    {
        public static JObject ArbiterCallResponse(ArbiterCall call)
        {
            JObject response = Nested(Ids.ArbiterCallResponse, -1);
            response["tID"] = call.tID;
            response["callID"] = call.callID;
            response["boardId"] = call.boardId;
            response["callType"] = call.callType;
            response["callingPerson"] = call.callingPerson;
            response["whiteTimeRemaining"] = call.whiteTimeRemaining;
            response["blackTimeRemaining"] = call.blackTimeRemaining;
            response["moveNumber"] = call.moveNumber;
            return response;
        }

        public static JObject OnGoingArbiterCall(ArbiterCall call)
        {
            JObject onGoing = Nested(Ids.OnGoingArbiterCall, -1);
            onGoing["callResponse"] = ArbiterCallResponse(call);
            onGoing["attendingArbiters"] = new JArray(call.attendingArbiters);
            onGoing["timeTakenInSecs"] = call.TimeTakenInSecs;
            onGoing["callingArbiterList"] = new JArray(call.callingArbiters);
            onGoing["controllingArbiter"] = call.controllingArbiter;
            return onGoing;
        }

        public static JObject ArbiterCallHistory(ArbiterCall call)
        {
            JObject history = Nested(Ids.ArbiterCallHistory, -1);
            history["callResponse"] = ArbiterCallResponse(call);
            history["attendedArbiterCalls"] = new JArray(call.attendingArbiters);
            history["timeTakenInSecs"] = call.TimeTakenInSecs;
            history["resolution"] = (string)call.resolution?["conclusionMessage"] ?? "";
            history["winType"] = (int?)call.resolution?["winType"] ?? 0;
            history["whiteTimeChangeInSecs"] = (int?)call.resolution?["whiteTimeChangeInSecs"] ?? 0;
            history["blackTimeChangeInSecs"] = (int?)call.resolution?["blackTimeChangeInSecs"] ?? 0;
            return history;
        }

        // The counts of a board's ended calls: by its white player, its black player, and by arbiters
        public static JObject ArbiterCallBoardHistory(State state, Board board, long tID)
        {
            List<ArbiterCall> ended = state.ArbiterCalls.Where(c => c.boardId == board.boardId && c.status == CallStatus.Ended && !c.cancelled).ToList();
            JObject history = Nested(Ids.ArbiterCallBoardHistory, -1);
            history["tID"] = tID;
            history["boardId"] = board.boardId;
            history["whiteCallCount"] = ended.Count(c => board.white.Contains(c.callingPerson));
            history["blackCallCount"] = ended.Count(c => board.black.Contains(c.callingPerson));
            history["arbiterCallCount"] = ended.Count(c => !board.Players.Contains(c.callingPerson));
            return history;
        }
    }

    public partial class GameServer
    {
        // The running games of the tournaments (a seed pairing of gameStatus 1): boards with the tournament's clocks, made once
        private void startTournamentBoards()
        {
            startTimer ??= new Timer(_ => { lock (state) { startGamesAtTheirTime(); } }, null, 1000, 1000);
            foreach (Tournament t in state.Tournaments)
                foreach (Pairing game in t.Games.Where(g => g.gameStatus == 1))
                {
                    if (state.Boards.Any(b => b.boardId == game.boardId)) continue;
                    JObject template = (JObject)t.setup["template"];
                    state.Boards.Add(new Board
                    {
                        boardId = game.boardId, white = new List<long> { game.white }, black = new List<long> { game.black }, template = template,
                        initialFen = (string)template["initialFen"], isRated = false,
                        whiteTime = (long)template["duration"], blackTime = (long)template["duration"], turnStarted = State.Now
                    });
                    startClocks();
                }
        }

        // An unplayed game whose time comes while the server runs starts then (times already past at the start stay as the seed has them): its board as above,
        // and its lobby's rows show it running, where its players' Play joins it (PlayerJoin, Play.cs)
        private Timer startTimer;
        private long startsCheckedAt = State.EpochMs(State.IndiaNow);

        private void startGamesAtTheirTime()
        {
            long now = State.EpochMs(State.IndiaNow);
            foreach (Tournament t in state.Tournaments)
            {
                List<Pairing> due = t.Games.Where(g => g.gameStatus == 0 && g.black > 0 && g.startTime > startsCheckedAt && g.startTime <= now).ToList();
                if (due.Count == 0) continue;
                due.ForEach(g => g.gameStatus = 1);
                startTournamentBoards();
                foreach (Connection l in inLobby(t.tID)) l.Send(pairingList(l, t));
            }
            startsCheckedAt = now;
        }

        private Tournament tournamentOfBoard(long boardId)
        {
            return tournamentBoard(boardId)?.t;
        }

        // The tournament's arbiters online
        private IEnumerable<long> arbitersOf(Tournament t)
        {
            return t.arbiters.Select(a => (long)a["playerId"]);
        }

        // A call's news goes to its board (players and watchers) and to the tournament's arbiters online
        private void sendToCall(ArbiterCall call, Func<Connection, JObject> message)
        {
            Board board = state.Boards.First(b => b.boardId == call.boardId);
            sendToBoard(board, message, board.Players.Concat(board.watchers).Concat(arbitersOf(state.FindTournament(call.tID))));
        }

        // The clocks stop while an arbiter is called to the board, and run again from then on
        private static void pauseClocks(Board board)
        {
            if (board.paused) return;
            (board.WhiteToMove ? ref board.whiteTime : ref board.blackTime) = board.TimeLeft(board.WhiteToMove);
            board.paused = true;
        }

        private void resumeClocks(Board board)
        {
            if (!board.paused) return;
            board.paused = false;
            board.turnStarted = State.Now;
            sendToBoard(board, c =>
            {
                JObject sync = frame(c, Ids.TimeSync);
                sync["boardId"] = board.boardId;
                sync["isWhiteToPlay"] = board.WhiteToMove;
                sync["whiteTimeRemaining"] = board.whiteTime;
                sync["blackTimeRemaining"] = board.blackTime;
                return sync;
            });
        }

        // What a player or watcher of a tournament board gets after its BoardSetup and before its players, as the app orders them (BaseController.OnCompletedGameInfo): TournamentGameInfo, which the table's video call reads (Play.cs sendGame)
        private void sendTournamentGameInfo(Connection connection, Board board)
        {
            var found = tournamentBoard(board.boardId);
            if (found == null) return;
            (Tournament t, int categoryId, int round, Pairing game) = found.Value;
            JObject info = frame(connection, Ids.TournamentGameInfo);
            info["tID"] = t.tID;
            info["name"] = t.setup["name"];
            info["roundNo"] = round;
            info["tableNo"] = game.table;
            info["boardNo"] = game.table;
            info["categoryName"] = state.Category(categoryId)["categoryName"];
            info["totalRounds"] = category(t, categoryId)["totalRounds"];
            info["startDate"] = t.setup["startDate"];
            info["videoEnabled"] = t.setup["videoCallEnabled"];
            info["tTeamA"] = "";
            info["tTeamB"] = "";
            info["selectedTimeSlot"] = (int)((game.startTime - (long)category(t, categoryId)["roundsTime"][round - 1]) / 60000);
            info["endsIn"] = 0;
            info["pairingType"] = t.setup["tournamentType"]["tType"];
            info["enableBerserk"] = false;
            info["allowDraw"] = t.setup["allowDraw"];
            info["allowResign"] = t.setup["allowResign"];
            connection.Send(info);
        }

        // What a player or watcher of a tournament board gets after the game (Play.cs sendGame): the board's open call
        private void sendTournamentGame(Connection connection, Board board)
        {
            foreach (ArbiterCall call in state.OpenCallsOf(board.boardId))
            {
                connection.Send(framed(call.status == CallStatus.Requested ? Messages.ArbiterCallResponse(call) : Messages.OnGoingArbiterCall(call), connection));
            }
        }

        [Handles(Ids.GetArbiterCallPredefinedMessages)]
        private void onGetArbiterCallPredefinedMessages(Connection connection, Account account, JObject request)
        {
            JObject response = frame(connection, Ids.ArbiterCallPredefinedMessages);
            response["tID"] = request["tID"] ?? 0;
            response.Merge(state.ArbiterCallMessages);
            connection.Send(response);
        }

        // The tournament's calls: those waiting, those on-going, and each board's ended ones counted
        [Handles(Ids.ArbiterCallStateRequest)]
        private void onArbiterCallStateRequest(Connection connection, Account account, JObject request)
        {
            long tID = (long?)request["tID"] ?? 0;
            List<ArbiterCall> calls = state.ArbiterCalls.Where(c => c.tID == tID).ToList();
            JObject response = frame(connection, Ids.CurrentArbiterCallState);
            response["pendingRequests"] = new JArray(calls.Where(c => c.status == CallStatus.Requested).Select(Messages.ArbiterCallResponse));
            response["onGoingCalls"] = new JArray(calls.Where(c => c.status == CallStatus.OnGoing).Select(Messages.OnGoingArbiterCall));
            response["completedCalls"] = new JArray(calls.Where(c => c.status == CallStatus.Ended && !c.cancelled).Select(c => c.boardId).Distinct()
                .Select(b => Messages.ArbiterCallBoardHistory(state, state.Boards.First(x => x.boardId == b), tID)));
            connection.Send(response);
        }

        // A player of a running tournament board calls: numbered in the tournament; a call to the board (type 0) stops its clocks
        [Handles(Ids.ArbiterCallRequest)]
        private void onArbiterCallRequest(Connection connection, Account account, JObject request)
        {
            Board board = playingBoard(connection, account, request);
            Tournament t = board == null ? null : tournamentOfBoard(board.boardId);
            int callType = (int?)request["callType"] ?? 0;
            if (t == null || state.ArbiterCalls.Any(c => c.boardId == board.boardId && c.status != CallStatus.Ended && c.callingPerson == account.playerId && c.callType == callType)) return;
            ArbiterCall call = new ArbiterCall
            {
                tID = t.tID,
                callID = state.NextCallId(t.tID),
                boardId = board.boardId,
                callType = callType,
                callingPerson = account.playerId,
                status = CallStatus.Requested,
                moveNumber = board.moves.Count / 2 + 1,
                requestedAt = State.Now
            };
            if (call.callType == 0)
            {
                pauseClocks(board);
            }
            call.whiteTimeRemaining = board.TimeLeft(true);
            call.blackTimeRemaining = board.TimeLeft(false);
            state.ArbiterCalls.Add(call);
            sendToCall(call, c => framed(Messages.ArbiterCallResponse(call), c));
        }

        // The caller withdraws a call that no arbiter joined yet: the clocks run again
        [Handles(Ids.CancelArbiterCallRequest)]
        private void onCancelArbiterCall(Connection connection, Account account, JObject request)
        {
            ArbiterCall call = state.FindCall((long?)request["tID"] ?? 0, (int?)request["callID"] ?? 0);
            if (call == null || call.status != CallStatus.Requested || call.callingPerson != account.playerId) return;
            call.status = CallStatus.Ended;
            call.cancelled = true;
            call.endedAt = State.Now;
            resumeClocks(state.Boards.First(b => b.boardId == call.boardId));
            sendToCall(call, c =>
            {
                JObject response = frame(c, Ids.CancelArbiterCallResponse);
                response["tID"] = call.tID;
                response["callID"] = call.callID;
                response["boardId"] = call.boardId;
                return response;
            });
        }
    
        private bool isArbiter(Tournament t, Account account)
        {
            return t != null && arbitersOf(t).Contains(account.playerId);
        }

        // A board's ended calls, for the resolution popup's history and the board history
        [Handles(Ids.GetArbiterCallHistory)]
        private void onGetArbiterCallHistory(Connection connection, Account account, JObject request)
        {
            long tID = (long?)request["tID"] ?? 0, boardId = (long?)request["boardId"] ?? 0;
            JObject response = frame(connection, Ids.ArbiterCallHistoryResponse);
            response["completedCalls"] = new JArray(state.ArbiterCalls.Where(c => c.tID == tID && c.boardId == boardId && c.status == CallStatus.Ended && !c.cancelled)
                .Select(Messages.ArbiterCallHistory));
            connection.Send(response);
        }

        // An arbiter's message to a player of the board; the caller's answer ends a question that waits for it
        [Handles(Ids.ArbiterMessageRespond)]
        private void onArbiterMessageRespond(Connection connection, Account account, JObject request)
        {
            Tournament t = tournamentOf(request);
            if (!isArbiter(t, account)) return;
            long target = (long?)request["targetPlayer"] ?? 0;
            foreach (Connection c in connectionsOf(target))
            {
                c.Send(framed(request, c));
            }
            ArbiterCall call = state.FindCall(t.tID, (int?)request["callID"] ?? 0);
            if (call != null && call.status == CallStatus.Requested && call.callType > 0 && call.callingPerson == target)
            {
                endCall(call, account, new JObject { ["tID"] = t.tID, ["callID"] = call.callID, ["boardId"] = call.boardId, ["winType"] = -1,
                    ["whiteTimeChangeInSecs"] = 0, ["blackTimeChangeInSecs"] = 0, ["conclusionMessage"] = (string)request["message"] ?? "" });
            }
        }

        // An arbiter mutes a player for some seconds (the player's app lifts it then): to the muted player
        [Handles(Ids.MuteTournamentPlayer)]
        private void onMuteTournamentPlayer(Connection connection, Account account, JObject request)
        {
            if (!isArbiter(tournamentOf(request), account)) return;
            foreach (Connection c in connectionsOf((long?)request["mutePlayer"] ?? 0))
            {
                c.Send(framed(request, c));
            }
        }

        // An arbiter joins a call (callID 0: calls the board itself): on-going, the board held, its first arbiter in control
        [Handles(Ids.ArbiterCallJoinRequest)]
        private void onArbiterCallJoin(Connection connection, Account account, JObject request)
        {
            Tournament t = tournamentOf(request);
            long boardId = (long?)request["boardId"] ?? 0;
            Board board = state.Boards.FirstOrDefault(b => b.boardId == boardId && !b.ended);
            int callID = (int?)request["callID"] ?? 0;
            ArbiterCall call = callID == 0 ? state.OpenCallsOf(boardId).FirstOrDefault(c => c.status == CallStatus.OnGoing) : state.FindCall(t?.tID ?? 0, callID);
            if (callID == 0 && call == null && board != null && isArbiter(t, account))
            {
                call = new ArbiterCall { tID = t.tID, callID = state.NextCallId(t.tID), boardId = boardId, callingPerson = account.playerId, moveNumber = board.moves.Count / 2 + 1, requestedAt = State.Now };
                state.ArbiterCalls.Add(call);
            }
            if (!isArbiter(t, account) || board == null || call == null || call.status == CallStatus.Ended)
            {
                JObject failure = frame(connection, Ids.ArbiterCallJoinFailure);
                failure["tID"] = request["tID"] ?? 0;
                failure["callID"] = callID;
                failure["boardId"] = boardId;
                connection.Send(failure);
                return;
            }
            if (call.status == CallStatus.Requested)
            {
                call.status = CallStatus.OnGoing;
                call.joinedAt = State.Now;
                pauseClocks(board);
                call.whiteTimeRemaining = board.TimeLeft(true);
                call.blackTimeRemaining = board.TimeLeft(false);
            }
            if (!call.attendingArbiters.Contains(account.playerId)) call.attendingArbiters.Add(account.playerId);
            call.callingArbiters.Remove(account.playerId);
            if (call.controllingArbiter == 0) call.controllingArbiter = account.playerId;
            if (!board.watchers.Contains(account.playerId))
            {
                board.watchers.Add(account.playerId);
                sendGame(connection, board); // an arbiter joining from the lobby's monitor is taken to the board
            }
            sendOnGoing(call);
        }

        private void sendOnGoing(ArbiterCall call)
        {
            sendToCall(call, c => framed(Messages.OnGoingArbiterCall(call), c));
        }

        // An arbiter in the call takes control of its conclusion
        [Handles(Ids.ArbiterTakeControl)]
        private void onArbiterTakeControl(Connection connection, Account account, JObject request)
        {
            ArbiterCall call = state.FindCall((long?)request["tID"] ?? 0, (int?)request["callID"] ?? 0);
            if (call == null || call.status != CallStatus.OnGoing || !call.attendingArbiters.Contains(account.playerId)) return;
            call.controllingArbiter = account.playerId;
            sendOnGoing(call);
        }

        // An arbiter leaves the call: control passes to the next one in it; the call stays on-going for another to join
        [Handles(Ids.ArbiterLeaveCall)]
        private void onArbiterLeaveCall(Connection connection, Account account, JObject request)
        {
            ArbiterCall call = state.FindCall((long?)request["tID"] ?? 0, (int?)request["callID"] ?? 0);
            if (call == null || call.status != CallStatus.OnGoing || !call.attendingArbiters.Remove(account.playerId)) return;
            if (call.controllingArbiter == account.playerId) call.controllingArbiter = call.attendingArbiters.FirstOrDefault();
            sendOnGoing(call);
        }

        // The controlling arbiter's choice (result, time changes, conclusion) and the resolution popup opened or closed: kept and relayed on the board
        [Handles(Ids.ArbiterResolutionSelection)]
        [Handles(Ids.ArbiterCallPopup)]
        [Handles(Ids.ArbiterMute)]
        private void onArbiterCallRelay(Connection connection, Account account, JObject request)
        {
            ArbiterCall call = state.FindCall((long?)request["tID"] ?? 0, (int?)request["callID"] ?? 0);
            if (call == null || call.status != CallStatus.OnGoing || !call.attendingArbiters.Contains(account.playerId)) return;
            if ((int)request["messageId"] == Ids.ArbiterResolutionSelection)
            {
                if (call.controllingArbiter != account.playerId) return;
                call.resolution = request;
            }
            Board board = state.Boards.First(b => b.boardId == call.boardId);
            foreach (Connection c in board.Players.Concat(board.watchers).Concat(call.attendingArbiters).Distinct().SelectMany(connectionsOf).Where(c => c != connection))
            {
                c.Send(framed(request, c));
            }
        }

        // The controlling arbiter ends the call: the clocks changed and running again, or the game ended with the chosen result
        [Handles(Ids.ArbiterEndCall)]
        private void onArbiterEndCall(Connection connection, Account account, JObject request)
        {
            JObject selection = (JObject)request["resolutionSelection"] ?? new JObject();
            ArbiterCall call = state.FindCall((long?)selection["tID"] ?? 0, (int?)selection["callID"] ?? 0);
            if (call == null || call.status != CallStatus.OnGoing || call.controllingArbiter != account.playerId) return;
            endCall(call, account, selection);
        }

        // ArbiterResult: draw, white wins, black wins, white forfeits, black forfeits, both forfeit
        private static readonly bool?[] winnerWhiteOf = { null, true, false, false, true, null };
        private static readonly int[] pairingStatusOf = { 4, 2, 3, 3, 2, 7 };

        private void endCall(ArbiterCall call, Account arbiter, JObject selection)
        {
            Board board = state.Boards.First(b => b.boardId == call.boardId);
            call.resolution = selection;
            call.status = CallStatus.Ended;
            call.endedAt = State.Now;
            if (call.joinedAt == 0) call.joinedAt = call.endedAt;
            if (!call.attendingArbiters.Contains(arbiter.playerId)) call.attendingArbiters.Add(arbiter.playerId);
            pauseClocks(board);
            board.whiteTime = Math.Max(0, board.whiteTime + ((long?)selection["whiteTimeChangeInSecs"] ?? 0) * 1000);
            board.blackTime = Math.Max(0, board.blackTime + ((long?)selection["blackTimeChangeInSecs"] ?? 0) * 1000);
            int winType = (int?)selection["winType"] ?? -1;
            JObject end = Messages.Nested(Ids.ArbiterEndCall, -1);
            end["boardId"] = call.boardId;
            end["resolutionSelection"] = selection;
            sendToCall(call, c => framed(end, c));
            sendToCall(call, c => framed(Messages.ArbiterCallBoardHistory(state, board, call.tID), c));
            JObject completed = Messages.Nested(Ids.CompletedCallIDList, -1);
            completed["tID"] = call.tID;
            completed["completedCallIDs"] = new JArray(state.CompletedCallIds(call.tID));
            sendToCall(call, c => framed(completed, c));
            if (winType >= 0 && winType < winnerWhiteOf.Length && !board.ended)
            {
                board.paused = false;
                Pairing game = tournamentBoard(board.boardId)?.game;
                if (game != null) game.gameStatus = pairingStatusOf[winType];
                endGame(board, winnerWhiteOf[winType], 9); // WinType.ArbiterCall
            }
            else if (!state.OpenCallsOf(board.boardId).Any(c => c.callType == 0 || c.status == CallStatus.OnGoing))
            {
                resumeClocks(board); // the new clocks run from now
            }
        }
    }
}
