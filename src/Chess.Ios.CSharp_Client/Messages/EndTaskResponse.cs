/*
 * Carries a coaching ID, an int endType and a list of TaskDiscussion records, tagged
 * END_TASK_RESPONSE; the list starts null.
 */
using System.Collections.Generic;

namespace Messages
{
    public class EndTaskResponse : BaseMessage
    {
        public long coachingID { get; set; }
        public int endType { get; set; }
        public List<TaskDiscussion> taskList { get; set; }

        public EndTaskResponse() : base(-1, 1, "", MessageType.END_TASK_RESPONSE)
        {
        }
    }
}
