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
            List<CourseNode> nodes = state.CourseNodesOf(account).ToList();
            JObject response = frame(connection, Ids.MyDBStructureResponse);
            response["fileList"] = new JArray(nodes.Select(n => Messages.FileStructureNode(n, nodes)));
            response["isLiveUpdate"] = false;
            connection.Send(response);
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
    }
}
