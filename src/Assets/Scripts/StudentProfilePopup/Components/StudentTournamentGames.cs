/*
 * Shows which tournaments a player took part in over a month-and-year range, and a per-category
 * breakdown of their rounds. A list reply fills a pool of StudentTournamentList rows, cloning the
 * first row when more are needed. It then selects the first row, which sends a rounds request for
 * that tournament. The rounds reply is matched to the highlighted row. It groups the pairings by
 * category, then lays out one category button and one TournamentPairing panel per played category,
 * with a points total on each button. Changing either range end asks studentWarPopup to request
 * data again for the stored player.
 */
using CommonLib;
using DG.Tweening;
using Messages;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
public class StudentTournamentGames : MonoBehaviour {
    [SerializeField]
    private GameObject categoryBar;
    [SerializeField]
    private TextMeshProUGUI tournamentFromDateText;
    [SerializeField]
    private TextMeshProUGUI tournamentToDateText;
    [SerializeField]
    private List<BottomBarButton> categoryButtonList;
    [SerializeField]
    private List<StudentTournamentList> studentTournamentList;
    [SerializeField]
    private List<TournamentPairing> tournamentPairingList;
    [SerializeField]
    private List<Transform> tournamentPairingTransformList;
    [SerializeField]
    private TextMeshProUGUI tournamentEmptyMessage;
    [SerializeField]
    private StudentWarPopup studentWarPopup;
    private DateTime tournamentFromDateTime;
    private DateTime tournamentToDateTime;
    private long currentSelectedPlayer;
    /// <summary>
    /// Passed to the panel slide on each category click. It is cleared just before the first
    /// category is selected after a rounds reply, and the click handler sets it back to true.
    /// </summary>
    private bool animateTournamentPairingSlide = true;
    private void Awake() {
        tournamentToDateTime = DateTime.Now;
        // The default range is the past year. Only its month and year are sent to the server.
        tournamentFromDateTime = tournamentToDateTime.AddYears(-1);
        resetTournamentToAndFromDate();
        // The layout of the first pairing panel runs after a 0.1 s delay through Scene0Controller,
        // so the rect widths are read at that later point.
        Scene0Controller.Instance.CallAfterDelay(0.1f, () => {
            float tournamentPairingWidth = 1;
            float parentWidth = ((RectTransform)tournamentPairingList[0].transform.parent.transform).rect.width;
            float tournamentPairingPosX = 0;
            float tournamentPairingPosY = 105;
            if (!GlobalData.Instance.IsLandscape) {
                float childWidth = ((RectTransform)tournamentPairingList[0].transform).rect.width;
                // In portrait the panel is given a width factor that makes it fill its parent less
                // 5 units. For example, parent 600 and child 300 give (600 - 5) / 300 ≈ 1.98, and
                // parentWidth then becomes the child's own width.
                tournamentPairingWidth = (parentWidth - 5) / childWidth;
                parentWidth = childWidth;
                tournamentPairingPosX = 0;
                tournamentPairingPosY = 110;
            }
            tournamentPairingList[0].SetSizeAndPosition(tournamentPairingPosX, tournamentPairingPosY, tournamentPairingWidth, true, parentWidth, true);
        });
    }
    /// <summary>
    /// This runs as each row's click callback, before that row turns its own highlight on. Clearing
    /// every row here therefore leaves just the clicked row highlighted, and
    /// getSelectedTournamentItem depends on that.
    /// </summary>
    private void onTournamentSelect(object tID) {
        int studentTournamentListCount = studentTournamentList.Count;
        for (int i = 0; i < studentTournamentListCount; i++) {
            studentTournamentList[i].Deselect();
        }

        TmtPlayerRoundsRequest tmtPlayerRoundsRequest = new TmtPlayerRoundsRequest();
        tmtPlayerRoundsRequest.selectedPlayerID = currentSelectedPlayer;
        // The callback data is the tournament's tID boxed as object, so it is unboxed as long.
        tmtPlayerRoundsRequest.tID = (long)tID;
        MessageHandler.Instance.SendMessage(tmtPlayerRoundsRequest, true, 1f);
    }

