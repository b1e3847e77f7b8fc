/*
 * Fills one prize row with its position and lays out the cash amount, trophy and gift icons across
 * the right-hand holder, with equal gaps between and around them.
 */
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class PrizeInfoRow : MonoBehaviour
{
    [SerializeField] private Text prizePosition = null;
    [SerializeField] private RectTransform rightPrizeHolder = null;
    [SerializeField] private Text cashPrize = null;
    [SerializeField] private Image trophy = null;
    [SerializeField] private Image chipIcon = null;
    [SerializeField] private Image giftBox = null;

    public void SetData(PrizeItem prizeItem)
    {
        gameObject.SetActive(true);
        int prizeTypeCount = 0;
        prizePosition.text = prizeItem.position.ToString()??"";
        if (prizeItem.cashPrize > 0)
        {
            // The " + " suffix joins cash and trophy when both are awarded.
            cashPrize.text = Utilities.GetRupeeDisplay(prizeItem.cashPrize, true) + (prizeItem.trophy ? " + " : "");
            prizeTypeCount++;
        }
        else
        {
            cashPrize.text = "";
        }

        float trophyWidth = 0;
        if (prizeItem.trophy)
        {
            trophyWidth = trophy.rectTransform.rect.width;
            trophy.gameObject.SetActive(true);
            prizeTypeCount++;
        }
        else
        {
            trophy.gameObject.SetActive(false);
        }

        float giftWidth = 0;
        if (prizeItem.goodiesName != null && prizeItem.goodiesName.Trim().Length > 0)
        {
            giftWidth = giftBox.rectTransform.rect.width;
            giftBox.gameObject.SetActive(true);
            prizeTypeCount++;
        }
        else
        {
            giftBox.gameObject.SetActive(false);
        }

        // The chip icon is always hidden and has zero width, so it takes no space and its
        // placement branch below is skipped.
        chipIcon.gameObject.SetActive(false);
        float chipsWidth = 0;

        float totalPrizeWidth = rightPrizeHolder.rect.width;
        float totalWidth = chipsWidth + cashPrize.preferredWidth + trophyWidth + giftWidth;
        // Free width is split into prizeTypeCount + 1 equal gaps, placed from the holder's left
        // edge. Example: holder 400, cash 100 and trophy 50 give a gap of (400 - 150) / 3 = 83.3.
        // Starting from -200, cash centres at -66.7 and the trophy at 91.7.
        float gap = (totalPrizeWidth - totalWidth) / (prizeTypeCount + 1);

        float currX = -(totalPrizeWidth / 2.0f) + gap;
        if (chipIcon.gameObject.activeSelf)
        {
            ViewUtils.SetXPos(chipIcon.transform, currX + chipsWidth * 0.5f);
            currX += chipsWidth + gap;
        }
        if (cashPrize.text.Length > 0)
        {
            ViewUtils.SetXPos(cashPrize.transform, currX + cashPrize.preferredWidth * 0.5f);
            currX += cashPrize.preferredWidth + gap;
        }
        if (trophy.gameObject.activeSelf)
        {
            ViewUtils.SetXPos(trophy.transform, currX + trophyWidth * 0.5f);
            currX += trophyWidth + gap;
        }
        if (giftBox.gameObject.activeSelf)
        {
            ViewUtils.SetXPos(giftBox.transform, currX + giftWidth * 0.5f);
        }
    }
}
