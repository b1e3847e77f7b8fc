/*
 * Popup showing a chosen student's practice games and tournament games on two tabs. Selecting a
 * tab slides warListPanels to the matching panel (index 0 for practice, 1 for tournament) and
 * shows its selected image; a tab that is already selected is ignored. Picking a student in
 * studentList records the player id, passes it to both child views and asks each child to request
 * its data. Server responses are forwarded unchanged to the matching child. currentSelectedPlayer
 * keeps the choice, so a later SetStudentData call selects that player again instead of the first.
 */
using CommonLib;
using Messages;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StudentWarPopup : BasePopup
{
    [SerializeField]
    private Button practiceGamessButton;
    [SerializeField]
    private Button tournamentGamesButton;

    [SerializeField]
    private List<Transform> warListPanels;

    [SerializeField]
    private GameObject practiceGamesSelectedImage;
    [SerializeField]
    private GameObject tournamentGamesSelectedImage;
    
    [SerializeField]
    private CoachingSelectedGroupView studentList;

    [SerializeField]
    private StudentPracticeGames practiceGames;
    [SerializeField]
    private StudentTournamentGames tournamentGames;

    /// <summary>
    /// 0 means no student has been chosen yet.
    /// </summary>
    private long currentSelectedPlayer = 0;

    /// <summary>
    /// Splits the bar into two equal buttons. For example, a 600-wide bar gives 300-wide buttons,
    /// the first at x = (300 - 600) * 0.5 = -150 and the second at 150.
    /// </summary>
    private void setBottomBarAlignment()
    {
        float barWidth = (practiceGamessButton.transform.parent as RectTransform).rect.width;
        float buttonWidth = barWidth / 2;
        float xPos = (buttonWidth - barWidth) * 0.5f;
        ViewUtils.SetWidth(practiceGamessButton.transform, buttonWidth); 
        ViewUtils.SetXPos(practiceGamessButton.transform, xPos);
        xPos += buttonWidth;
        ViewUtils.SetWidth(tournamentGamesButton.transform, buttonWidth); 
        ViewUtils.SetXPos(tournamentGamesButton.transform, xPos);
    }

    /// <summary>
    /// Alignment runs after a 0.1 second delay through the scene controller. The practice tab is
    /// preselected immediately, with no click sound and with false passed as the slide flag.
    /// </summary>
    protected override void Awake()
    {
        Scene0Controller.Instance.CallAfterDelay(0.1f, delegate
        {
            setBottomBarAlignment();
        });
        SelectedPracticeGames(true);
        base.Awake();
    }

    /// <summary>
    /// isPreselect is true for selections made by code: it suppresses the click sound and passes
    /// false to SlidePanels.
    /// </summary>
    public void SelectedPracticeGames(bool isPreselect)
    {
        if (!isPreselect)
        {
            AudioObject.Instance.PlayButtonClick();
        }
        if (!practiceGamesSelectedImage.activeSelf)
        {
            clearAllSelection();
            ViewUtils.SlidePanels(warListPanels, warListPanels[0], !isPreselect);
            practiceGamesSelectedImage.SetActive(true);
            // Moving the selected button to the last sibling draws it above the other button.
            practiceGamessButton.transform.SetAsLastSibling();
        }
    }

    public void SelectedTournamentGames(bool isPreselect)
    {
        if (!isPreselect)
        {
            AudioObject.Instance.PlayButtonClick();
        }
        if (!tournamentGamesSelectedImage.activeSelf)
        {
            clearAllSelection();
            ViewUtils.SlidePanels(warListPanels, warListPanels[1], !isPreselect);
            tournamentGamesSelectedImage.SetActive(true);
            tournamentGamesButton.transform.SetAsLastSibling();
        }
    }

    private void clearAllSelection()
    {
        practiceGamesSelectedImage.SetActive(false);
        tournamentGamesSelectedImage.SetActive(false);
    }

    public void OnPracticeGameResponse(PracticeGameResponse practiceGameResponse)
    {
        practiceGames.OnPracticeGameResponse(practiceGameResponse);
    }

    public void OnPlayersTournamentListResponse(PlayersTournamentListResponse playersTournamentListResponse)
    {
        tournamentGames.OnPlayersTournamentListResponse(playersTournamentListResponse);
    }

    public void OnTmtPlayerRoundsResponse(TmtPlayerRoundsResponse tmtPlayerRoundsResponse)
    {
        tournamentGames.OnTmtPlayerRoundsResponse(tmtPlayerRoundsResponse);
    }


    #region StudentProfilePopup

    /// <summary>
    /// Only a selection, not a deselection, triggers requests, and then only for the first id in
    /// the list. With no earlier choice, students[0] is selected, so the list must not be empty.
    /// </summary>
    public void SetStudentData(List<BasePlayer> students)
    {      
        studentList.ShowList(students, false, true, false, delegate (bool isSelect, bool callbackAfterSelection, long[] playersList)
        {
            if(isSelect)
            {
                SendRequestForPlayerId(playersList[0]);
            }
        });
        if (currentSelectedPlayer <= 0)
        {
            studentList.HandleSingleSelection(true, true, new long[] { students[0].playerId });
        }
        else
        {
            studentList.HandleSingleSelection(true, false, new long[] { currentSelectedPlayer });
        }
    }

    /// <summary>
    /// The id is handed to both children before they send their requests.
    /// </summary>
    public void SendRequestForPlayerId(long playerId)
    {
        currentSelectedPlayer = playerId;
        practiceGames.SetSelectedPlayerId(currentSelectedPlayer);
        tournamentGames.SetSelectedPlayerId(currentSelectedPlayer);
        sendPracticeGameRequest();
        sendPlayersTournamentListRequest();
    }

    #endregion

    #region StudentPracticePopup

    private void sendPracticeGameRequest()
    {
        practiceGames.SendPracticeGameRequest();
    }

    #endregion

    #region StudentTournamentPopup

    private void sendPlayersTournamentListRequest()
    {
        tournamentGames.SendPlayersTournamentListRequest();
    }

    #endregion
}
