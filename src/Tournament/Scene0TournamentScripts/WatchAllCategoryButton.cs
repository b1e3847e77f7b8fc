/*
 * A category toggle button: SetData shows it, labels it and stores a callback. Tapping it while
 * unselected plays the click sound and passes the button itself to the callback; tapping it while
 * selected does nothing.
 */
using CommonLib;
using UnityEngine;

public class WatchAllCategoryButton : MonoBehaviour
{
    [SerializeField]
    private GameObject disabledBG;
    [SerializeField]
    private TMPro.TextMeshProUGUI categoryText;
    private int categoryID;

    private CommonUtils.GenericCallbackWithData categorySelectCallback;

    public void SetData(int categoryID, string categoryName, CommonUtils.GenericCallbackWithData selectCallback)
    {
        this.gameObject.SetActive(true);
        this.categoryID = categoryID;
        categoryText.text = categoryName;
        this.categorySelectCallback = selectCallback;
    }

    public void OnCategorySelect()
    {
        if (!IsSelected)
        {
            AudioObject.Instance.PlayButtonClick();
            if (categorySelectCallback != null)
            {
                categorySelectCallback(this);
            }
        }
    }

    /// <summary>
    /// Selected means the disabled background is hidden; setting the value shows or hides that
    /// background.
    /// </summary>
    public bool IsSelected { 
        get { return !disabledBG.activeSelf; }
        set { disabledBG.SetActive(!value); }
    }

    public int CategoryID { get { return categoryID; } }
}