    public void OnPlayersTournamentListResponse(PlayersTournamentListResponse playersTournamentListResponse) {
        int tournamentListLength = playersTournamentListResponse.itemList.Count;
        int studentTournamentListCount = studentTournamentList.Count;
        // Rows filled in place are capped by the smaller count. For example, 5 items and 3 rows
        // fill rows 0 to 2 and clone 2 more, while 1 item and 3 rows fill row 0 and hide rows 1
        // and 2.
        int dataLength = tournamentListLength < studentTournamentListCount ? tournamentListLength : studentTournamentListCount;
        if (tournamentListLength == 0) {
            string dateRangeText = " between " + tournamentFromDateText.text + " and " + tournamentToDateText.text;
            categoryBar.SetActive(false);
            tournamentEmptyMessage.text = "The selected user has not played Tournaments" + dateRangeText;
        }
        else {
            categoryBar.SetActive(true);
            tournamentEmptyMessage.text = "";
        }

        for (int i = 0; i < dataLength; i++) {
            studentTournamentList[i].SetData(playersTournamentListResponse.itemList[i], onTournamentSelect);
        }
        for (int i = dataLength; i < tournamentListLength; i++) {
            // Clones copy row 0 under the same parent and are kept in the list, so later replies
            // reuse them instead of cloning again.
            StudentTournamentList tempObject = Instantiate(studentTournamentList[0], studentTournamentList[0].transform.parent, false);
            studentTournamentList.Add(tempObject);
            tempObject.SetData(playersTournamentListResponse.itemList[i], onTournamentSelect);
        }
        for (int i = dataLength; i < studentTournamentListCount; i++) {
            studentTournamentList[i].gameObject.SetActive(false);
        }

        if (playersTournamentListResponse.itemList == null || playersTournamentListResponse.itemList.Count == 0) {
            // With no tournaments, the first pairing panel is emptied rather than hidden, and
            // every other panel is hidden.
            tournamentPairingList[0].HideAll();
            int tempLength = tournamentPairingList.Count;
            for (int i = 1; i < tempLength; i++) {
                tournamentPairingList[i].gameObject.SetActive(false);
            }
        }
        else {
            // Selecting the first row goes through its callback, so this also sends the rounds
            // request for that tournament.
            studentTournamentList[0].SelectTournament();
        }

    }

