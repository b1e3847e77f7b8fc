/*
 * Sizes a game-link scroll row: 320 by default, or for game type 1 either 260 when the link status
 * is 5 or 240 otherwise.
 */
using UnityEngine;

public class BaseGameLinkData : Mosframe.DynamicScrollViewData
{

    public Messages.BaseGameLink gameLinkData;

    public const int SMALL_PANEL_HEIGHT = 240;
    public const int MEDIUM_PANEL_HEIGHT = 260;
    public const int BIG_PANEL_HEIGHT = 320;

    /// <summary>
    /// gameLinkData and its gameTemplate must be set before this runs.
    /// </summary>
    public override void SetItemSize()
    {
        itemSize = BIG_PANEL_HEIGHT;
        
        if (gameLinkData.gameTemplate.gameType == 1)
        {
            itemSize = (gameLinkData.linkStatus == 5) ? MEDIUM_PANEL_HEIGHT : SMALL_PANEL_HEIGHT;
        }
    }
}
