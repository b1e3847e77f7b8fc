/*
 * Sizes a prize category row as 90 plus 90 per prize, matching PrizeCategoryView; two prizes give
 * 270.
 */
using Messages;

public class PrizeCategoryViewData : Mosframe.DynamicScrollViewData
{
    public PrizeCategory prizeCategoryName;
    const int BASE_HEIGHT = 90;
    const int INCREMENT_HEIGHT = 90;

    public override void SetItemSize()
    {
        itemSize = BASE_HEIGHT + prizeCategoryName.prizeList.Count * INCREMENT_HEIGHT;
    }
}
