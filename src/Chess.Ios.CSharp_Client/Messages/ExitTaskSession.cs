/*
 * Holds just a coaching ID, passing EXIT_TASK_SESSION to the base constructor.
 */
namespace Messages
{
    public class ExitTaskSession : BaseMessage
    {
		public long coachingID { get; set; }
		public ExitTaskSession() : base(-1,1,"",MessageType.EXIT_TASK_SESSION)
		{

		}
	}
}
