/*
 * Lists square name strings for one coaching ID, tagged DELETE_ARROW; the list is null unless
 * assigned.
 */
using System.Collections.Generic;

namespace Messages
{
    public class DeleteArrow : BaseMessage
    {
        public long coachingID { get; set; }
        public List<string> squareNameList { get; set; }

        public DeleteArrow() : base(-1, 1, "", MessageType.DELETE_ARROW)
        {
        }
    }
}
