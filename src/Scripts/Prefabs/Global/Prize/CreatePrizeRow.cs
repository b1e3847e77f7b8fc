/*
 * Binds one prize row to a PrizeItem, showing its rank, cash amount, trophy flag and gift box
 * flag, and writes each user edit straight back into that same PrizeItem before invoking the
 * change callback. SetData must run before any click or edit handler, because the handlers use the
 * stored item. ClearData drops the item and hides the row.
 */
using UnityEngine;
using CommonLib;
using Messages;
using TMPro;

public class CreatePrizeRow : MonoBehaviour {

    [SerializeField]
    private TMP_Text rankNo;
    [SerializeField]
    private TMP_InputField cashPrizeValue;
    [SerializeField]
    private GameObject trophyChecked, giftBoxChecked;


    private PrizeItem prizeItem;
    private CommonUtils.GenericCallback prizeDetailsChangeCallback;

    public void SetData(PrizeItem prizeItem, CommonUtils.GenericCallback prizeDetailsChangeCallback) {
        gameObject.SetActive(true);
        this.prizeItem = prizeItem;
        this.prizeDetailsChangeCallback = prizeDetailsChangeCallback;
        rankNo.text = this.prizeItem.position.ToString() + ".";
        cashPrizeValue.text = this.prizeItem.cashPrize + "";
        trophyChecked.SetActive(this.prizeItem.trophy);
        // The gift box counts as checked whenever goodiesName is non-empty, whatever its text is.
        giftBoxChecked.SetActive(this.prizeItem.goodiesName != null && this.prizeItem.goodiesName.Length > 0);
    }

    public void OnTrophyClicked() {
        AudioObject.Instance.PlayButtonClick();
        trophyChecked.SetActive(!trophyChecked.activeSelf);
        prizeItem.trophy = trophyChecked.activeSelf;
        prizeDetailsChangeCallback?.Invoke();
    }

    public void OnGiftBoxClicked() {
        AudioObject.Instance.PlayButtonClick();
        giftBoxChecked.SetActive(!giftBoxChecked.activeSelf);
        // Name and image get the same value: "Giftbox" when checked and empty when unchecked, so a
        // later SetData reads it back correctly.
        prizeItem.goodiesName = prizeItem.goodiesImage = giftBoxChecked.activeSelf ? "Giftbox" : "";
        prizeDetailsChangeCallback?.Invoke();
    }

    public void OnCashPrizeChange() {
        string val = cashPrizeValue.text;
        // Empty or whitespace input is treated as 0, which is accepted.
        if(val == null || val.Trim().Length == 0) {
            val = "0";
        }
        int cash = int.Parse(val);
        // A negative amount puts the field back to the last stored value and returns before the
        // item or callback is touched.
        if (cash < 0) {
            Toast.Instance.ShowToast("Cash prize amount should not be zero.", 5.0f, Toast.DisplayPosition.Middle);
            cashPrizeValue.text = prizeItem.cashPrize + "";
            return;
        }
        prizeItem.cashPrize = cash;
        prizeDetailsChangeCallback?.Invoke();
    }

    public void ClearData() {
        prizeItem = null;
        rankNo.text = "";
        cashPrizeValue.text = "";
        trophyChecked.SetActive(false);
        giftBoxChecked.SetActive(false);
        gameObject.SetActive(false);
    }
}
