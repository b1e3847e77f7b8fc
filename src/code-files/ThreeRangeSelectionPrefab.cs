/*
 * Shows up to three snap-scrolling pickers with headers and records each one's current pick. Awake
 * creates the three SnapScroller instances and applies the default layout. SetScrollerCount shows,
 * hides and positions the pickers. SetRange fills them, and their callbacks write FirstValue,
 * SecondValue and ThirdValue. SetSelection moves the pickers to given values. SetRange and
 * SetSelection rely on the scrollers made in Awake.
 */
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;
using static CommonLib.CommonUtils;
using static Messages.MessageDataConstants;

public class ThreeRangeSelectionPrefab : MonoBehaviour
{
    [SerializeField] private Text firstHeader, secondHeader, thirdHeader;
    [SerializeField] private RectTransform firstSelection, secondSelection, thirdSelection;
    [SerializeField] private RectTransform firstSelectionParent, secondSelectionParent, thirdSelectionParent;

    /// <summary>
    /// Created in Awake under the matching *SelectionParent transforms; null before that.
    /// </summary>
    private SnapScroller firstScroller, secondScroller, thirdScroller;
    /// <summary>
    /// Empty until the matching scroller's callback fires after SetRange.
    /// </summary>
    public string FirstValue { get; private set; } = "";
    public string SecondValue { get; private set; } = "";
    public string ThirdValue { get; private set; } = "";
    /// <summary>
    /// Defaults to all three pickers; Awake applies this layout.
    /// </summary>
    public ScrollerType ScrollerCount { get; private set; } = ScrollerType.ALL_THREE_SCROLLER;

    private void Awake()
    {
        firstScroller = PrefabHandler.Instance.getNewPrefab<SnapScroller>(firstSelectionParent, true);
        secondScroller = PrefabHandler.Instance.getNewPrefab<SnapScroller>(secondSelectionParent, true);
        thirdScroller = PrefabHandler.Instance.getNewPrefab<SnapScroller>(thirdSelectionParent, true);

        SetScrollerCount(ScrollerCount);
    }

    /// <summary>
    /// X offsets: three pickers sit at -185, 0 and 185. Two sit at -140 and 140. A single picker is
    /// centred at 0.
    /// </summary>
    private const int THREE_X_POS = 185;
    private const int TWO_X_POS = 140;

    /// <summary>
    /// Stores the mode and toggles the three selection objects. Pickers hidden here keep their old
    /// positions.
    /// </summary>
    public void SetScrollerCount(ScrollerType scrollerCount)
    {
        ScrollerCount = scrollerCount;
        switch (ScrollerCount)
        {
            case ScrollerType.ONE_SCROLLER:
                firstSelection.gameObject.SetActive(true);
                secondSelection.gameObject.SetActive(false);
                thirdSelection.gameObject.SetActive(false);

                ViewUtils.SetXPos(firstSelection, 0);
                break;

            case ScrollerType.ONE_AND_TWO_SCROLLER:
                firstSelection.gameObject.SetActive(true);
                secondSelection.gameObject.SetActive(true);
                thirdSelection.gameObject.SetActive(false);

                ViewUtils.SetXPos(firstSelection, -TWO_X_POS);
                ViewUtils.SetXPos(secondSelection, TWO_X_POS);
                break;

            // The first picker is hidden, and the second moves to the left slot.
            case ScrollerType.TWO_AND_THREE_SCROLLER:
                firstSelection.gameObject.SetActive(false);
                secondSelection.gameObject.SetActive(true);
                thirdSelection.gameObject.SetActive(true);

                ViewUtils.SetXPos(secondSelection, -TWO_X_POS);
                ViewUtils.SetXPos(thirdSelection, TWO_X_POS);
                break;

            case ScrollerType.ALL_THREE_SCROLLER:
                firstSelection.gameObject.SetActive(true);
                secondSelection.gameObject.SetActive(true);
                thirdSelection.gameObject.SetActive(true);

                ViewUtils.SetXPos(firstSelection, -THREE_X_POS);
                ViewUtils.SetXPos(secondSelection, 0);
                ViewUtils.SetXPos(thirdSelection, THREE_X_POS);
                break;
        }
    }

    public void SetHeaders(string firstHeader, string secondHeader, string thirdHeader)
    {
        this.firstHeader.text = firstHeader;
        this.secondHeader.text = secondHeader;
        this.thirdHeader.text = thirdHeader;
    }

    public void SetRange(System.Collections.Generic.List<string> firstRange, System.Collections.Generic.List<string> secondRange, System.Collections.Generic.List<string> thirdRange)
    {
        // Each callback stores only the item text; the index is ignored. A value changes only when
        // its scroller reports a selection.
        firstScroller.SetData(firstRange, (string selectedItem, int selectedIndex) => {
            FirstValue = selectedItem;
        }, null, 200);
        secondScroller.SetData( secondRange, (string selectedItem, int selectedIndex) => {
            SecondValue = selectedItem;
        }, null, 200);
        thirdScroller.SetData(thirdRange, (string selectedItem, int selectedIndex) => {
            ThirdValue = selectedItem;
        },null, 200);
    }

    /// <summary>
    /// The first picker is always set, even in TWO_AND_THREE_SCROLLER where it is hidden. The
    /// second is set unless only one picker is used. The third is set only for
    /// TWO_AND_THREE_SCROLLER (2) and ALL_THREE_SCROLLER (3), since the check compares enum
    /// numbers.
    /// </summary>
    public void SetSelection(string firstSelection, string secondSelection, string thirdSelection)
    {
        firstScroller.SelectValue(firstSelection);
        if (ScrollerCount != ScrollerType.ONE_SCROLLER)
        {
            secondScroller.SelectValue(secondSelection);
            if (ScrollerCount > ScrollerType.ONE_AND_TWO_SCROLLER)
            {
                thirdScroller.SelectValue(thirdSelection);
            }
        }
    }

    /// <summary>
    /// SetSelection compares these values with "&gt;", so their numeric order matters.
    /// </summary>
    public enum ScrollerType
    {
        ONE_SCROLLER = 0,
        ONE_AND_TWO_SCROLLER = 1,
        TWO_AND_THREE_SCROLLER = 2,
        ALL_THREE_SCROLLER = 3
    }
}
