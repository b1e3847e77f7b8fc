/*
 * Batches result changes: each ChangeTableResultData names a category, round, table and board and
 * gives an int gameStatus, and ChangeTableResultRequest carries a list of them for one tID.
 */
using System.Collections.Generic;

namespace Messages
{
    /// <summary>
    /// Derives from BaseGameMessage, not BaseMessage like the request below, and passes
    /// CHANGE_TABLE_RESULT_DATA to its base.
    /// </summary>
    public class ChangeTableResultData : BaseGameMessage
    {
        public int categoryId { get; set; }
        public int roundNo { get; set; }
        public int tableNo { get; set; }
        public int boardNo { get; set; }
        public int gameStatus { get; set; }
        public ChangeTableResultData() : base(-1,1,"",MessageType.CHANGE_TABLE_RESULT_DATA)
        {
        }
    }

    public class ChangeTableResultRequest : BaseMessage
    {
        public long tID { get; set; }
        public List<ChangeTableResultData> dataList { get; set; }
        public ChangeTableResultRequest() : base(-1,1,"",MessageType.CHANGE_TABLE_RESULT_REQUEST)
        {
        }
    }
}