    /// <summary>
    /// Fills pairing panel i and category button i for one category. The points are counted only
    /// from pairings whose gameStatus is above 1. Status 4 gives 0.5 when resultScoreType is 0 and
    /// 1 otherwise. A pairing also scores when the player is on team A with status 2 or 6, or not
    /// on team A with status 3 or 5. That score is 1, 2 or 3 for resultScoreType 0, 1 or any other
    /// value.
    /// </summary>
    private void setPairingAndCategoryButton(int i, TournamentItemInfo currentTournament, List<TournamentRoundPairing> gameLinkList, List<TournamentTeam> teamList, string categoryName, float buttonWidth, float startX) {
        tournamentPairingList[i].SetIndividualStudentPairingData(0, currentTournament.tournamentItem, currentTournament.tournamentInfo,
        gameLinkList, teamList, "");
        float pointsInCategory = 0;
        if (gameLinkList != null) {
            foreach (TournamentRoundPairing tournamentRoundPairing in gameLinkList) {
                int currentResult = tournamentRoundPairing.pairingItem.gameStatus;
                if (currentResult > 1) {

                    if (currentResult == 4) {
                        pointsInCategory += currentTournament.tournamentInfo.resultScoreType == 0 ? 0.5f : 1;
                    }
                    else {
                        bool hasPlayed = false;
                        foreach (TournamentPlayer tournamentPlayer in tournamentRoundPairing.pairingItem.teamAPlayers) {
                            if (tournamentPlayer.playerId == currentSelectedPlayer) {
                                hasPlayed = true;
                                break;
                            }
                        }

                        if ((hasPlayed && (currentResult == 2 || currentResult == 6)) || (!hasPlayed && (currentResult == 3 || currentResult == 5))) {
                            pointsInCategory += currentTournament.tournamentInfo.resultScoreType == 0 ? 1 : (currentTournament.tournamentInfo.resultScoreType == 1 ? 2 : 3);
                        }
                    }
                }
            }
        }
        int totalRounds = gameLinkList.Count;
        // The denominator is the number of pairings, not the maximum possible points. For example,
        // with resultScoreType 1 and statuses 2 (player on team A), 4 and 3 (player on team A),
        // the points are 2 + 1 + 0, shown as "3 / 3".
        string categoryButtonText = "<b>" + categoryName + "</b>\nPoints : <b>" + pointsInCategory.ToString() + " / " + totalRounds.ToString() + "</b>";
        Transform childTransform = categoryButtonList[i].transform;
        ViewUtils.SetWidth(childTransform, buttonWidth);
        ViewUtils.SetXPos(childTransform, startX);
        categoryButtonList[i].ShowButton(i, categoryButtonText, onCategoryButtonClick);
    }

    private void onCategoryButtonClick(object button) {
        BottomBarButton category = (BottomBarButton)button;
        if (categoryButtonList != null) {
            foreach (BottomBarButton otherCategory in categoryButtonList) {
                otherCategory.Deselect();
            }
        }
        // The target panel is found by the button's index, which matches the index used when the
        // button was shown.
        ViewUtils.SlidePanels(tournamentPairingTransformList, tournamentPairingTransformList[category.ButtonIndex], animateTournamentPairingSlide, true, true);
        animateTournamentPairingSlide = true;
    }

