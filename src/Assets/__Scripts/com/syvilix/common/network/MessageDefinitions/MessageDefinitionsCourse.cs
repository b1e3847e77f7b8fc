/*
 * Course messages covering a tree of file and folder nodes, question lists, answers, discussion
 * chats and dashboards. Each parameterless constructor passes the same player, type and session
 * values plus its own message id. The ids here run from 1700001 to 1700058 with no repeats. Most
 * request and response pairs take consecutive ids, for example AddNewNodeRequest 1700004 and
 * AddNewNodeResponse 1700005. TryingCourseAnswerRequest is 1700034 while
 * TryingCourseAnswerResponse is 1700042. CourseArrow, CourseAnswerVariation and
 * CourseSelectedSquares add nothing to their base classes except a fixed id.
 */
using System.Collections.Generic;

namespace Messages
{
	/// <summary>
	/// Carries a whole FileStructureNode. The same type is used by the update, delete and
	/// structure-list messages, so one node shape serves every tree operation.
	/// </summary>
	public class AddNewNodeRequest:BaseMessage{
		public FileStructureNode newNode {get;set;}
		public AddNewNodeRequest() : base(-1L, 1, "", 1700004) {}
	}
	public class AddNewNodeResponse:BaseMessage{
		public FileStructureNode newNode {get;set;}
		public AddNewNodeResponse() : base(-1L, 1, "", 1700005) {}
	}
	/// <summary>
	/// Has the same payload as UpdateCourseQuestionListRequest plus isLoadingFromPGN. Its response
	/// reports totalQuestions and an errorMessage string, where the update response has only a
	/// success flag.
	/// </summary>
	public class AppendCourseQuestionRequest:BaseMessage{
		public long fileID {get;set;}
		public List<CoachCourseQuestion> courseQuestionList {get;set;}
		public bool isLastMessage {get;set;}
		public bool isLoadingFromPGN {get;set;}
		public AppendCourseQuestionRequest() : base(-1L, 1, "", 1700016) {}
	}
	public class AppendCourseQuestionResponse:BaseMessage{
		public string errorMessage {get;set;}
		public long fileID {get;set;}
		public int totalQuestions {get;set;}
		public AppendCourseQuestionResponse() : base(-1L, 1, "", 1700017) {}
	}
	/// <summary>
	/// AssignCourseQuestionRequest and UnassignCourseQuestionRequest have identical fields. Only
	/// the class and the id (1700045 or 1700047) tell them apart. UnlockCourseQuestionRequest takes
	/// a list of group ids instead of one selectedGroupId.
	/// </summary>
	public class AssignCourseQuestionRequest:BaseMessage{
		public List<long> idList {get;set;}
		public int fileType {get;set;}
		public long fileID {get;set;}
		public long selectedGroupId {get;set;}
		public string folderPath {get;set;}
		public AssignCourseQuestionRequest() : base(-1L, 1, "", 1700045) {}
	}
	public class AssignCourseQuestionResponse:BaseMessage{
		public bool success {get;set;}
		public AssignCourseQuestionResponse() : base(-1L, 1, "", 1700046) {}
	}
	/// <summary>
	/// Declares qID, fileID and indexValue directly. CourseQuestion reaches the same three values
	/// through its questionItem, a BaseQuestionListItem, so they sit at different depths in the two
	/// types. This class names its group list sharedGroups, where CourseQuestion has sharedBatches.
	/// </summary>
	public class CoachCourseQuestion:BaseQuestion{
		public long qID {get;set;}
		public long fileID {get;set;}
		public int indexValue {get;set;}
		public List<CourseArrow> arrowList {get;set;}
		public List<CourseAnswerVariation> answerList {get;set;}
		public CourseSelectedSquares courseSelectedSquare {get;set;}
		public List<long> sharedGroups {get;set;}
		public CoachCourseQuestion() : base(-1L, 1, "", 1700011) {}
	}
	public class CoachCourseQuestionListRequest:BaseMessage{
		public long fileID {get;set;}
		public CoachCourseQuestionListRequest() : base(-1L, 1, "", 1700012) {}
	}
	/// <summary>
	/// Returns the file node with full CoachCourseQuestion objects.
	/// StudentCourseQuestionListResponse returns the same node with CourseQuestionListItem
	/// summaries instead.
	/// </summary>
	public class CoachCourseQuestionListResponse:BaseMessage{
		public FileStructureNode file {get;set;}
		public List<CoachCourseQuestion> courseQuestionList {get;set;}
		public CoachCourseQuestionListResponse() : base(-1L, 1, "", 1700013) {}
	}
	public class CourseAnswerVariation:BasePuzzleVariation{
		public CourseAnswerVariation() : base(-1L, 1, "", 1700010) {}
	}
	public class CourseArrow:BaseArrow{
		public CourseArrow() : base(-1L, 1, "", 1700043) {}
	}
	/// <summary>
	/// Extends BaseDiscussionChat with an owner and a variation. Because variation is null until
	/// assigned, a text-only chat and a chat carrying a variation use the same type.
	/// </summary>
	public class CourseChat:BaseDiscussionChat{
		public PlayerCourse chatOwner {get;set;}
		public CourseAnswerVariation variation {get;set;}
		public CourseChat() : base(-1L, 1, "", 1700038) {}
	}
	public class CourseChatList:BaseMessage{
		public List<CourseChat> chatList {get;set;}
		public CourseChatList() : base(-1L, 1, "", 1700039) {}
	}
	public class CourseQuestion:BaseQuestion{
		public CourseQuestionListItem questionItem {get;set;}
		public List<CourseArrow> arrowList {get;set;}
		public List<CourseAnswerVariation> answerList {get;set;}
		public CourseSelectedSquares courseSelectedSquare {get;set;}
		public List<long> sharedBatches {get;set;}
		public CourseQuestion() : base(-1L, 1, "", 1700030) {}
	}
	public class CourseQuestionListItem:BaseQuestionListItem{
		public PlayerCourse mySolution {get;set;}
		public int type {get;set;}
		public CourseQuestionListItem() : base(-1L, 1, "", 1700024) {}
	}
	/// <summary>
	/// pickTimeList holds longs and pickTimeBonusList holds ints, and nothing in the type ties
	/// their lengths together. Any reading by matching index relies on the sender keeping both
	/// counts equal. Each item in scoreCalculationList pairs one questionType with its own list of
	/// PuzzleRatingCalculation.
	/// </summary>
	public class CourseScoreCalculation:BaseMessage{
		public List<long> pickTimeList {get;set;}
		public List<int> pickTimeBonusList {get;set;}
		public List<CourseScoreCalculationItem> scoreCalculationList {get;set;}
		public CourseScoreCalculation() : base(-1L, 1, "", 1700036) {}
	}
	public class CourseScoreCalculationItem:BaseMessage{
		public int questionType {get;set;}
		public List<PuzzleRatingCalculation> scoreCalculation {get;set;}
		public CourseScoreCalculationItem() : base(-1L, 1, "", 1700037) {}
	}
	public class CourseSelectedSquares:BaseSelectedSquares{
		public CourseSelectedSquares() : base(-1L, 1, "", 1700044) {}
	}
	/// <summary>
	/// Gives a file's path and questionsAssigned, plus one DashboardPlayerCourse per student, each
	/// with its own questionsSolved count.
	/// </summary>
	public class DashboardFileNode:BaseMessage{
		public long fileID {get;set;}
		public string path {get;set;}
		public int questionsAssigned {get;set;}
		public List<DashboardPlayerCourse> studentsList {get;set;}
		public DashboardFileNode() : base(-1L, 1, "", 1700051) {}
	}
	public class DashboardPlayerCourse:BaseSolvePlayer{
		public int questionsSolved {get;set;}
		public DashboardPlayerCourse() : base(-1L, 1, "", 1700050) {}
	}
	/// <summary>
	/// Holds the same three fields that open DiscussCourseQuestionResponse (question,
	/// submittedAnswers, participants), without the prev/next ids, fileID and chatList.
	/// </summary>
	public class DashboardQuestion:BaseMessage{
		public CourseQuestion question {get;set;}
		public List<SubmittedCourseAnswer> submittedAnswers {get;set;}
		public List<PlayerCourse> participants {get;set;}
		public DashboardQuestion() : base(-1L, 1, "", 1700049) {}
	}
	public class DeleteNodeRequest:BaseMessage{
		public FileStructureNode node {get;set;}
		public DeleteNodeRequest() : base(-1L, 1, "", 1700008) {}
	}
	public class DeleteNodeResponse:BaseMessage{
		public FileStructureNode node {get;set;}
		public DeleteNodeResponse() : base(-1L, 1, "", 1700009) {}
	}
	/// <summary>
	/// The response repeats the request's shape exactly, fileID plus a list of question ids.
	/// </summary>
	public class DeleteQuestionsRequest:BaseMessage{
		public long fileID {get;set;}
		public List<long> questionIDList {get;set;}
		public DeleteQuestionsRequest() : base(-1L, 1, "", 1700057) {}
	}
	public class DeleteQuestionsResponse:BaseMessage{
		public long fileID {get;set;}
		public List<long> questionIDList {get;set;}
		public DeleteQuestionsResponse() : base(-1L, 1, "", 1700058) {}
	}
	public class DiscussCourseQuestionRequest:BaseMessage{
		public long qID {get;set;}
		public long fileID {get;set;}
		public DiscussCourseQuestionRequest() : base(-1L, 1, "", 1700028) {}
	}
	/// <summary>
	/// prevQuesID and nextQuesID are plain longs, so either one reads 0 when the sender leaves it
	/// unset. The two solved flags likewise read false.
	/// </summary>
	public class DiscussCourseQuestionResponse:BaseMessage{
		public CourseQuestion question {get;set;}
		public List<SubmittedCourseAnswer> submittedAnswers {get;set;}
		public List<PlayerCourse> participants {get;set;}
		public long prevQuesID {get;set;}
		public bool prevQuesSolved {get;set;}
		public long nextQuesID {get;set;}
		public bool nextQuesSolved {get;set;}
		public long fileID {get;set;}
		public List<CourseChat> chatList {get;set;}
		public DiscussCourseQuestionResponse() : base(-1L, 1, "", 1700029) {}
	}
	public class EditCourseQuestionRequest:BaseMessage{
		public CoachCourseQuestion courseQuestion {get;set;}
		public EditCourseQuestionRequest() : base(-1L, 1, "", 1700018) {}
	}
	public class EditCourseQuestionResponse:BaseMessage{
		public string errorMessage {get;set;}
		public EditCourseQuestionResponse() : base(-1L, 1, "", 1700019) {}
	}
	/// <summary>
	/// The file dashboard is keyed by a numeric fileID and the folder dashboard by a folderPath
	/// string. Both requests and both responses carry batchID.
	/// </summary>
	public class FileDashboardRequest:BaseMessage{
		public long fileID {get;set;}
		public long batchID {get;set;}
		public FileDashboardRequest() : base(-1L, 1, "", 1700052) {}
	}
	public class FileDashboardResponse:BaseMessage{
		public long batchID {get;set;}
		public List<DashboardQuestion> questionList {get;set;}
		public FileDashboardResponse() : base(-1L, 1, "", 1700053) {}
	}
	/// <summary>
	/// One type describes every node, distinguished only by the int fileType. It holds no child
	/// references, just childCount and a path string, so nesting can only be read from paths and
	/// counts. It also carries three separate question counters: total, solved and assigned.
	/// </summary>
	public class FileStructureNode:BaseMessage{
		public long fileID {get;set;}
		public string nodeName {get;set;}
		public string path {get;set;}
		public int childCount {get;set;}
		public int fileType {get;set;}
		public bool isLocked {get;set;}
		public bool editable {get;set;}
		public List<long> sharedGroups {get;set;}
		public int totalQuestions {get;set;}
		public int questionsSolved {get;set;}
		public int questionsAssigned {get;set;}
		public FileStructureNode() : base(-1L, 1, "", 1700001) {}
	}
	public class FolderDashboardRequest:BaseMessage{
		public string folderPath {get;set;}
		public long batchID {get;set;}
		public FolderDashboardRequest() : base(-1L, 1, "", 1700054) {}
	}
	public class FolderDashboardResponse:BaseMessage{
		public long batchID {get;set;}
		public List<DashboardFileNode> fileList {get;set;}
		public FolderDashboardResponse() : base(-1L, 1, "", 1700055) {}
	}
	/// <summary>
	/// Has no fields; the message id alone makes the request. HasUnsolvedQuestionsRequest below is
	/// built the same way.
	/// </summary>
	public class GetCourseScoreCalculation:BaseMessage{
		public GetCourseScoreCalculation() : base(-1L, 1, "", 1700035) {}
	}
	public class HasUnsolvedQuestionsRequest:BaseMessage{
		public HasUnsolvedQuestionsRequest() : base(-1L, 1, "", 1700056) {}
	}
	/// <summary>
	/// isLiveUpdate appears on both this request and MyDBStructureResponse.
	/// </summary>
	public class MyDBStructureRequest:BaseMessage{
		public bool isLiveUpdate {get;set;}
		public MyDBStructureRequest() : base(-1L, 1, "", 1700002) {}
	}
	public class MyDBStructureResponse:BaseMessage{
		public List<FileStructureNode> fileList {get;set;}
		public bool isLiveUpdate {get;set;}
		public MyDBStructureResponse() : base(-1L, 1, "", 1700003) {}
	}
	/// <summary>
	/// Adds two lists of variations and a publishTime to BaseSolvePlayer's timeTaken, status and
	/// myScore. Both lists are null until assigned.
	/// </summary>
	public class PlayerCourse:BaseSolvePlayer{
		public List<CourseAnswerVariation> wrongAttempts {get;set;}
		public List<CourseAnswerVariation> submittedVariations {get;set;}
		public long publishTime {get;set;}
		public PlayerCourse() : base(-1L, 1, "", 1700031) {}
	}
	/// <summary>
	/// SendCourseChat and SendCourseChatVariation share qID and replyChatId. One carries a text
	/// chatMessage, the other a CourseAnswerVariation.
	/// </summary>
	public class SendCourseChat:BaseMessage{
		public long qID {get;set;}
		public string chatMessage {get;set;}
		public long replyChatId {get;set;}
		public SendCourseChat() : base(-1L, 1, "", 1700040) {}
	}
	public class SendCourseChatVariation:BaseMessage{
		public long qID {get;set;}
		public CourseAnswerVariation variation {get;set;}
		public long replyChatId {get;set;}
		public SendCourseChatVariation() : base(-1L, 1, "", 1700041) {}
	}
	public class SolveCourseQuestionRequest:BaseMessage{
		public long qID {get;set;}
		public SolveCourseQuestionRequest() : base(-1L, 1, "", 1700025) {}
	}
	public class SolveCourseQuestionResponse:BaseMessage{
		public CourseQuestion question {get;set;}
		public SolveCourseQuestionResponse() : base(-1L, 1, "", 1700026) {}
	}
	public class StudentCourseQuestionListRequest:BaseMessage{
		public long fileID {get;set;}
		public StudentCourseQuestionListRequest() : base(-1L, 1, "", 1700022) {}
	}
	public class StudentCourseQuestionListResponse:BaseMessage{
		public FileStructureNode file {get;set;}
		public List<CourseQuestionListItem> questionList {get;set;}
		public StudentCourseQuestionListResponse() : base(-1L, 1, "", 1700023) {}
	}
	/// <summary>
	/// answer is a list of variations rather than a single one. The response returns qID, fileID
	/// and submitType as the request had them, and adds success and nextQID.
	/// </summary>
	public class SubmitCourseAnswerRequest:BaseMessage{
		public long qID {get;set;}
		public long fileID {get;set;}
		public int submitType {get;set;}
		public List<CourseAnswerVariation> answer {get;set;}
		public bool hasScoreCalculation {get;set;}
		public SubmitCourseAnswerRequest() : base(-1L, 1, "", 1700032) {}
	}
	public class SubmitCourseAnswerResponse:BaseMessage{
		public long qID {get;set;}
		public long fileID {get;set;}
		public int submitType {get;set;}
		public bool success {get;set;}
		public long nextQID {get;set;}
		public SubmitCourseAnswerResponse() : base(-1L, 1, "", 1700033) {}
	}
	/// <summary>
	/// Pairs a single variation with the ids of the players listed for it.
	/// </summary>
	public class SubmittedCourseAnswer:BaseMessage{
		public CourseAnswerVariation answer {get;set;}
		public List<long> submittedPlayers {get;set;}
		public SubmittedCourseAnswer() : base(-1L, 1, "", 1700027) {}
	}
	public class TryingCourseAnswerRequest:BaseMessage{
		public long qID {get;set;}
		public long fileID {get;set;}
		public CourseAnswerVariation tryingAnswer {get;set;}
		public TryingCourseAnswerRequest() : base(-1L, 1, "", 1700034) {}
	}
	/// <summary>
	/// Replies to TryingCourseAnswerRequest with the question id, a bestMove string and an isValid
	/// flag. Its id is 1700042, not the 1700035 that follows the request.
	/// </summary>
	public class TryingCourseAnswerResponse:BaseMessage{
		public long qID {get;set;}
		public string bestMove {get;set;}
		public bool isValid {get;set;}
		public TryingCourseAnswerResponse() : base(-1L, 1, "", 1700042) {}
	}
	public class UnassignCourseQuestionRequest:BaseMessage{
		public List<long> idList {get;set;}
		public int fileType {get;set;}
		public long fileID {get;set;}
		public long selectedGroupId {get;set;}
		public string folderPath {get;set;}
		public UnassignCourseQuestionRequest() : base(-1L, 1, "", 1700047) {}
	}
	public class UnassignCourseQuestionResponse:BaseMessage{
		public bool success {get;set;}
		public UnassignCourseQuestionResponse() : base(-1L, 1, "", 1700048) {}
	}
	public class UnlockCourseQuestionRequest:BaseMessage{
		public List<long> idList {get;set;}
		public int fileType {get;set;}
		public long fileID {get;set;}
		public List<long> selectedGroupIds {get;set;}
		public string folderPath {get;set;}
		public UnlockCourseQuestionRequest() : base(-1L, 1, "", 1700020) {}
	}
	public class UnlockCourseQuestionResponse:BaseMessage{
		public bool success {get;set;}
		public UnlockCourseQuestionResponse() : base(-1L, 1, "", 1700021) {}
	}
	/// <summary>
	/// The response holds only a success flag, unlike the append response's errorMessage and
	/// totalQuestions.
	/// </summary>
	public class UpdateCourseQuestionListRequest:BaseMessage{
		public long fileID {get;set;}
		public List<CoachCourseQuestion> courseQuestionList {get;set;}
		public bool isLastMessage {get;set;}
		public UpdateCourseQuestionListRequest() : base(-1L, 1, "", 1700014) {}
	}
	public class UpdateCourseQuestionListResponse:BaseMessage{
		public bool success {get;set;}
		public UpdateCourseQuestionListResponse() : base(-1L, 1, "", 1700015) {}
	}
	/// <summary>
	/// Sends oldPath beside a node that has its own path field, so two paths travel in one message.
	/// </summary>
	public class UpdateNodeRequest:BaseMessage{
		public FileStructureNode node {get;set;}
		public string oldPath {get;set;}
		public UpdateNodeRequest() : base(-1L, 1, "", 1700006) {}
	}
	public class UpdateNodeResponse:BaseMessage{
		public FileStructureNode node {get;set;}
		public UpdateNodeResponse() : base(-1L, 1, "", 1700007) {}
	}
}
