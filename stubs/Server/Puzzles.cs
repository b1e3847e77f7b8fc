// Stand-in for the chess academy game server: puzzles (post, list, solve with move checks, submit and score, discuss, chat, end) and the admin's system puzzles
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public static partial class Ids
    {
        public const int Puzzle = 1300001;
        public const int PuzzleVariation = 1300002;
        public const int PuzzleLink = 1300003;
        public const int SolvePuzzleRequest = 1300008;
        public const int SolvePuzzleResponse = 1300009;
        public const int PuzzleVariationSubmitRequest = 1300010;
        public const int PuzzleVariationSubmitResponse = 1300011;
        public const int PostPuzzle = 1300012;
        public const int PostPuzzleResponse = 1300013;
        public const int PlayerPuzzle = 1300014;
        public const int SubmittedPuzzleVariation = 1300015;
        public const int DiscussPuzzleRequest = 1300016;
        public const int DiscussPuzzleResponse = 1300017;
        public const int PuzzleParticipants = 1300018;
        public const int PuzzleChat = 1300019;
        public const int PuzzleChatList = 1300020;
        public const int SendPuzzleChat = 1300021;
        public const int SendPuzzleChatVariation = 1300022;
        public const int EndDiscussionRequest = 1300024;
        public const int EndDiscussionResponse = 1300025;
        public const int ValidatePuzzleMove = 1300026;
        public const int NewPuzzleSubmission = 1300027;
        public const int ValidatePuzzleMoveResponse = 1300028;
    }

    // The app's MessageDataConstants.PuzzleStatus
    public enum PuzzleStatus
    {
        Open = 1,
        Solving,
        Solved,
        Discussion
    }

    // One recipient's work on a puzzle
    public class PuzzleWork
    {
        public PuzzleStatus status = PuzzleStatus.Open;
        public DateTime started;
        public JArray saved = new JArray();
        public JArray submitted = new JArray();
        public JArray wrongAttempts = new JArray();
        public long timeTaken;
        public int myScore;
    }

    public class PostedPuzzle
    {
        public long puzzleId;
        public long ownerId;
        public JObject puzzle; // as posted (the app's Puzzle message)
        public DateTime created;
        public DateTime expires;
        public bool ended;
        public Dictionary<long, PuzzleWork> recipients = new Dictionary<long, PuzzleWork>();
        public List<JObject> chats = new List<JObject>();

        public bool Finished { get { return ended || DateTime.UtcNow >= expires; } }

        public IEnumerable<long> People { get { return recipients.Keys.Append(ownerId); } }

        // The stored solutions' moves, each a list of move names ("a1a8")
        public List<string[]> Solutions
        {
            get
            {
                return ((JArray)puzzle["actualSolutions"] ?? new JArray()).Select(v => Moves((string)v["moveNames"]))
                    .Where(m => m.Length > 0).ToList();
            }
        }

        public static string[] Moves(string moveNames)
        {
            return (moveNames ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
        }
    }

    public partial class State
    {
        public readonly List<PostedPuzzle> Puzzles = new List<PostedPuzzle>();
        public readonly List<Dictionary<string, string>> SystemPuzzles = new List<Dictionary<string, string>>();
        private long puzzleChatCount = 0;

        public long NextPuzzleChatId() { return ++puzzleChatCount; }

        public TimeSpan PuzzleLifetime
        {
            get { return TimeSpan.FromHours((double?)Seed["puzzles"]?["expiryHours"] ?? 72); }
        }

        // HTTP /admin-module/savePuzzle: a puzzle for the app's own list of system puzzles
        public void SaveSystemPuzzle(Dictionary<string, string> puzzle)
        {
            SystemPuzzles.Add(puzzle);
            Console.WriteLine("system puzzle " + SystemPuzzles.Count + " saved: " + puzzle.GetValueOrDefault("fen", ""));
        }

        // ABFeatures.puzzleRating of the puzzle's difficulty
        public JObject PuzzleRating(int difficulty)
        {
            return ABFeatures["puzzleRating"].Cast<JObject>().FirstOrDefault(r => (int)r["difficultyLevel"] == difficulty);
        }
    }

    public partial class GameServer
    {
        [Handles(Ids.PuzzleListRequest)]
        private void onPuzzleList(Connection connection, Account account, JObject message)
        {
            long latestStored = (long?)message["latestStoredPuzzleId"] ?? 0;
            JObject response = frame(connection, Ids.PuzzleListResponse);
            // Finished puzzles up to latestStoredPuzzleId are already in the app's database
            response["puzzleList"] = new JArray(state.Puzzles.Where(p => p.People.Contains(account.playerId) && !(p.Finished && p.puzzleId <= latestStored))
                .OrderByDescending(p => p.puzzleId).Select(p => puzzleLink(p, account.playerId)));
            connection.Send(response);
        }

        [Handles(Ids.PostPuzzle)]
        private void onPostPuzzle(Connection connection, Account account, JObject message)
        {
            JObject puzzle = (JObject)message["puzzle"];
            JObject response = frame(connection, Ids.PostPuzzleResponse);
            HashSet<long> recipients = new HashSet<long>(((JArray)message["selectedPlayerIds"] ?? new JArray()).Select(id => (long)id));
            foreach (long groupId in ((JArray)message["selectedGroupIds"] ?? new JArray()).Select(id => (long)id))
            {
                Group group = state.Groups.FirstOrDefault(g => g.groupId == groupId && g.members.Contains(account.playerId));
                if (group != null) recipients.UnionWith(group.members);
            }
            recipients.Remove(account.playerId);
            recipients.RemoveWhere(id => state.FindAccount(id) == null);
            if (puzzle == null || string.IsNullOrEmpty((string)puzzle["fen"]) || recipients.Count == 0)
            {
                response["errorMessage"] = puzzle == null || string.IsNullOrEmpty((string)puzzle["fen"]) ? "The puzzle has no position." : "Nobody to send the puzzle to.";
                connection.Send(response);
                return;
            }

            PostedPuzzle posted = new PostedPuzzle
            {
                puzzleId = state.Puzzles.Count == 0 ? 1 : state.Puzzles.Max(p => p.puzzleId) + 1,
                ownerId = account.playerId,
                puzzle = puzzle,
                created = DateTime.UtcNow,
            };
            posted.expires = posted.created + state.PuzzleLifetime;
            puzzle["puzzleId"] = posted.puzzleId;
            puzzle["owner"] = playerPuzzle(account, null);
            foreach (long id in recipients) posted.recipients[id] = new PuzzleWork();
            state.Puzzles.Add(posted);
            Console.WriteLine("puzzle " + posted.puzzleId + " posted by " + account.playerId + " to " + string.Join(",", recipients));

            response["errorMessage"] = "";
            response["puzzleLink"] = puzzleLink(posted, account.playerId);
            connection.Send(response);
            foreach (long id in recipients)
                foreach (Connection other in connectionsOf(id))
                {
                    JObject link = puzzleLink(posted, id);
                    link["sessionId"] = other.SessionId;
                    other.Send(link);
                }
        }

        [Handles(Ids.SolvePuzzleRequest)]
        private void onSolvePuzzle(Connection connection, Account account, JObject message)
        {
            PostedPuzzle posted = findPuzzle(connection, account, message, out PuzzleWork work);
            if (posted == null || work == null || posted.Finished || work.status > PuzzleStatus.Solving)
            {
                Console.WriteLine("#" + connection.Number + " puzzle " + message["puzzleId"] + " is not open to solve for " + account.playerId);
                return;
            }
            if (work.status == PuzzleStatus.Open)
            {
                work.status = PuzzleStatus.Solving;
                work.started = DateTime.UtcNow;
                // The player's list moves the puzzle to My Puzzles, to Continue
                JObject link = puzzleLink(posted, account.playerId);
                link["sessionId"] = connection.SessionId;
                connection.Send(link);
            }
            JObject response = frame(connection, Ids.SolvePuzzleResponse);
            response["puzzleId"] = posted.puzzleId;
            response["variations"] = work.saved.DeepClone();
            connection.Send(response);
        }

        [Handles(Ids.ValidatePuzzleMove)]
        private void onValidatePuzzleMove(Connection connection, Account account, JObject message)
        {
            PostedPuzzle posted = findPuzzle(connection, account, message, out PuzzleWork work);
            if (posted == null || work == null)
            {
                return;
            }
            JObject variation = (JObject)message["puzzleVariation"] ?? new JObject();
            string[] moves = PostedPuzzle.Moves((string)variation["moveNames"]);
            List<string[]> solutions = posted.Solutions;
            List<string[]> following = solutions.Where(s => s.Length >= moves.Length && s.Take(moves.Length).SequenceEqual(moves)).ToList();
            bool isValid = solutions.Count == 0 || following.Count > 0;
            if (!isValid)
            {
                work.wrongAttempts.Add(puzzleVariation(variation));
            }
            JObject response = frame(connection, Ids.ValidatePuzzleMoveResponse);
            response["puzzleId"] = posted.puzzleId;
            response["isValid"] = isValid;
            // The other side's reply: the next move of each solution that the moves begin, when the solver's side has just moved
            response["bestMove"] = moves.Length % 2 == 1
                ? string.Join(" ", following.Where(s => s.Length > moves.Length).Select(s => s[moves.Length]).Distinct())
                : "";
            connection.Send(response);
        }

        [Handles(Ids.PuzzleVariationSubmitRequest)]
        private void onPuzzleVariationSubmit(Connection connection, Account account, JObject message)
        {
            PostedPuzzle posted = findPuzzle(connection, account, message, out PuzzleWork work);
            if (posted == null || work == null || posted.Finished || work.status != PuzzleStatus.Solving)
            {
                Console.WriteLine("#" + connection.Number + " puzzle " + message["puzzleId"] + " takes no solutions from " + account.playerId);
                return;
            }
            JArray solutions = new JArray(((JArray)message["solutions"] ?? new JArray()).Select(v => puzzleVariation((JObject)v)));
            int submitType = (int?)message["submitType"] ?? 1;
            work.saved = solutions;
            if (submitType == 2)
            {
                work.status = PuzzleStatus.Solved;
                work.submitted = solutions;
                work.timeTaken = (long)(DateTime.UtcNow - work.started).TotalMilliseconds;
                work.myScore = score(posted, work);
            }
            JObject response = frame(connection, Ids.PuzzleVariationSubmitResponse);
            response["submitType"] = submitType;
            response["puzzleLink"] = puzzleLink(posted, account.playerId);
            connection.Send(response);

            if (submitType == 2)
            {
                foreach (long id in posted.People.Where(id => id != account.playerId))
                    foreach (Connection other in connectionsOf(id))
                    {
                        JObject submission = frame(other, Ids.NewPuzzleSubmission);
                        submission["puzzleId"] = posted.puzzleId;
                        other.Send(submission);
                        JObject participants = frame(other, Ids.PuzzleParticipants);
                        participants["participants"] = this.participants(posted);
                        other.Send(participants);
                    }
            }
        }

        [Handles(Ids.DiscussPuzzleRequest)]
        private void onDiscussPuzzle(Connection connection, Account account, JObject message)
        {
            PostedPuzzle posted = findPuzzle(connection, account, message, out PuzzleWork work);
            if (posted == null || (work != null && work.status < PuzzleStatus.Solved && !posted.Finished))
            {
                Console.WriteLine("#" + connection.Number + " puzzle " + message["puzzleId"] + " is not open to discuss for " + account.playerId);
                return;
            }
            JObject response = frame(connection, Ids.DiscussPuzzleResponse);
            response["puzzleLink"] = puzzleLink(posted, account.playerId);
            // One entry per distinct line, with who submitted it
            response["submittedVariations"] = new JArray(posted.recipients
                .SelectMany(r => r.Value.submitted.Select(v => (player: r.Key, variation: (JObject)v)))
                .GroupBy(s => (string)s.variation["moveNames"])
                .Select(g =>
                {
                    JObject submitted = Messages.Nested(Ids.SubmittedPuzzleVariation, -1);
                    submitted["variation"] = g.First().variation.DeepClone();
                    submitted["submittedPlayers"] = new JArray(g.Select(s => s.player).Distinct());
                    return submitted;
                }));
            response["participants"] = participants(posted);
            connection.Send(response);

            JObject chats = frame(connection, Ids.PuzzleChatList);
            chats["chatList"] = new JArray(posted.chats.Select(c => c.DeepClone()));
            connection.Send(chats);
        }

        [Handles(Ids.SendPuzzleChat)]
        [Handles(Ids.SendPuzzleChatVariation)]
        private void onSendPuzzleChat(Connection connection, Account account, JObject message)
        {
            PostedPuzzle posted = findPuzzle(connection, account, message, out PuzzleWork work);
            if (posted == null)
            {
                return;
            }
            bool isVariation = (int)message["messageId"] == Ids.SendPuzzleChatVariation;
            long replyChatId = (long?)message["replyChatId"] ?? 0;
            JObject reply = posted.chats.FirstOrDefault(c => (long)c["chatId"] == replyChatId);
            JObject chat = Messages.Nested(Ids.PuzzleChat, -1);
            chat["sourceID"] = posted.puzzleId;
            chat["chatId"] = state.NextPuzzleChatId();
            chat["chatType"] = isVariation ? 3 : 2;
            chat["chatMessage"] = isVariation ? "" : (string)message["chatMessage"] ?? "";
            chat["replyPlayerName"] = (string)reply?["chatOwner"]?["name"] ?? "";
            chat["replyText"] = (string)reply?["chatMessage"] ?? "";
            chat["replyChatId"] = reply == null ? 0 : replyChatId;
            chat["chatOwner"] = playerPuzzle(account, work);
            chat["variation"] = isVariation ? puzzleVariation((JObject)message["variation"] ?? new JObject()) : null;
            posted.chats.Add(chat);
            foreach (Connection other in posted.People.SelectMany(connectionsOf))
            {
                other.Send(framed(chat, other));
            }
        }

        [Handles(Ids.EndDiscussionRequest)]
        private void onEndDiscussion(Connection connection, Account account, JObject message)
        {
            PostedPuzzle posted = findPuzzle(connection, account, message, out PuzzleWork work);
            if (posted == null || posted.ownerId != account.playerId)
            {
                Console.WriteLine("#" + connection.Number + " only the owner ends the discussion of puzzle " + message["puzzleId"]);
                return;
            }
            posted.ended = true;
            foreach (PuzzleWork each in posted.recipients.Values) each.status = PuzzleStatus.Discussion;
            foreach (long id in posted.People)
                foreach (Connection other in connectionsOf(id))
                {
                    JObject end = frame(other, Ids.EndDiscussionResponse);
                    end["puzzleId"] = posted.puzzleId;
                    other.Send(end);
                }
        }

        // The puzzle the request names, if the player owns or received it; work is the player's own (null for the owner)
        private PostedPuzzle findPuzzle(Connection connection, Account account, JObject message, out PuzzleWork work)
        {
            long puzzleId = (long?)message["puzzleId"] ?? 0;
            PostedPuzzle posted = state.Puzzles.FirstOrDefault(p => p.puzzleId == puzzleId && p.People.Contains(account.playerId));
            work = null;
            if (posted == null)
            {
                Console.WriteLine("#" + connection.Number + " no puzzle " + puzzleId + " for player " + account.playerId);
                return null;
            }
            posted.recipients.TryGetValue(account.playerId, out work);
            return posted;
        }

        // Unique lines that begin a stored solution (any line if none is stored) × correctVariation, wrong tries × wrontAttempt, and the time bonus
        private int score(PostedPuzzle posted, PuzzleWork work)
        {
            JObject rating = state.PuzzleRating((int?)posted.puzzle["difficulty"] ?? 1);
            if (rating == null)
            {
                return 0;
            }
            List<string[]> solutions = posted.Solutions;
            int lines = work.submitted.Select(v => PostedPuzzle.Moves((string)v["moveNames"]))
                .Where(m => m.Length > 0 && (solutions.Count == 0 || solutions.Any(s => s.Length >= m.Length && s.Take(m.Length).SequenceEqual(m))))
                .Select(m => string.Join(" ", m)).Distinct().Count();
            // The time bonus as the app reads it back: the first limit (in ascending order, the last one aside) that the time is within
            List<(long time, int bonus)> limits = rating["timeList"].Select((t, i) => ((long)t, (int)rating["timeBonusList"][i])).OrderBy(l => l.Item1).ToList();
            int timeBonus = limits.Take(limits.Count - 1).Where(l => work.timeTaken <= l.time).Select(l => l.bonus).FirstOrDefault();
            return lines * (int)rating["correctVariation"] + work.wrongAttempts.Count * (int)rating["wrontAttempt"] + timeBonus;
        }

        private JArray participants(PostedPuzzle posted)
        {
            return new JArray(posted.recipients.Select(r => state.FindAccount(r.Key)).Where(a => a != null)
                .Select(a => playerPuzzle(a, posted.Finished && posted.recipients[a.playerId].status < PuzzleStatus.Discussion ? finished(posted.recipients[a.playerId]) : posted.recipients[a.playerId])));
        }

        private static PuzzleWork finished(PuzzleWork work)
        {
            return new PuzzleWork { status = PuzzleStatus.Discussion, submitted = work.submitted, wrongAttempts = work.wrongAttempts, timeTaken = work.timeTaken, myScore = work.myScore };
        }

        // The app's PlayerPuzzle: a player with the work done on the puzzle
        private static JObject playerPuzzle(Account account, PuzzleWork work)
        {
            JObject player = Messages.PlayerChat(account);
            player["messageId"] = Ids.PlayerPuzzle;
            player["timeTaken"] = work?.timeTaken ?? 0;
            player["status"] = (int)(work?.status ?? PuzzleStatus.Solved);
            player["myScore"] = work?.myScore ?? 0;
            player["wrongAttempts"] = work?.wrongAttempts.DeepClone() ?? new JArray();
            player["submittedVariations"] = work?.submitted.DeepClone() ?? new JArray();
            return player;
        }

        private static JObject puzzleVariation(JObject variation)
        {
            JObject result = Messages.Nested(Ids.PuzzleVariation, -1);
            foreach (string field in new[] { "moveNames", "moveNotations", "variationName", "initialFen", "positionScore" })
                result[field] = (string)variation[field] ?? "";
            result["invalidMoveNo"] = (int?)variation["invalidMoveNo"] ?? 0;
            return result;
        }

        // The app's PuzzleLink as one player sees it: the owner sees it solved (with the solutions), a recipient by its own status
        private JObject puzzleLink(PostedPuzzle posted, long playerId)
        {
            posted.recipients.TryGetValue(playerId, out PuzzleWork work);
            PuzzleStatus status = posted.Finished ? PuzzleStatus.Discussion : work?.status ?? PuzzleStatus.Solved;
            JObject puzzle = (JObject)posted.puzzle.DeepClone();
            if (work != null && !posted.Finished)
            {
                puzzle["actualSolutions"] = new JArray();
            }
            DateTime now = DateTime.UtcNow;
            JObject link = Messages.Nested(Ids.PuzzleLink, playerId);
            link["puzzle"] = puzzle;
            link["status"] = (int)status;
            link["timeElapsed"] = work == null ? 0 : work.status == PuzzleStatus.Solving ? (long)(now - work.started).TotalMilliseconds : work.timeTaken;
            link["expiryTime"] = Math.Max(0L, (long)(posted.expires - now).TotalMilliseconds);
            link["completedTime"] = posted.Finished ? new DateTimeOffset(posted.ended ? now : posted.expires).ToUnixTimeMilliseconds() : 0;
            link["totalParticipants"] = posted.recipients.Count;
            link["solvingParticipants"] = posted.recipients.Values.Count(w => w.status >= PuzzleStatus.Solving);
            link["createdDate"] = new DateTimeOffset(posted.created).ToUnixTimeMilliseconds();
            return link;
        }
    }
}
