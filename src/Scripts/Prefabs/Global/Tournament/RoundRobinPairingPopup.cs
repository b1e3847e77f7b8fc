/*
 * Builds the pairing confirmation panels for a tournament's categories. With exactly one category,
 * the scroller is hidden, the popup shrinks and the single template panel is used. Otherwise, each
 * category with rounds remaining gets its own panel, where the first reuses the template and the
 * rest are clones, and the scroller buttons slide between them. Start pairing collects data from
 * every panel into one DoPairingRequest and sends it only if some panel contributed.
 */
using UnityEngine;
using System.Collections.Generic;
using Messages;

public class RoundRobinPairingPopup : BasePopup {

    [SerializeField]
    private HorizontalButtonScroller categoryButtonScroller;
    [SerializeField]
    private List<CategoryPairingAnnouncementConfirmPanel> categoryPairingList;

    /// <summary>
    /// Panels are stored in the same order as the scroller names, so onCategoryChange can index
    /// this list by its own count.
    /// </summary>
    private List<Transform> categoryPairingTransformList = new List<Transform>();
    private List<TournamentCategory> categoryList;

    public void SetData(List<TournamentCategory> categoryList) {
        this.categoryList = categoryList;
        categoryPairingTransformList.Clear();
        // The template panel always takes slot 0, both when it is used alone and when it serves
        // the first eligible category.
        categoryPairingTransformList.Add(categoryPairingList[0].transform);
        if (categoryList.Count == 1) {
            float initialHeight = popupSize.y;
            categoryButtonScroller.gameObject.SetActive(false);
            // The popup shrinks by the scroller's height plus 80.
            initialHeight -= ((RectTransform)categoryButtonScroller.transform).rect.height + 80;
            // The single-category path passes -1 to HasPairingAnnounced in place of a category id.
            categoryPairingList[0].SetData(categoryList[0], false, !TournamentLobbyController.Instance.HasPairingAnnounced(-1));
            ViewUtils.SetYPos(categoryPairingTransformList[0], 50);
            popupSize.y = initialHeight;
            updateView();
        } else {
            List<string> categoryNameList = new List<string>();
            int index = 0;
            foreach (TournamentCategory category in categoryList) {
                // Categories whose rounds are all played get no panel and no button, and index
                // counts only the eligible ones.
                if (category.currentRound < category.totalRounds) {
                    categoryNameList.Add(category.categoryName);
                    if (index > 0) {
                        // Clones are placed under the template's parent, so they share its layout.
                        CategoryPairingAnnouncementConfirmPanel newPanel = Instantiate(categoryPairingList[0], categoryPairingList[0].transform.parent, false);
                        newPanel.SetData(category, true, !TournamentLobbyController.Instance.HasPairingAnnounced(category.categoryID));
                        categoryPairingList.Add(newPanel);
                        categoryPairingTransformList.Add(newPanel.transform);
                    } else {
                        categoryPairingList[0].SetData(category, true, !TournamentLobbyController.Instance.HasPairingAnnounced(category.categoryID));
                    }
                    index++;
                }
            }
            
            categoryButtonScroller.SetupButtonList(categoryNameList, onCategoryChange);
            categoryButtonScroller.SelectButton(categoryNameList[0], false);
        }
        // The first panel is shown first.
        ViewUtils.SlidePanels(categoryPairingTransformList, categoryPairingTransformList[0]);
    }

    private void onCategoryChange(object selectedCategory) {
        int index = 0;
        foreach (TournamentCategory category in this.categoryList) {
            // The same skip rule as in SetData keeps index aligned with
            // categoryPairingTransformList.
            if (category.currentRound >= category.totalRounds) {
                continue;
            }
            // The scroller returns the selected name as an object, and the first category whose
            // name equals it wins.
            if (category.categoryName.Equals(selectedCategory)) {
                ViewUtils.SlidePanels(categoryPairingTransformList, categoryPairingTransformList[index], true);
                break;
            }
            index++;
        }
    }

    public void OnStartPairingClick() {
        AudioObject.Instance.PlayButtonClick();
        DoPairingRequest request = new DoPairingRequest();
        request.tID = TournamentLobbyController.Instance.TournamentID;
        request.categoryCurrentRound = new List<int>();
        request.categoryIdList = new List<int>();
        request.timeInMinsList = new List<int>();
        // Each panel decides for itself whether to add entries, so the three lists grow together,
        // one item per selected category.
        foreach (CategoryPairingAnnouncementConfirmPanel panel in categoryPairingList) {
            panel.FillDoPairingData(request.categoryCurrentRound, request.categoryIdList, request.timeInMinsList);
        }
        // No selected category means no request is sent.
        if(request.categoryCurrentRound.Count == 0) {
            Toast.Instance.ShowToast("Please select at least 1 category's Do Pairing.", 2.0f, Toast.DisplayPosition.Bottom);
            return;
        }
        MessageHandler.Instance.SendMessage(request);
    }
}
