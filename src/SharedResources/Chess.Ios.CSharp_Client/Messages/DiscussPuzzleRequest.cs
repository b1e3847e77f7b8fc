/*
 * Carries only a long puzzle ID, tagged DISCUSS_PUZZLE_REQUEST for the base message.
 */
namespace Messages
{
    public class DiscussPuzzleRequest : BaseMessage
    {
        public long puzzleId {get;set;}

        public DiscussPuzzleRequest() : base(-1,1,"",MessageType.DISCUSS_PUZZLE_REQUEST)
        {

        }


    }
}
