/*
 * Drives a vertical picker wheel: a list of strings becomes pooled item views inside a scrolling
 * container, and whichever item sits nearest the container's offset counts as selected. SetData
 * builds or reuses the views, sizes them, derives layout constants from the template's height and
 * tweens to the middle item. OnValueChange, called on each scroll change, tracks how fast the
 * container moves, and once a drag or fling slows down it snaps the container to the nearest item
 * slot with a DOTween move. Every change also reshapes items by their distance from the center and
 * reports the newly centered item and the normalized scroll position through the optional
 * callbacks. The isAnimating, adjustPosition and sentSelectedItem flags coordinate these steps.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using CommonUtils = CommonLib.CommonUtils;

public class SnapScroller: MonoBehaviour
{
    public delegate void SnapScrollerCallback(string selectedName, int selectedIndex);

    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private RectTransform itemsContainer;
    [SerializeField]
    private ScrollDisplayHolder scrollItem;

    /// <summary>
    /// Container offset seen on the previous OnValueChange, used to measure movement per call.
    /// </summary>
    private float previousPos = 0;

    private float itemHeight = 0;

    /// <summary>
    /// adjustPosition arms a snap after a noticeable move; isAnimating blocks snapping while a
    /// tween runs.
    /// </summary>
    private bool adjustPosition = false, isAnimating = false;

    private float startingPos = 0, boundary = 0, totalHeight = 0;

    private int totalItems = 0;

    private float xScaleFactor = 0, yScaleFactor = 0, alphaFactor = 0;

    private float maxWidth = 0;
        
    private string selectedItem = "";

    /// <summary>
    /// Set once the centered item is reported; cleared by noticeable movement so each settle
    /// reports once.
    /// </summary>
    private bool sentSelectedItem = false;

    private List<ScrollDisplayHolder> childrenList = new List<ScrollDisplayHolder>();

    SnapScrollerCallback dataChangeCallback;
    CommonUtils.GenericCallbackWithData scrollPositionCallback;

    public void SetData(List<string> dataList, SnapScrollerCallback changeCallback = null, CommonUtils.GenericCallbackWithData scrollCallback = null, float scrollerWidth = 200)
    {
        this.dataChangeCallback = changeCallback;
        this.scrollPositionCallback = scrollCallback;
        int childrenCount = childrenList.Count;
        totalItems = dataList.Count;
        int newItemsCount = dataList.Count - childrenCount;
        int i = 0;

        // Reuses pooled views for the leading entries, wiring selectedValue as their selection
        // callback.
        for (int k = 0; k < childrenCount && k < totalItems; k++, i++)
        {
            ScrollDisplayHolder child = childrenList[k];
            child.SetDisplayText(dataList[i], selectedValue);
            child.gameObject.SetActive(true);
            if (maxWidth < child.PreferredWidth)
            {
                maxWidth = child.PreferredWidth;
            }
        }

        // Runs only when the list grew; clones are placed beside the template and get 30 units of
        // width padding that reused views do not.
        for (int k = 0; k < newItemsCount; k++, i++)
        {
            ScrollDisplayHolder newChild = Instantiate(scrollItem);
            newChild.transform.SetParent(scrollItem.transform.parent, false);
            newChild.SetDisplayText(dataList[i], delegate(object selectedValue) { SelectValue(selectedValue == null ? "" : selectedValue.ToString()); });
            newChild.gameObject.SetActive(true);
            childrenList.Add(newChild);
            if (maxWidth < newChild.PreferredWidth + 30)
            {
                maxWidth = newChild.PreferredWidth + 30;
            }
        }

        maxWidth = scrollerWidth > maxWidth ? scrollerWidth : maxWidth;
        ViewUtils.SetWidth(transform, maxWidth);
        childrenCount = childrenList.Count;
        for (int k = 0; k < childrenCount; k++)
        {
            if (childrenList[k].gameObject.activeSelf)
            {
                ViewUtils.SetWidth(childrenList[k].transform, maxWidth);
            }
        }
                
        itemHeight = scrollItem.transform.GetComponent<RectTransform>().sizeDelta.y;
        
        // With itemHeight 100 and 5 items: startingPos 50, boundary 450 (the offset that centers
        // the last item), totalHeight 400.
        startingPos = itemHeight * 0.5f;
        boundary = totalItems * itemHeight - startingPos;
        totalHeight = boundary - startingPos;
        // Two items away from center, width shrinks by 0.2, height grows by 0.1 and alpha drops by
        // 0.7.
        xScaleFactor = 0.2f / (itemHeight * 2);
        yScaleFactor = 0.1f / (itemHeight * 2);
        alphaFactor = 0.7f / (itemHeight * 2);

        // Middle index: 5 items give 2, 4 items give 1, and an empty list gives -1, which hides
        // every view.
        int initialValue = totalItems/2 + (totalItems % 2) - 1;
        if (initialValue < 0)
        {
            clearAll();
            return;
        }
        autoScrollToTheValue(initialValue);
    }

    public void selectedValue(object value)
    {
        this.SelectValue(value == null ? "" : value.ToString());
    }

    /// <summary>
    /// Searches only the active entries and takes the first match; an unknown value leaves the
    /// position unchanged.
    /// </summary>
    public void SelectValue(string value)
    {
        for (int i = 0; i < totalItems; i++)
        {
            if (value.Equals(childrenList[i].Text))
            {
                autoScrollToTheValue(i);
                break;
            }
        }
    }

    /// <summary>
    /// Index i is centered at offset startingPos + i * itemHeight; views left over from a longer
    /// list are hidden only when the tween finishes.
    /// </summary>
    private void autoScrollToTheValue(int value)
    {
        float newPos = value * itemHeight;
        selectedItem = childrenList[value].Text;

        isAnimating = true;
        itemsContainer.DOLocalMoveY(startingPos + newPos, 0.5f).OnComplete(() => {

            // Disable unwanted items
            int childrenCount = childrenList.Count;
            for (int i = totalItems; i < childrenCount; i++)
            {
                childrenList[i].gameObject.SetActive(false);
            }                    

            isAnimating = false;
        });
    }

    public void OnValueChange(Vector2 vector2)
    {
        // newPos puts item i at the center when it equals i * itemHeight; movement above 1% of an
        // item height counts as still scrolling.
        float newPos = itemsContainer.localPosition.y - startingPos;
        float diff = Mathf.Abs(newPos - previousPos);
        
        if(diff > itemHeight * 0.01f)
        {
            sentSelectedItem = false;
        }

        if (!isAnimating)
        {
            // Snaps once movement slows after a noticeable move: with itemHeight 100 and newPos
            // 260, the remainder 60 rounds up to 300, giving target 350.
            if (adjustPosition && diff < itemHeight * 0.01f)
            {
                isAnimating = true;
                adjustPosition = false;
                scrollRect.StopMovement();
                previousPos = 0;

                float cr = newPos % itemHeight;
                float target = 0;
                if(cr < itemHeight * 0.5f)
                {
                    target = newPos - cr;
                }else
                {
                    target = newPos + itemHeight - cr;
                }
                
                target += startingPos;
                
                // Offsets more than 10% of an item past either end are pulled back to the first or
                // last item.
                if(target < (startingPos - itemHeight * 0.1f))
                {
                    target = startingPos;
                }else if(target > (boundary + itemHeight * 0.1f))
                {
                    target = boundary;
                }
                                
                itemsContainer.DOLocalMoveY(target, 0.5f).OnComplete(() => {
                    isAnimating = false;
                });
            }else if( diff > itemHeight * 0.01f)
            {
                // Arms the snap that fires once movement settles.
                adjustPosition = true;
            }
        }

        previousPos = newPos;

        setItemsView(newPos);
    }

    /// <summary>
    /// Widest width applied by SetData; it is only ever compared upward, so it carries over between
    /// calls.
    /// </summary>
    public float MaxWidth { get { return maxWidth; } }

    void setItemsView(float containerYPos)
    {
        float yPos, scaleX, scaleY, alpha, diff;
        for (int i = 0; i < totalItems; i++)
        {
            yPos = i * itemHeight;
            // With itemHeight 100, an item one slot away gets scale 0.9 by 1.05 and alpha 0.65.
            diff = Mathf.Abs(containerYPos - yPos);
            
            scaleX = 1 - diff * xScaleFactor;
            scaleY = 1 + diff * yScaleFactor;
            alpha = 1 - diff * alphaFactor;
            childrenList[i].transform.localScale = new Vector3(scaleX, scaleY);
            childrenList[i].SetAlpha(alpha);
            // Alpha above 0.98 needs a distance under about 5.7% of an item height, so the first
            // such item is reported once per settle.
            if (!sentSelectedItem && alpha > 0.98f)
            {
                sentSelectedItem = true;
                selectedItem = childrenList[i].Text;
                if(dataChangeCallback != null)
                {
                    dataChangeCallback(selectedItem, i);
                }
            }
        }

        if (scrollPositionCallback != null)
        {
            var containerYPos1 = itemsContainer.localPosition.y;
            // Normalized so the first item gives 0 and the last gives 1.
            float val = (containerYPos1 - startingPos) / totalHeight;

            scrollPositionCallback(val);
        }
    }

    public string SelectedItem
    {
        get { return selectedItem; }
    }

    /// <summary>
    /// Hides every pooled view but keeps it in childrenList for reuse by a later SetData.
    /// </summary>
    private void clearAll()
    {
        int count = childrenList.Count;
        for (int i = 0; i < count; i++)
        {
            childrenList[i].gameObject.SetActive(false);
        }
    }
}
