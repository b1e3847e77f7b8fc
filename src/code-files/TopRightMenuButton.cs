/*
 * Places the button at the top of the screen when it wakes, and on click plays a sound and calls
 * GameTableController.
 */
using UnityEngine;
using static CommonLib.CommonUtils;

public class TopRightMenuButton : MonoBehaviour
{
    private void Awake()
    {
        Vector2 pos = new Vector2();
        Vector2 size = transform.GetComponent<RectTransform>().sizeDelta;

        // The centre y sits half the button's height below TOP_END. In landscape the button sits
        // just left of BottomBG's left edge; otherwise it sits flush with RIGHT_END.
        pos.y = GameConstants.TOP_END - size.y * 0.5f;
        if (GlobalData.Instance.IsLandscape)
        {
            pos.x = GameTableController.Instance.BottomBG.localPosition.x - GameTableController.Instance.BottomBG.sizeDelta.x * 0.5f - size.x * 0.5f;
        }
        else
        {
            pos.x = GameConstants.RIGHT_END - size.x * 0.5f;
        }
        ViewUtils.SetPosition(transform, pos);
    }

    public void OnClick()
    {
        AudioObject.Instance.PlayButtonClick();
        GameTableController.Instance.OnTopRightMenuClick();
    }
}
