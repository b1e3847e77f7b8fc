/*
 * Holds a coaching ID and a list of int task IDs, tagged DELETE_TASK; the list starts null until
 * set.
 */
using System.Collections.Generic;

namespace Messages
{
    public class DeleteTask : BaseMessage
    {
        public long coachingID { get; set; }
        public List<int> taskIDList { get; set; }

        public DeleteTask() : base(-1, 1, "", MessageType.DELETE_TASK)
        {
        }
    }
}
