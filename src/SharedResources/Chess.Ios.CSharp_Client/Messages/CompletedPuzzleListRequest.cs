/*
 * Carries latestCompletedTime as a long, tagged COMPLETED_PUZZLE_LIST_REQUEST for the base
 * message.
 */
namespace Messages
{
    public class CompletedPuzzleListRequest : BaseMessage
    {
        public long latestCompletedTime { get; set; }

        public CompletedPuzzleListRequest() : base(-1,1,"",MessageType.COMPLETED_PUZZLE_LIST_REQUEST)
        {

        }
    }
}
