/*
 * Pairs an int task ID with the OnlineCoachingPlayer that holds the solution, tagged
 * STUDENT_SUBMITTED_TASK.
 */
namespace Messages
{
    public class StudentSubmittedTask : BaseMessage
    {
        public int taskID { get; set; }
        public OnlineCoachingPlayer solution { get; set; }

        public StudentSubmittedTask() : base(-1, 1, "", MessageType.STUDENT_SUBMITTED_TASK)
        {
        }
    }
}
