/*
 * Names a category by int ID and name within tID and lists the IDs of prize players, tagged
 * CATEGORY_PRIZE_LIST; the list starts null.
 */
using System.Collections.Generic;

namespace Messages
{
    public class CategoryPrizeList : BaseMessage
    {
        public long tID { get; set; }
        public int categoryID { get; set; }
        public string categoryName { get; set; }
        public List<long> prizePlayerList { get; set; }
        public CategoryPrizeList() : base(-1, 1, "", MessageType.CATEGORY_PRIZE_LIST)
        {
        }
    }
}