    /// <summary>
    /// Returns the first active row whose highlight is on, or null if none is highlighted.
    /// </summary>
    private TournamentItemInfo getSelectedTournamentItem() {
        for (int i = 0; i < studentTournamentList.Count; i++) {
            if (studentTournamentList[i].gameObject.activeSelf && studentTournamentList[i].IsSelected()) {
                return studentTournamentList[i].GetData();
            }
        }
        return null;
    }
    public void OnTmtPlayerRoundsResponse(TmtPlayerRoundsResponse tmtPlayerRoundsResponse) {
        // The reply carries no tournament id here, so it is matched to whichever row is
        // highlighted when it arrives.
        TournamentItemInfo selectedTournamentItem = getSelectedTournamentItem();
        List<TournamentCategory> tournamentCategoryList = selectedTournamentItem.tournamentInfo.categoryList;
        Dictionary<int, List<TournamentRoundPairing>> pairingsByCategoryID = new Dictionary<int, List<TournamentRoundPairing>>();
        List<TournamentCategory> playedTournamentCategoryList = new List<TournamentCategory>();
        if (tmtPlayerRoundsResponse.gameList != null) {
            foreach (TournamentRoundPairing tournamentRoundPairing in tmtPlayerRoundsResponse.gameList) {
                int tournamentRoundCategory = tournamentRoundPairing.pairingItem.categoryID;
                // Categories are recorded in the order they first appear in the reply. Index i of
                // playedTournamentCategoryList therefore selects the pairings for button i.
                if (!pairingsByCategoryID.ContainsKey(tournamentRoundCategory)) {
                    pairingsByCategoryID.Add(tournamentRoundCategory, new List<TournamentRoundPairing>());
                    foreach (TournamentCategory tempTournamentCategory in tournamentCategoryList) {
                        if (tempTournamentCategory.categoryID == tournamentRoundCategory) {
                            playedTournamentCategoryList.Add(tempTournamentCategory);
                            break;
                        }
                    }
                }
                pairingsByCategoryID[tournamentRoundCategory].Add(tournamentRoundPairing);
            }
        }

        int categoryButtonListLength = categoryButtonList.Count;
        int tournamentLength = pairingsByCategoryID.Count;
        int length = categoryButtonListLength < tournamentLength ? categoryButtonListLength : tournamentLength;
        float parentWidth = ((RectTransform)categoryBar.transform).rect.width;
        float buttonWidth = parentWidth / tournamentLength;
        // The buttons are laid out from the bar's centre. For example, a bar 600 wide with 3
        // categories gives width 200 and x positions -200, 0 and 200.
        float startX = (buttonWidth - parentWidth) * 0.5f;

        for (int i = 0; i < length; i++) {
            setPairingAndCategoryButton(i, selectedTournamentItem, pairingsByCategoryID[playedTournamentCategoryList[i].categoryID],
            tmtPlayerRoundsResponse.teamList, playedTournamentCategoryList[i].categoryName,
            buttonWidth, startX);
            startX += buttonWidth;
        }

        // Categories beyond the existing buttons get a cloned panel and a cloned button. These are
        // added to all three lists so the indices stay matched.
        for (int i = categoryButtonListLength; i < tournamentLength; i++) {
            TournamentPairing tempTournamentPairing = Instantiate(tournamentPairingList[0], tournamentPairingList[0].transform.parent, false);
            tempTournamentPairing.gameObject.SetActive(false);
            tournamentPairingList.Add(tempTournamentPairing);
            tournamentPairingTransformList.Add(tempTournamentPairing.transform);

            BottomBarButton tempCategoryButtonPrefab = Instantiate(categoryButtonList[0], categoryButtonList[0].transform.parent, false);
            categoryButtonList.Add(tempCategoryButtonPrefab);
            setPairingAndCategoryButton(i, selectedTournamentItem, pairingsByCategoryID[playedTournamentCategoryList[i].categoryID],
            tmtPlayerRoundsResponse.teamList, playedTournamentCategoryList[i].categoryName,
            buttonWidth, startX);
            startX += buttonWidth;
        }

        // Buttons and panels left over from an earlier tournament with more categories are hidden.
        for (int i = tournamentLength; i < categoryButtonListLength; i++) {
            categoryButtonList[i].gameObject.SetActive(false);
            tournamentPairingList[i].gameObject.SetActive(false);
        }

        animateTournamentPairingSlide = false;
        // Selecting the first category shows its panel after each rounds reply.
        categoryButtonList[0].SelectButton(true);
    }

    public void SendPlayersTournamentListRequest() {
        PlayersTournamentListRequest playersTournamentListRequest = new PlayersTournamentListRequest();
        playersTournamentListRequest.selectedPlayerID = currentSelectedPlayer;
        // Only month and year are sent, so the day held in the range ends does not affect the
        // request.
        playersTournamentListRequest.fromMonth = tournamentFromDateTime.Month;
        playersTournamentListRequest.fromYear = tournamentFromDateTime.Year;
        playersTournamentListRequest.toMonth = tournamentToDateTime.Month;
        playersTournamentListRequest.toYear = tournamentToDateTime.Year;
        MessageHandler.Instance.SendMessage(playersTournamentListRequest, true, 1f);
    }

    public void SetSelectedPlayerId(long playerId) {
        currentSelectedPlayer = playerId;
    }

    private void resetTournamentToAndFromDate() {
        tournamentFromDateText.text = tournamentFromDateTime.ToString("MMM, yyyy");
        tournamentToDateText.text = tournamentToDateTime.ToString("MMM, yyyy");
    }

