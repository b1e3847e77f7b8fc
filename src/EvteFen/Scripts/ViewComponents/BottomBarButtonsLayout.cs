/*
 * Pairs bottom-bar buttons with panels by list position. Each button's ButtonIndex is its
 * position, and its select callback is onButtonSelect, which unhighlights the other buttons and
 * slides to the panel at that index. After a short delay the buttons are resized to equal shares
 * of this object's width. In show-all-in-landscape mode every panel stays active beneath its
 * button, and selection does nothing.
 */
using CommonLib;
using System.Collections.Generic;
using UnityEngine;

public class BottomBarButtonsLayout : MonoBehaviour {
    [SerializeField] List<BottomBarButton> buttonList;

    [SerializeField] List<Transform> panelList;
    [SerializeField] public bool showAllInLandscape = false;

    bool isPreselect;

    public bool KeepPanelsActive { get; set; }
    public CommonUtils.GenericCallback SizeChangeCallback { get; set; }


    void Awake() {
        initialize();
    }

    /// <summary>
    /// Both lists are trimmed together so the remaining indexes stay paired. Reinitializing
    /// renumbers the buttons; for example, removing index 1 of four makes the old index 2 become 1.
    /// </summary>
    public void RemoveButton(int index) {
        buttonList[index].gameObject.SetActive(false);
        panelList[index].gameObject.SetActive(false);
        
        buttonList.RemoveAt(index);
        panelList.RemoveAt(index);

        initialize();
    }

    /// <summary>
    /// The flag is ANDed with the orientation, so once false it stays false when RemoveButton calls
    /// this again.
    /// </summary>
    void initialize() {
        showAllInLandscape = showAllInLandscape && GlobalData.Instance.IsLandscape;
        int index = 0;
        foreach (BottomBarButton button in buttonList) {
            button.ButtonIndex = index++;
            button.SelectCallback = onButtonSelect;
            button.ShowAllInLandscape = showAllInLandscape;
        }
        if (showAllInLandscape) {
            foreach (Transform panel in panelList) {
                panel.gameObject.SetActive(true);
            }
        }

        setButtonSizeAndPosition(0.1f);
    }

    void setButtonSizeAndPosition(float delay = 0.1f) {
        Scene0Controller.Instance.CallAfterDelay(delay, () => {
            float parentWidth = transform.GetComponent<RectTransform>().rect.width;
            float width = parentWidth / buttonList.Count;
            // Widths are split evenly and positions spread around zero. A width of 800 with four
            // buttons gives each button a width of 200 and x positions of -300, -100, 100 and 300.
            float xPos = (width - parentWidth) / 2;
            for (int i = 0; i < buttonList.Count; i++) {
                Component child = buttonList[i];
                ViewUtils.SetWidth(child.transform, width);
                ViewUtils.SetXPos(child.transform, xPos);
                if (showAllInLandscape) {
                    ViewUtils.SetWidth(panelList[i], width - 20);
                    ViewUtils.SetXPos(panelList[i], xPos);
                }
                xPos += width;
            }
            SizeChangeCallback?.Invoke();
        });
    }

    public void PreselectFirstButton(bool keepOtherPanelsActive = false) {
        // Requires a non-empty button list.
        PreselectButton(buttonList[0].ButtonName, true, keepOtherPanelsActive);
    }

    public void PreselectLastButton(bool keepOtherPanelsActive = false) {
        PreselectButton(buttonList[buttonList.Count - 1].ButtonName, true, keepOtherPanelsActive);
    }

    /// <summary>
    /// An unknown name does nothing. isPreselect and KeepPanelsActive are changed only while
    /// SelectButton runs its callback synchronously, so the slide receives false as its third
    /// argument and keepOtherPanelsActive as its fourth. Both fields are restored afterwards.
    /// </summary>
    public void PreselectButton(string buttonName, bool forceSelect, bool keepOtherPanelsActive = false) {
        BottomBarButton button = GetButton(buttonName);
        if (button != null) {
            isPreselect = true;
            bool keepActive = KeepPanelsActive;
            KeepPanelsActive = keepOtherPanelsActive;
            button.SelectButton(forceSelect);
            isPreselect = false;
            KeepPanelsActive = keepActive;
        }
    }

    public BottomBarButton GetButton(string buttonName) {
        foreach (BottomBarButton button in buttonList) {
            if (button.ButtonName.Equals(buttonName)) {
                return button;
            }
        }
        return null;
    }

    void onButtonSelect(object selected) {
        if (!showAllInLandscape) {
            BottomBarButton curButton = (BottomBarButton)selected;
            foreach (BottomBarButton button in buttonList) {
                if (!button.Equals(curButton)) {
                    button.Deselect();
                }
            }
            ViewUtils.SlidePanels(panelList, panelList[curButton.ButtonIndex], !isPreselect, KeepPanelsActive, true);
        }
    }

    public void SetNotification(int buttonIndex, int number) {
        if (buttonIndex < buttonList.Count) {
            buttonList[buttonIndex].SetNotification(number);
        }
    }
}
