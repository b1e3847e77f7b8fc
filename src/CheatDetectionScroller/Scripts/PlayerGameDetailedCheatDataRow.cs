/*
 * Fills the paired pause and resume rows for one game record. In landscape the row also resizes
 * itself to 1380 by 105 and places the two sub-rows side by side at x = -345 and +345, a quarter
 * of the width either side of centre. In portrait the prefab layout is kept.
 */
using Mosframe;
using UnityEngine;
using UnityEngine.EventSystems;

public class PlayerGameDetailedCheatDataRow : UIBehaviour, IDynamicScrollViewItem
{
    [SerializeField] private RectTransform myTransform = null;
    [SerializeField] private CheatDetailedDataRow pauseDataRow = null;
    [SerializeField] private CheatDetailedDataRow resumeDataRow = null;

    public const int MY_PORTRAIT_WIDTH = 680;
    private const int MY_LANDSCAPE_WIDTH = 1380;
    private const int MY_LANDSCAPE_HEIGHT = 105;

    public void onUpdateItem(int index, DynamicScrollViewData data)
    {
        CheatDetectionScrollerData scrollerData = data as CheatDetectionScrollerData;
        SetData(scrollerData.playerGameDetailedCheat);
    }

    public void SetData(PlayerGameDetailedCheatData data)
    {
        pauseDataRow.SetData(data.pauseData);
        resumeDataRow.SetData(data.resumeData);

        if(GlobalData.Instance.IsLandscape)
        {
            myTransform.SetSize(MY_LANDSCAPE_WIDTH, MY_LANDSCAPE_HEIGHT);
            float width = MY_LANDSCAPE_WIDTH / 4;
            pauseDataRow.transform.SetPosition(-width, 0);
            resumeDataRow.transform.SetPosition(width, 0);
        }
    }
}
