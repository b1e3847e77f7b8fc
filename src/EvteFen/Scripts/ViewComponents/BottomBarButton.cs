/*
 * A tab-style button that, when clicked, shows its highlight, moves to the end of its sibling
 * order and reports itself through SelectCallback, which a layout sets. It can also show a numeric
 * notification badge.
 */
using CommonLib;
using TMPro;
using UnityEngine;

public class BottomBarButton : MonoBehaviour {
    [SerializeField] GameObject selectedImage;
    [SerializeField] TextMeshProUGUI buttonNameText;
    [SerializeField] GameObject notifIcon;
    [SerializeField] TextMeshProUGUI notifText;

    public CommonUtils.GenericCallbackWithData SelectCallback { private get; set; }
    public int ButtonIndex { get; set; }
    public bool ShowAllInLandscape { get; set; }
    public bool DisableInLandscape { get; set; }
    public string ButtonName {
        get { return buttonNameText.text; }
    }

    public void ShowButton(int index, string buttonName, CommonUtils.GenericCallbackWithData callback) {
        gameObject.SetActive(true);
        ButtonIndex = index;
        SelectCallback = callback;
        // A null or empty name keeps the label text already set.
        if (buttonName != null && buttonName.Length > 0) {
            buttonNameText.text = buttonName;
        }
    }

    public void OnButtonClick() {
        if (!ShowAllInLandscape) {
            AudioObject.Instance.PlayButtonClick();
            SelectButton(false);
        }
    }

    public void SelectButton(bool forceChange) {
        // Selection needs three things: the button is not blocked in landscape, it is not in
        // show-all mode, and the call is forced or the button is not yet highlighted. Otherwise
        // the highlight is removed, so clicking an already highlighted button unhighlights it.
        if ((DisableInLandscape && GlobalData.Instance.IsLandscape) == false && (forceChange == true || selectedImage.activeSelf == false)) {
            if (ShowAllInLandscape == false) {
                SelectCallback?.Invoke(this);
                selectedImage.SetActive(true);
                transform.SetAsLastSibling();
                return;
            }
        }
        Deselect();
    }

    public void Deselect() {
        selectedImage.SetActive(false);
    }

    public void SetNotification(int number) {
        if (notifIcon != null) {
            notifIcon.SetActive(number > 0);
            notifText.text = number.ToString() ?? "";
        }
    }
}
