/*
 * Lists int task IDs together with a coaching ID and an int endType, tagged END_TASK; the list
 * starts null.
 */
using System.Collections.Generic;

namespace Messages
{
    public class EndTask : BaseMessage
    {
		public List<int> taskIDList { get; set; }
        public long coachingID { get; set; }
        public int endType { get; set; }

        public EndTask() : base(-1, 1, "", MessageType.END_TASK)
        {
        }

    }
}
