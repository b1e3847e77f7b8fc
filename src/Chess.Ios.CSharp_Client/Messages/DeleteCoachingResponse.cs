/*
 * Holds the same single coaching ID field as the request, tagged DELETE_COACHING_RESPONSE.
 */
namespace Messages
{
    public class DeleteCoachingResponse : BaseMessage
    {
		public long coachingID { get; set; }
		public DeleteCoachingResponse() : base(-1, 1, "", MessageType.DELETE_COACHING_RESPONSE)
        {

        }
	}
}