    public void OnClickTOurnamentDateFrom() {
        AudioObject.Instance.PlayButtonClick();
        DateSelectionPanel dateSelection = PrefabHandler.Instance.getSingleTonPrefabs<DateSelectionPanel>(PopupLayer.Instance.Layer2, true);
        dateSelection.showPopup(0f);
        dateSelection.SetSelectionType(DateSelectionPanel.SelectionType.OnlyDate);
        // The month-year format makes the picker choose only a month. The day field is preloaded
        // empty below.
        dateSelection.SetMonthYearFormat();
        dateSelection.SetYearRange(DateTime.Now.Year - 5, DateTime.Now.Year);
        dateSelection.SetMiscellaneousData("Select tournament Range start year", "Okay", () => {
            if (dateSelection.GetSelectedInDateTime > DateTime.Now) {
                InformationPopup tempPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
                tempPopup.SetMessage("Error", "You cannot set later date", "Okay");
                tempPopup.showPopup(0f);
            }
            else {
                DateTime selectedDate = dateSelection.GetSelectedInDateTime;
                bool hasDateChanged = tournamentFromDateTime.Day != selectedDate.Day || tournamentFromDateTime.Month != selectedDate.Month ||
                tournamentFromDateTime.Year != selectedDate.Year;
                tournamentFromDateTime = selectedDate;
                // Keeps the range ordered by moving the end up to the new start when needed, and
                // then refreshes both labels.
                if (tournamentFromDateTime > tournamentToDateTime) {
                    tournamentToDateTime = tournamentFromDateTime;
                    resetTournamentToAndFromDate();
                }
                else {
                    tournamentFromDateText.text = tournamentFromDateTime.ToString("MMM, yyyy");
                }
                dateSelection.hidePopup();
                // Day is compared along with month and year, so any difference in the calendar
                // date triggers a new request.
                if (hasDateChanged) {
                    studentWarPopup.SendRequestForPlayerId(currentSelectedPlayer);
                }
            }
        }, "", null);
        dateSelection.SetDateData1("", tournamentFromDateTime.ToString("MMM"), tournamentFromDateTime.ToString("yyyy"));
    }

    public void OnClickTournamentDateTo() {
        AudioObject.Instance.PlayButtonClick();
        DateSelectionPanel dateSelection = PrefabHandler.Instance.getSingleTonPrefabs<DateSelectionPanel>(PopupLayer.Instance.Layer2, true);
        dateSelection.showPopup(0f);
        dateSelection.SetSelectionType(DateSelectionPanel.SelectionType.OnlyDate);
        dateSelection.SetMonthYearFormat();
        dateSelection.SetYearRange(DateTime.Now.Year - 5, DateTime.Now.Year);
        dateSelection.SetMiscellaneousData("Select practice game Range end year", "Okay", () => {
            if (dateSelection.GetSelectedInDateTime > DateTime.Now) {
                InformationPopup tempPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
                tempPopup.SetMessage("Error", "You cannot set later date", "Okay");
                tempPopup.showPopup(0f);
            }
            else {
                DateTime selectedDate = dateSelection.GetSelectedInDateTime;
                bool hasDateChanged = tournamentToDateTime.Day != selectedDate.Day || tournamentToDateTime.Month != selectedDate.Month || tournamentToDateTime.Year != selectedDate.Year;
                tournamentToDateTime = selectedDate;
                // An end before the start pulls the start back to it. As in the start handler, a
                // future date only shows the error and keeps the picker open.
                if (tournamentToDateTime < tournamentFromDateTime) {
                    tournamentFromDateTime = tournamentToDateTime;
                    resetTournamentToAndFromDate();
                }
                else {
                    tournamentToDateText.text = tournamentToDateTime.ToString("MMM, yyyy");
                }
                dateSelection.hidePopup();
                if (hasDateChanged) {
                    studentWarPopup.SendRequestForPlayerId(currentSelectedPlayer);
                }
            }
        }, "", null);
        dateSelection.SetDateData1("", tournamentToDateTime.ToString("MMM"), tournamentToDateTime.ToString("yyyy"));
    }
}
