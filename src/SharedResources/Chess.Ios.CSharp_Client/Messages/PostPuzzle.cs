/*
 * Carries a Puzzle and lists of selected group and player IDs, tagged POST_PUZZLE_REQUEST even
 * though the class is named PostPuzzle; both lists start null.
 */
using System.Collections.Generic;

namespace Messages
{
    public class PostPuzzle : BaseMessage
    {
        public Puzzle puzzle { get; set; }
        public List<long> selectedGroupIds {get;set;}
        public List<long> selectedPlayerIds {get;set;}
        
        public PostPuzzle() : base(-1,1,"",MessageType.POST_PUZZLE_REQUEST)
        {

        }

    }
}
