// Stand-in for the chess academy game server: the course database (folders and files of course questions) and assigning questions to batches
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public static partial class Ids
    {
        public const int FileStructureNode = 1700001;
        public const int MyDBStructureRequest = 1700002;
        public const int MyDBStructureResponse = 1700003;
        public const int AddNewNodeRequest = 1700004;
        public const int AddNewNodeResponse = 1700005;
        public const int UpdateNodeRequest = 1700006;
        public const int UpdateNodeResponse = 1700007;
        public const int DeleteNodeRequest = 1700008;
        public const int DeleteNodeResponse = 1700009;
        public const int CoachCourseQuestion = 1700011;
        public const int CoachCourseQuestionListRequest = 1700012;
        public const int CoachCourseQuestionListResponse = 1700013;
        public const int AppendCourseQuestionRequest = 1700016;
        public const int AppendCourseQuestionResponse = 1700017;
        public const int EditCourseQuestionRequest = 1700018;
        public const int EditCourseQuestionResponse = 1700019;
        public const int AssignCourseQuestionRequest = 1700045;
        public const int AssignCourseQuestionResponse = 1700046;
        public const int UnassignCourseQuestionRequest = 1700047;
        public const int UnassignCourseQuestionResponse = 1700048;
        public const int DeleteQuestionsRequest = 1700057;
        public const int DeleteQuestionsResponse = 1700058;
        public const int StudentCourseQuestionListRequest = 1700022;
        public const int StudentCourseQuestionListResponse = 1700023;
        public const int CourseQuestionListItem = 1700024;
        public const int SolveCourseQuestionRequest = 1700025;
        public const int SolveCourseQuestionResponse = 1700026;
        public const int CourseQuestion = 1700030;
        public const int PlayerCourse = 1700031;
        public const int SubmitCourseAnswerRequest = 1700032;
        public const int SubmitCourseAnswerResponse = 1700033;
        public const int TryingCourseAnswerRequest = 1700034;
        public const int TryingCourseAnswerResponse = 1700042;
        public const int HasUnsolvedQuestionsRequest = 1700056;
        public const int SubmittedCourseAnswer = 1700027;
        public const int DashboardQuestion = 1700049;
        public const int DashboardPlayerCourse = 1700050;
        public const int DashboardFileNode = 1700051;
        public const int FileDashboardRequest = 1700052;
        public const int FileDashboardResponse = 1700053;
        public const int FolderDashboardRequest = 1700054;
        public const int FolderDashboardResponse = 1700055;
        public const int DiscussCourseQuestionRequest = 1700028;
        public const int DiscussCourseQuestionResponse = 1700029;
        public const int CourseChat = 1700038;
        public const int SendCourseChat = 1700040;
        public const int SendCourseChatVariation = 1700041;
        public const int UpdateMyHomeworkData = 1100060;
        public const int UpdateMyHomeworkDataResponse = 1100061;
        public const int GetMyHomeworkDetails = 1100062;
        public const int MyHomeworkDetailsResponse = 1100063;
    }

    // A student's work on one course question: the app's PlayerPuzzleStatus 1 not picked, 2 picked, 3 submitted
    public class CourseWork
    {
        public long playerId;
        public long qID;
        public int status = 1;
        public DateTime picked;
        public long timeTaken;
        public List<JObject> submitted = new List<JObject>();
        public List<JObject> wrongAttempts = new List<JObject>();
        public int myScore;
    }

    // A folder or file of the course database: paths are one character per level; "0..." is the academy's course folder, shared by its coaches
    public class CourseNode
    {
        public long fileID;
        public string nodeName;
        public string path;
        public int fileType; // the app's DBFileType: 0 folder, 1 file
        public long ownerId; // the coach, for nodes outside "0"
        public int institutionId; // the academy, for nodes under "0"
        public List<JObject> questions = new List<JObject>(); // CoachCourseQuestion, sharedGroups included
    }

    public partial class State
    {
        private List<CourseNode> courseNodes;
        private long lastCourseId;
        // The questions of an AppendCourseQuestionRequest series, kept until its last message
        public Dictionary<long, List<JObject>> PendingQuestions = new Dictionary<long, List<JObject>>();
        public List<CourseWork> CourseWorks = new List<CourseWork>();
        // When each question was first assigned to a batch (the seed's: when the server started)
        public Dictionary<long, DateTime> CoursePublished = new Dictionary<long, DateTime>();
        public readonly DateTime Started = DateTime.UtcNow;
        // The discussion chats of each question, and the question each connection is discussing
        public List<JObject> CourseChats = new List<JObject>();
        public Dictionary<Connection, long> Discussing = new Dictionary<Connection, long>();
        // Each player's offline homework of a day, as they entered it (the app's own items are the academy's Homework entries)
        public Dictionary<(long, DateTime), JArray> OfflineHomework = new Dictionary<(long, DateTime), JArray>();

        public List<CourseNode> CourseNodes
        {
            get
            {
                if (courseNodes == null)
                {
                    courseNodes = Seed["courses"]?.ToObject<List<CourseNode>>() ?? new List<CourseNode>();
                    lastCourseId = courseNodes.SelectMany(n => n.questions.Select(q => (long)q["qID"]).Append(n.fileID)).DefaultIfEmpty(0).Max();
                }
                return courseNodes;
            }
        }

        public long NextCourseId()
        {
            _ = CourseNodes;
            return ++lastCourseId;
        }

        // The nodes a player's database holds: the coach's own and the academy's "0" subtree
        public IEnumerable<CourseNode> CourseNodesOf(Account account)
        {
            int institutionId = account.institutionIdList.FirstOrDefault();
            return CourseNodes.Where(n => n.path.StartsWith("0") ? n.institutionId == institutionId : n.ownerId == account.playerId);
        }

        public CourseNode FindCourseNode(Account account, string path)
        {
            return CourseNodesOf(account).FirstOrDefault(n => n.path == path);
        }

        public CourseNode FindCourseFile(Account account, long fileID)
        {
            return CourseNodesOf(account).FirstOrDefault(n => n.fileType == 1 && n.fileID == fileID);
        }

        // The questions of a file that a student's batches were given
        public List<JObject> AssignedQuestions(Account student, CourseNode file)
        {
            List<long> batches = Groups.Where(g => g.members.Contains(student.playerId)).Select(g => g.groupId).ToList();
            return file.questions.Where(q => q["sharedGroups"].Any(g => batches.Contains((long)g))).OrderBy(q => (int)q["indexValue"]).ToList();
        }

        public CourseWork WorkOf(Account student, long qID)
        {
            CourseWork work = CourseWorks.FirstOrDefault(w => w.playerId == student.playerId && w.qID == qID);
            if (work == null)
            {
                CourseWorks.Add(work = new CourseWork { playerId = student.playerId, qID = qID });
            }
            return work;
        }
    }

    public static partial class Messages
    {
        public static JObject FileStructureNode(CourseNode node, IEnumerable<CourseNode> all)
        {
            JObject message = Nested(Ids.FileStructureNode, -1);
            List<JObject> questions = node.fileType == 1 ? node.questions
                : all.Where(n => n.fileType == 1 && n.path.StartsWith(node.path)).SelectMany(n => n.questions).ToList();
            message["fileID"] = node.fileID;
            message["nodeName"] = node.nodeName;
            message["path"] = node.path;
            message["childCount"] = all.Count(n => n.path.Length == node.path.Length + 1 && n.path.StartsWith(node.path));
            message["fileType"] = node.fileType;
            message["isLocked"] = false;
            message["editable"] = node.path != "0";
            // The batches every question of the node is assigned to
            message["sharedGroups"] = new JArray(questions.Count == 0 ? new long[0]
                : questions.Select(q => q["sharedGroups"].ToObject<List<long>>()).Aggregate((a, b) => a.Intersect(b).ToList()));
            message["totalQuestions"] = questions.Count;
            message["questionsSolved"] = 0;
            message["questionsAssigned"] = questions.Count(q => q["sharedGroups"].Any());
            return message;
        }
    }

    public partial class GameServer
    {
        [Handles(Ids.MyDBStructureRequest)]
        private void onMyDBStructure(Connection connection, Account account, JObject request)
        {
            connection.Send(myDBStructure(connection, account));
        }

        // A coach's whole database; a student's: the academy's course folder, counting the questions of the student's batches
        private JObject myDBStructure(Connection connection, Account account)
        {
            List<CourseNode> nodes = state.CourseNodesOf(account).Where(n => account.userType > 1 || n.path.StartsWith("0")).ToList();
            JObject response = frame(connection, Ids.MyDBStructureResponse);
            response["fileList"] = new JArray(nodes.Select(n => account.userType > 1 ? Messages.FileStructureNode(n, nodes) : studentNode(account, n, nodes)));
            response["isLiveUpdate"] = false;
            return response;
        }

        private JObject studentNode(Account student, CourseNode node, List<CourseNode> nodes)
        {
            JObject message = Messages.FileStructureNode(node, nodes);
            List<JObject> assigned = nodes.Where(n => n.fileType == 1 && n.path.StartsWith(node.path)).SelectMany(n => state.AssignedQuestions(student, n)).ToList();
            message["editable"] = false;
            message["totalQuestions"] = assigned.Count;
            message["questionsAssigned"] = assigned.Count;
            message["questionsSolved"] = assigned.Count(q => state.WorkOf(student, (long)q["qID"]).status == 3);
            return message;
        }

        // A student with questions still to solve gets the course list at once
        [Handles(Ids.HasUnsolvedQuestionsRequest)]
        private void onHasUnsolvedQuestions(Connection connection, Account account, JObject request)
        {
            bool unsolved = state.CourseNodesOf(account).Where(n => n.fileType == 1 && n.path.StartsWith("0"))
                .SelectMany(n => state.AssignedQuestions(account, n)).Any(q => state.WorkOf(account, (long)q["qID"]).status != 3);
            if (unsolved)
            {
                connection.Send(myDBStructure(connection, account));
            }
        }

        [Handles(Ids.StudentCourseQuestionListRequest)]
        private void onStudentCourseQuestionList(Connection connection, Account account, JObject request)
        {
            CourseNode file = state.FindCourseFile(account, (long?)request["fileID"] ?? 0);
            if (file == null || !file.path.StartsWith("0"))
            {
                Console.WriteLine("#" + connection.Number + " no course file " + request["fileID"]);
                return;
            }
            JObject response = frame(connection, Ids.StudentCourseQuestionListResponse);
            response["file"] = studentNode(account, file, state.CourseNodesOf(account).ToList());
            response["questionList"] = new JArray(state.AssignedQuestions(account, file).Select(q => questionItem(account, q)));
            connection.Send(response);
        }

        private JObject questionItem(Account student, JObject question)
        {
            long qID = (long)question["qID"];
            List<CourseWork> works = state.CourseWorks.Where(w => w.qID == qID).ToList();
            JObject item = Messages.Nested(Ids.CourseQuestionListItem, -1);
            item["qID"] = qID;
            item["fileID"] = question["fileID"];
            item["indexValue"] = question["indexValue"];
            item["totalScore"] = works.Sum(w => w.myScore);
            item["isLocked"] = false;
            item["totalParticipants"] = state.Groups.Where(g => question["sharedGroups"].Any(b => (long)b == g.groupId)).SelectMany(g => g.members).Distinct().Count();
            item["solvingParticipants"] = works.Count(w => w.status > 1);
            item["mySolution"] = playerCourse(student, state.WorkOf(student, qID), qID);
            item["type"] = question["type"];
            return item;
        }

        private JObject playerCourse(Account student, CourseWork work, long qID)
        {
            JObject player = Messages.BasePlayerOf(Messages.Nested(Ids.PlayerCourse, student.playerId), student);
            DateTime published = state.CoursePublished.TryGetValue(qID, out DateTime at) ? at : state.Started;
            player["timeTaken"] = work.status == 2 ? (long)(DateTime.UtcNow - work.picked).TotalMilliseconds : work.timeTaken;
            player["status"] = work.status;
            player["myScore"] = work.myScore;
            player["wrongAttempts"] = new JArray(work.wrongAttempts);
            player["submittedVariations"] = new JArray(work.submitted);
            // how long ago the question was assigned, or was picked after its assignment
            player["publishTime"] = (long)((work.status == 1 ? DateTime.UtcNow : work.picked) - published).TotalMilliseconds;
            return player;
        }

        // Picking a question starts its clock; theory and video have nothing to submit and count as done
        [Handles(Ids.SolveCourseQuestionRequest)]
        private void onSolveCourseQuestion(Connection connection, Account account, JObject request)
        {
            long qID = (long?)request["qID"] ?? 0;
            CourseNode file = state.CourseNodesOf(account).FirstOrDefault(n => n.path.StartsWith("0") && n.questions.Any(q => (long)q["qID"] == qID));
            JObject question = file == null ? null : state.AssignedQuestions(account, file).FirstOrDefault(q => (long)q["qID"] == qID);
            if (question == null)
            {
                Console.WriteLine("#" + connection.Number + " no course question " + qID + " for player " + account.playerId);
                return;
            }
            CourseWork work = state.WorkOf(account, qID);
            if (work.status == 1)
            {
                work.status = 2;
                work.picked = DateTime.UtcNow;
            }
            if (work.status == 2 && (int)question["type"] <= 1)
            {
                work.status = 3;
            }
            JObject response = frame(connection, Ids.SolveCourseQuestionResponse);
            response["question"] = courseQuestion(account, question);
            connection.Send(response);
        }

        private JObject courseQuestion(Account account, JObject question)
        {
            JObject message = Messages.Nested(Ids.CourseQuestion, -1);
            foreach (string field in new[] { "title", "hint", "type", "difficulty", "rotateBoard", "fen", "puzzleResult", "pgn", "idealTimeToSolve", "positionScore", "arrowList", "answerList", "courseSelectedSquare" })
            {
                if (question[field] != null)
                {
                    message[field] = question[field].DeepClone();
                }
            }
            message["arrowList"] = message["arrowList"] ?? new JArray();
            message["questionItem"] = questionItem(account, question);
            message["sharedBatches"] = question["sharedGroups"].DeepClone();
            return message;
        }

        // An answer being tried: right when it is one of the question's answers
        [Handles(Ids.TryingCourseAnswerRequest)]
        private void onTryingCourseAnswer(Connection connection, Account account, JObject request)
        {
            long qID = (long?)request["qID"] ?? 0;
            JObject question = state.CourseNodesOf(account).SelectMany(n => n.questions).FirstOrDefault(q => (long)q["qID"] == qID);
            JObject trying = (JObject)request["tryingAnswer"];
            if (question == null || trying == null)
            {
                return;
            }
            List<JObject> answers = ((JArray)question["answerList"] ?? new JArray()).Cast<JObject>().Where(a => ((int?)a["invalidMoveNo"] ?? 0) == 0).ToList();
            // Identify Chessmen keeps the piece's value in variationName
            string[] parts = (int)question["type"] == 6 ? new[] { "moveNames", "moveNotations", "variationName" } : new[] { "moveNames", "moveNotations" };
            JObject right = answers.FirstOrDefault(a => parts.All(p => words(a[p]) == words(trying[p])));
            CourseWork work = state.WorkOf(account, qID);
            // a wrong try gives a part that no right answer holds; nothing given, a line on its way, squares, options or a notation still being picked are none
            string[] given = parts.Where(p => words(trying[p]) != "").ToArray();
            if (right == null && work.status != 3 && given.Length > 0 && !answers.Any(a => given.All(p => words(trying[p]).Split(' ').All(w => words(a[p]).Split(' ').Any(x => x.StartsWith(w))))))
            {
                work.wrongAttempts.Add(trying);
            }
            JObject response = frame(connection, Ids.TryingCourseAnswerResponse);
            response["qID"] = qID;
            response["isValid"] = right != null;
            // the next move of the line the answer follows
            string[] tried = ((string)trying["moveNames"] ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string[] line = ((string)answers.FirstOrDefault(a => ((string)a["moveNames"] ?? "").StartsWith((string)trying["moveNames"] ?? ""))?["moveNames"] ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
            response["bestMove"] = line.Length > tried.Length ? line[tried.Length] : "";
            connection.Send(response);
        }

        // Answers compare word by word, in any order (marked squares, notations), and case aside
        private static string words(JToken text)
        {
            return string.Join(" ", ((string)text ?? "").ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries).OrderBy(w => w));
        }

        [Handles(Ids.SubmitCourseAnswerRequest)]
        private void onSubmitCourseAnswer(Connection connection, Account account, JObject request)
        {
            long qID = (long?)request["qID"] ?? 0;
            long fileID = (long?)request["fileID"] ?? 0;
            int submitType = (int?)request["submitType"] ?? 2;
            CourseNode file = state.FindCourseFile(account, fileID);
            JObject question = file == null ? null : state.AssignedQuestions(account, file).FirstOrDefault(q => (long)q["qID"] == qID);
            JObject response = frame(connection, Ids.SubmitCourseAnswerResponse);
            response["qID"] = qID;
            response["fileID"] = fileID;
            response["submitType"] = submitType;
            response["success"] = question != null;
            response["nextQID"] = 0;
            if (question != null)
            {
                CourseWork work = state.WorkOf(account, qID);
                work.submitted = ((JArray)request["answer"] ?? new JArray()).Cast<JObject>().ToList();
                if (submitType == 2 && work.status != 3)
                {
                    work.status = 3;
                    work.timeTaken = (long)(DateTime.UtcNow - work.picked).TotalMilliseconds;
                    DateTime published = state.CoursePublished.TryGetValue(work.qID, out DateTime at) ? at : state.Started;
                    work.myScore = answerScore(question, work.submitted.Count, work.wrongAttempts.Count, work.timeTaken, (long)(work.picked - published).TotalMilliseconds);
                }
                response["nextQID"] = state.AssignedQuestions(account, file).Select(q => (long)q["qID"]).FirstOrDefault(id => id != qID && state.WorkOf(account, id).status != 3);
            }
            connection.Send(response);
        }

        // The score, as CourseScoreCalculation tells the app: answers and wrong tries by the question's difficulty, a time bonus, and a bonus for picking it early.
        // A coaching task (pickedAfter null) has no pick bonus and its first time bonus within its ideal time, as PuzzleParticipantRow reads an OnlineCoachingPlayer's score
        private int answerScore(JObject question, int answers, int wrongTries, long timeTaken, long? pickedAfter)
        {
            JObject calculation = state.CourseScoreCalculation;
            JToken byType = calculation["scoreCalculationList"].FirstOrDefault(c => (int)c["questionType"] == (int)question["type"]) ?? calculation["scoreCalculationList"].First();
            JToken rating = byType["scoreCalculation"].FirstOrDefault(r => (int)r["difficultyLevel"] == ((int?)question["difficulty"] ?? 1)) ?? byType["scoreCalculation"].First();
            int score = Math.Max(1, answers) * (int)rating["correctVariation"] + wrongTries * (int)rating["wrontAttempt"];
            List<long> times = pickedAfter == null ? new List<long> { ((long?)question["idealTimeToSolve"] ?? 0) * 1000, 0 } : rating["timeList"].ToObject<List<long>>();
            List<int> bonuses = rating["timeBonusList"].ToObject<List<int>>();
            // the last limit of each list stands for "later": no bonus, as the app reads it back
            score += times.Take(times.Count - 1).Select((t, i) => timeTaken <= t ? bonuses[i] : 0).FirstOrDefault(b => b > 0);
            if (pickedAfter == null) return score;
            List<long> pickTimes = calculation["pickTimeList"].ToObject<List<long>>();
            List<int> pickBonuses = calculation["pickTimeBonusList"].ToObject<List<int>>();
            score += pickTimes.Take(pickTimes.Count - 1).Select((t, i) => pickedAfter <= t ? pickBonuses[i] : 0).FirstOrDefault(b => b > 0);
            return score;
        }

        [Handles(Ids.AddNewNodeRequest)]
        private void onAddNewNode(Connection connection, Account account, JObject request)
        {
            JObject newNode = (JObject)request["newNode"];
            string path = (string)newNode["path"] ?? "";
            if (path.Length == 0 || state.FindCourseNode(account, path) != null || (path.Length > 1 && state.FindCourseNode(account, path.Substring(0, path.Length - 1)) == null))
            {
                Console.WriteLine("#" + connection.Number + " no node added at '" + path + "'");
                return;
            }
            CourseNode node = new CourseNode
            {
                nodeName = (string)newNode["nodeName"],
                path = path,
                fileType = (int?)newNode["fileType"] ?? 0,
                ownerId = account.playerId,
                institutionId = account.institutionIdList.FirstOrDefault()
            };
            node.fileID = node.fileType == 1 ? state.NextCourseId() : 0;
            state.CourseNodes.Add(node);
            JObject response = frame(connection, Ids.AddNewNodeResponse);
            response["newNode"] = Messages.FileStructureNode(node, state.CourseNodesOf(account).ToList());
            connection.Send(response);
        }

        // A rename, or with oldPath a move: the node's children follow it
        [Handles(Ids.UpdateNodeRequest)]
        private void onUpdateNode(Connection connection, Account account, JObject request)
        {
            JObject changed = (JObject)request["node"];
            string path = (string)changed["path"];
            string oldPath = (string)request["oldPath"];
            CourseNode node = state.FindCourseNode(account, string.IsNullOrEmpty(oldPath) ? path : oldPath);
            if (node == null || node.path == "0")
            {
                Console.WriteLine("#" + connection.Number + " no node to update at '" + (oldPath ?? path) + "'");
                return;
            }
            node.nodeName = (string)changed["nodeName"];
            if (!string.IsNullOrEmpty(oldPath))
            {
                foreach (CourseNode child in state.CourseNodesOf(account).Where(n => n.path.StartsWith(oldPath)).ToList())
                {
                    child.path = path + child.path.Substring(oldPath.Length);
                    child.ownerId = account.playerId;
                    child.institutionId = account.institutionIdList.FirstOrDefault();
                }
            }
            JObject response = frame(connection, Ids.UpdateNodeResponse);
            response["node"] = Messages.FileStructureNode(node, state.CourseNodesOf(account).ToList());
            connection.Send(response);
        }

        [Handles(Ids.DeleteNodeRequest)]
        private void onDeleteNode(Connection connection, Account account, JObject request)
        {
            string path = (string)request["node"]?["path"] ?? "";
            CourseNode node = state.FindCourseNode(account, path);
            if (node == null || node.path == "0")
            {
                Console.WriteLine("#" + connection.Number + " no node to delete at '" + path + "'");
                return;
            }
            List<CourseNode> nodes = state.CourseNodesOf(account).ToList();
            JObject response = frame(connection, Ids.DeleteNodeResponse);
            response["node"] = Messages.FileStructureNode(node, nodes);
            state.CourseNodes.RemoveAll(n => nodes.Contains(n) && n.path.StartsWith(path));
            connection.Send(response);
        }

        [Handles(Ids.CoachCourseQuestionListRequest)]
        private void onCoachCourseQuestionList(Connection connection, Account account, JObject request)
        {
            CourseNode file = state.FindCourseFile(account, (long?)request["fileID"] ?? 0);
            if (file == null)
            {
                Console.WriteLine("#" + connection.Number + " no course file " + request["fileID"]);
                return;
            }
            JObject response = frame(connection, Ids.CoachCourseQuestionListResponse);
            response["file"] = Messages.FileStructureNode(file, state.CourseNodesOf(account).ToList());
            response["courseQuestionList"] = new JArray(file.questions.OrderBy(q => (int)q["indexValue"]));
            connection.Send(response);
        }

        // The app sends a file's new questions a few at a time; the answer comes once, on the last message
        [Handles(Ids.AppendCourseQuestionRequest)]
        private void onAppendCourseQuestion(Connection connection, Account account, JObject request)
        {
            long fileID = (long?)request["fileID"] ?? 0;
            CourseNode file = state.FindCourseFile(account, fileID);
            if (!state.PendingQuestions.TryGetValue(fileID, out List<JObject> pending))
            {
                state.PendingQuestions[fileID] = pending = new List<JObject>();
            }
            pending.AddRange(((JArray)request["courseQuestionList"] ?? new JArray()).Cast<JObject>());
            if (!((bool?)request["isLastMessage"] ?? true))
            {
                return;
            }
            state.PendingQuestions.Remove(fileID);
            JObject response = frame(connection, Ids.AppendCourseQuestionResponse);
            response["fileID"] = fileID;
            if (file == null)
            {
                response["errorMessage"] = "The file could not be found.";
                response["totalQuestions"] = 0;
                connection.Send(response);
                return;
            }
            foreach (JObject question in pending)
            {
                question["qID"] = state.NextCourseId();
                question["fileID"] = fileID;
                question["indexValue"] = file.questions.Count + 1;
                question["sharedGroups"] = new JArray();
                file.questions.Add(question);
            }
            response["errorMessage"] = "";
            response["totalQuestions"] = file.questions.Count;
            connection.Send(response);
        }

        [Handles(Ids.EditCourseQuestionRequest)]
        private void onEditCourseQuestion(Connection connection, Account account, JObject request)
        {
            JObject edited = (JObject)request["courseQuestion"];
            long qID = (long?)edited?["qID"] ?? 0;
            CourseNode file = state.CourseNodesOf(account).FirstOrDefault(n => n.questions.Any(q => (long)q["qID"] == qID));
            JObject response = frame(connection, Ids.EditCourseQuestionResponse);
            if (file == null)
            {
                response["errorMessage"] = "The question could not be found.";
                connection.Send(response);
                return;
            }
            JObject question = file.questions.First(q => (long)q["qID"] == qID);
            edited["fileID"] = file.fileID;
            edited["indexValue"] = question["indexValue"];
            edited["sharedGroups"] = question["sharedGroups"];
            file.questions[file.questions.IndexOf(question)] = edited;
            response["errorMessage"] = "";
            connection.Send(response);
        }

        [Handles(Ids.DeleteQuestionsRequest)]
        private void onDeleteQuestions(Connection connection, Account account, JObject request)
        {
            long fileID = (long?)request["fileID"] ?? 0;
            List<long> ids = request["questionIDList"]?.ToObject<List<long>>() ?? new List<long>();
            CourseNode file = state.FindCourseFile(account, fileID);
            if (file != null)
            {
                file.questions.RemoveAll(q => ids.Contains((long)q["qID"]));
                for (int i = 0; i < file.questions.Count; i++)
                {
                    file.questions[i]["indexValue"] = i + 1;
                }
            }
            JObject response = frame(connection, Ids.DeleteQuestionsResponse);
            response["fileID"] = fileID;
            response["questionIDList"] = new JArray(file == null ? new List<long>() : ids);
            connection.Send(response);
        }

        [Handles(Ids.AssignCourseQuestionRequest)]
        [Handles(Ids.UnassignCourseQuestionRequest)]
        private void onAssignCourseQuestion(Connection connection, Account account, JObject request)
        {
            bool assign = (int)request["messageId"] == Ids.AssignCourseQuestionRequest;
            long groupId = (long?)request["selectedGroupId"] ?? 0;
            List<JObject> questions = assignedQuestions(account, request);
            bool success = questions.Count > 0 && state.Groups.Any(g => g.groupId == groupId && g.members.Contains(account.playerId));
            if (success)
            {
                foreach (JObject question in questions)
                {
                    JArray groups = (JArray)question["sharedGroups"];
                    JToken existing = groups.FirstOrDefault(g => (long)g == groupId);
                    if (assign && existing == null)
                    {
                        groups.Add(groupId);
                        if (!state.CoursePublished.ContainsKey((long)question["qID"]))
                        {
                            state.CoursePublished[(long)question["qID"]] = DateTime.UtcNow;
                        }
                    }
                    else if (!assign && existing != null)
                    {
                        existing.Remove();
                    }
                }
            }
            JObject response = frame(connection, assign ? Ids.AssignCourseQuestionResponse : Ids.UnassignCourseQuestionResponse);
            response["success"] = success;
            connection.Send(response);
        }

        // The questions a request names: its idList, else every question of its file, or of the files under its folder
        private List<JObject> assignedQuestions(Account account, JObject request)
        {
            List<long> ids = request["idList"]?.ToObject<List<long>>() ?? new List<long>();
            IEnumerable<CourseNode> nodes = state.CourseNodesOf(account).Where(n => n.path.StartsWith("0"));
            if (ids.Count > 0)
            {
                return nodes.SelectMany(n => n.questions).Where(q => ids.Contains((long)q["qID"])).ToList();
            }
            if ((int?)request["fileType"] == 0)
            {
                string folderPath = (string)request["folderPath"] ?? "";
                return folderPath.Length == 0 ? new List<JObject>() : nodes.Where(n => n.path.StartsWith(folderPath)).SelectMany(n => n.questions).ToList();
            }
            long fileID = (long?)request["fileID"] ?? 0;
            return nodes.Where(n => n.fileType == 1 && n.fileID == fileID).SelectMany(n => n.questions).ToList();
        }

        // The students of a batch, and the questions of some files the batch was given
        private List<Account> batchStudents(long batchID)
        {
            Group batch = state.Groups.FirstOrDefault(g => g.groupId == batchID);
            return batch == null ? new List<Account>() : batch.members.Select(state.FindAccount).Where(a => a != null && a.userType == 1).ToList();
        }

        private static List<JObject> batchQuestions(IEnumerable<CourseNode> files, long batchID)
        {
            return files.Where(n => n.fileType == 1).SelectMany(n => n.questions).Where(q => q["sharedGroups"].Any(g => (long)g == batchID)).ToList();
        }

        // A coach's view of a folder for a batch: per node in it, each student's solved questions and score
        [Handles(Ids.FolderDashboardRequest)]
        private void onFolderDashboard(Connection connection, Account account, JObject request)
        {
            long batchID = (long?)request["batchID"] ?? 0;
            string folderPath = (string)request["folderPath"] ?? "";
            List<CourseNode> nodes = state.CourseNodesOf(account).ToList();
            JObject response = frame(connection, Ids.FolderDashboardResponse);
            response["batchID"] = batchID;
            response["fileList"] = new JArray(nodes.Where(n => n.path.Length == folderPath.Length + 1 && n.path.StartsWith(folderPath)).Select(node =>
            {
                List<JObject> questions = batchQuestions(nodes.Where(n => n.path.StartsWith(node.path)), batchID);
                JObject fileNode = Messages.Nested(Ids.DashboardFileNode, -1);
                fileNode["fileID"] = node.fileID;
                fileNode["path"] = node.path;
                fileNode["questionsAssigned"] = questions.Count;
                fileNode["studentsList"] = new JArray(batchStudents(batchID).Select(student =>
                {
                    List<CourseWork> works = questions.Select(q => state.WorkOf(student, (long)q["qID"])).ToList();
                    JObject player = Messages.BasePlayerOf(Messages.Nested(Ids.DashboardPlayerCourse, student.playerId), student);
                    player["timeTaken"] = works.Where(w => w.status == 3).Sum(w => w.timeTaken);
                    player["status"] = works.Count > 0 && works.All(w => w.status == 3) ? 3 : works.Any(w => w.status > 1) ? 2 : 1;
                    player["myScore"] = works.Sum(w => w.myScore);
                    player["questionsSolved"] = works.Count(w => w.status == 3);
                    return player;
                }));
                return fileNode;
            }));
            connection.Send(response);
        }

        // A coach's view of a file for a batch: per question its answers and each student's work
        [Handles(Ids.FileDashboardRequest)]
        private void onFileDashboard(Connection connection, Account account, JObject request)
        {
            long batchID = (long?)request["batchID"] ?? 0;
            CourseNode file = state.FindCourseFile(account, (long?)request["fileID"] ?? 0);
            JObject response = frame(connection, Ids.FileDashboardResponse);
            response["batchID"] = batchID;
            response["questionList"] = new JArray(file == null ? new JObject[0] : batchQuestions(new[] { file }, batchID).OrderBy(q => (int)q["indexValue"]).Select(question =>
            {
                List<Account> students = batchStudents(batchID);
                JObject dashboard = Messages.Nested(Ids.DashboardQuestion, -1);
                dashboard["question"] = courseQuestion(account, question);
                dashboard["submittedAnswers"] = submittedAnswers(students, (long)question["qID"]);
                dashboard["participants"] = new JArray(students.Select(s => playerCourse(s, state.WorkOf(s, (long)question["qID"]), (long)question["qID"])));
                return dashboard;
            }));
            connection.Send(response);
        }

        // Each different answer given to a question, with who gave it
        private JArray submittedAnswers(List<Account> students, long qID)
        {
            JArray answers = new JArray();
            foreach (var given in students.Select(s => state.WorkOf(s, qID)).Where(w => w.status == 3 && w.submitted.Count > 0).GroupBy(w => w.submitted[0].ToString(Newtonsoft.Json.Formatting.None)))
            {
                JObject answer = Messages.Nested(Ids.SubmittedCourseAnswer, -1);
                answer["answer"] = given.First().submitted[0].DeepClone();
                answer["submittedPlayers"] = new JArray(given.Select(w => w.playerId));
                answers.Add(answer);
            }
            return answers;
        }

        // A question opened for discussion: its answers, the students of its batches, the questions before and after it, and its chat
        [Handles(Ids.DiscussCourseQuestionRequest)]
        private void onDiscussCourseQuestion(Connection connection, Account account, JObject request)
        {
            long qID = (long?)request["qID"] ?? 0;
            CourseNode file = state.CourseNodesOf(account).FirstOrDefault(n => n.path.StartsWith("0") && n.questions.Any(q => (long)q["qID"] == qID));
            if (file == null)
            {
                Console.WriteLine("#" + connection.Number + " no course question " + qID);
                return;
            }
            JObject question = file.questions.First(q => (long)q["qID"] == qID);
            List<JObject> list = account.userType > 1 ? file.questions.OrderBy(q => (int)q["indexValue"]).ToList() : state.AssignedQuestions(account, file);
            int index = list.IndexOf(question);
            JObject previous = index > 0 ? list[index - 1] : null;
            JObject next = index >= 0 && index < list.Count - 1 ? list[index + 1] : null;
            List<Account> students = question["sharedGroups"].SelectMany(g => batchStudents((long)g)).Distinct().ToList();
            state.Discussing[connection] = qID;
            JObject response = frame(connection, Ids.DiscussCourseQuestionResponse);
            response["question"] = courseQuestion(account, question);
            response["submittedAnswers"] = submittedAnswers(students, qID);
            response["participants"] = new JArray(students.Select(s => playerCourse(s, state.WorkOf(s, qID), qID)));
            response["prevQuesID"] = (long?)previous?["qID"] ?? 0;
            response["prevQuesSolved"] = previous != null && (account.userType > 1 || state.WorkOf(account, (long)previous["qID"]).status == 3);
            response["nextQuesID"] = (long?)next?["qID"] ?? 0;
            response["nextQuesSolved"] = next != null && (account.userType > 1 || state.WorkOf(account, (long)next["qID"]).status == 3);
            response["fileID"] = file.fileID;
            response["chatList"] = new JArray(state.CourseChats.Where(c => (long)c["sourceID"] == qID));
            connection.Send(response);
        }

        // A chat line or a suggested line of moves on a question, to everyone discussing it
        [Handles(Ids.SendCourseChat)]
        [Handles(Ids.SendCourseChatVariation)]
        private void onSendCourseChat(Connection connection, Account account, JObject request)
        {
            long qID = (long?)request["qID"] ?? 0;
            bool isVariation = (int)request["messageId"] == Ids.SendCourseChatVariation;
            JObject reply = state.CourseChats.FirstOrDefault(c => (long)c["chatId"] == ((long?)request["replyChatId"] ?? 0));
            JObject chat = Messages.Nested(Ids.CourseChat, -1);
            chat["sourceID"] = qID;
            chat["chatId"] = state.CourseChats.Count + 1;
            chat["chatType"] = isVariation ? 3 : 2;
            chat["chatMessage"] = (string)request["chatMessage"] ?? "";
            chat["replyPlayerName"] = (string)reply?["chatOwner"]?["name"] ?? "";
            chat["replyText"] = (string)reply?["chatMessage"] ?? "";
            chat["replyChatId"] = (long?)request["replyChatId"] ?? 0;
            chat["chatOwner"] = playerCourse(account, state.WorkOf(account, qID), qID);
            chat["variation"] = isVariation ? request["variation"] : null;
            state.CourseChats.Add(chat);
            foreach (Connection other in state.Discussing.Where(d => d.Value == qID && connections.Contains(d.Key)).Select(d => d.Key).ToList())
            {
                JObject copy = (JObject)chat.DeepClone();
                copy["playerId"] = other.Account?.playerId ?? -1;
                other.Send(copy);
            }
        }

        // A day's homework: the offline items the player entered and the app's own, an item of each kind ABFeatures lists
        [Handles(Ids.GetMyHomeworkDetails)]
        private void onGetMyHomeworkDetails(Connection connection, Account account, JObject request)
        {
            DateTime day = DateTime.TryParse(((string)request["date"] ?? "").Split(' ')[0], out DateTime asked) ? asked.Date : DateTime.Today;
            JObject response = frame(connection, Ids.MyHomeworkDetailsResponse);
            response["offlineItemList"] = state.OfflineHomework.TryGetValue((account.playerId, day), out JArray offline) ? offline.DeepClone() : homeworkItems(account, _ => null);
            response["appItemList"] = homeworkItems(account, type => state.Homework.FirstOrDefault(e => e.playerId == account.playerId && e.date == day && e.type == type));
            response["date"] = day.ToString("yyyy-MM-dd") + " 00:00:00.0";
            response["dateDiff"] = (int)(DateTime.Today - day).TotalDays;
            connection.Send(response);
        }

        private JArray homeworkItems(Account account, Func<int, HomeworkEntry> entryOf)
        {
            return new JArray(state.ABFeatures["homeworkItemList"].Select(item =>
            {
                HomeworkEntry entry = entryOf((int)item["type"]) ?? new HomeworkEntry { type = (int)item["type"] };
                JObject statistics = Messages.Nested(Ids.HomeworkStatisticsItem, account.playerId);
                statistics["type"] = entry.type;
                statistics["remarks"] = entry.remarks;
                statistics["timeSpent"] = entry.timeSpent;
                statistics["count"] = entry.count;
                statistics["rating"] = entry.rating;
                return statistics;
            }));
        }

        [Handles(Ids.UpdateMyHomeworkData)]
        private void onUpdateMyHomeworkData(Connection connection, Account account, JObject request)
        {
            bool valid = DateTime.TryParse(((string)request["date"] ?? "").Split(' ')[0], out DateTime day);
            if (valid)
            {
                state.OfflineHomework[(account.playerId, day.Date)] = (JArray)request["offlineItemList"] ?? new JArray();
                foreach (JObject item in ((JArray)request["appItemList"] ?? new JArray()).Cast<JObject>())
                {
                    state.Homework.RemoveAll(e => e.playerId == account.playerId && e.date == day.Date && e.type == (int)item["type"]);
                    state.Homework.Add(new HomeworkEntry { playerId = account.playerId, date = day.Date, type = (int)item["type"], remarks = (string)item["remarks"] ?? "",
                        timeSpent = (long?)item["timeSpent"] ?? 0, count = (int?)item["count"] ?? 0, rating = (int?)item["rating"] ?? 0 });
                }
            }
            JObject response = frame(connection, Ids.UpdateMyHomeworkDataResponse);
            response["status"] = valid ? 0 : 1;
            connection.Send(response);
        }
    }
}
