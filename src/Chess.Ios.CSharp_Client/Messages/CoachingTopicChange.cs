/*
 * Pairs a coaching ID with a new topic string, passing COACHING_TOPIC_CHANGE to the base
 * constructor.
 */
namespace Messages
{
    public class CoachingTopicChange : BaseMessage
    {
        public long coachingID { get; set; }
		public string topic { get; set; }

        public CoachingTopicChange() : base(-1, 1, "", MessageType.COACHING_TOPIC_CHANGE)
        {
        }
    }
}
