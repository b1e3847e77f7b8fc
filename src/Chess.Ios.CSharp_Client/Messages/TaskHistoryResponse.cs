/*
 * Holds a coaching ID with its list of TaskDiscussion entries, tagged TASK_HISTORY_RESPONSE; the
 * list starts null until set.
 */
using System.Collections.Generic;

namespace Messages
{
    public class TaskHistoryResponse : BaseMessage
    {
        public long coachingID { get; set; }
        public List<TaskDiscussion> taskList { get; set; }

        public TaskHistoryResponse() : base(-1, 1, "", MessageType.TASK_HISTORY_RESPONSE)
        {
        }
    }
}
