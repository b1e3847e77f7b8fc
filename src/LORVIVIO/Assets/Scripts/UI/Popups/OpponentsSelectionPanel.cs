/*
 * A tabbed panel for choosing where an opponent comes from: a group, a friend, a coach or the
 * computer, plus an academy challenge panel. Initiate must run before the other methods, because
 * it lays out the bottom bar tabs, creates all sub-panels and picks a default tab. Each tab
 * handler clears every "selected" image, slides its panel in, marks its own image and brings its
 * button to the front. The active selected image is therefore the only record of the current tab,
 * and ShowingView relies on it. isInitiate is true only inside Initiate, and during that time
 * clicks play no sound and the slide gets the non-interactive flag.
 */
using Messages;
using UserProfile = Messages.BasePlayer;
using System.Collections.Generic;
using CommonLib;
using UnityEngine;
using UnityEngine.UI;

public class OpponentsSelectionPanel : MonoBehaviour
{
    [SerializeField] Transform panelHolder;
    [SerializeField] GameObject teamBottomBar;
    [SerializeField] GameObject oneVsOneBottomBar;
    [SerializeField] Button teamGroupOpponentButton;
    [SerializeField] Button challengeAcademyButton;
    [SerializeField] GameObject teamGroupSelectedImage;
    [SerializeField] GameObject challengeAcademySelectedImage;
    [SerializeField] Button fightInAGroupButton;
    [SerializeField] Button fightAFriendButton;
    [SerializeField] Button fightACoachButton;
    [SerializeField] Button fightAComputerButton;
    [SerializeField] GameObject fightInAGroupSelectedImage;
    [SerializeField] GameObject fightAFriendSelectedImage;
    [SerializeField] GameObject fightACoachSelectedImage;
    [SerializeField] GameObject fightAComputerSelectedImage;

    List<Transform> teamGroupPanelList;
    List<Transform> oneVsOnePanelList;
    TeamSelectionPanel teamGroupOpponentPanel;
    TeamOpponentSelectionPanel fightInAGroupPanel;
    TeamSelectionPanel fightAFriendPanel;
    TeamSelectionPanel fightACoachPanel;
    TeamSelectionPanel fightAComputerPanel;
    TeamOpponentSelectionPanel challengeAcademyPanel;
    /// <summary>
    /// True only while Initiate runs. It lets the tab handlers tell the default selection apart
    /// from a user click.
    /// </summary>
    bool isInitiate;

    public void Initiate()
    {
        isInitiate = true;
        teamBottomBar.SetActive(false);
        oneVsOneBottomBar.SetActive(true);
        float totalWidth = ((RectTransform)oneVsOneBottomBar.transform).sizeDelta.x;
        float width = 0;
        List<Transform> onevsOneTabs = new List<Transform>();
        // With no institution, the group and coach tabs are hidden and the remaining two tabs each
        // take half the bar. With an institution, all four tabs take a quarter each.
        if (GlobalData.Instance.CurrentInstitutionID <= 0)
        {
            fightInAGroupButton.gameObject.SetActive(false);
            fightACoachButton.gameObject.SetActive(false);
            width = totalWidth / 2;
            onevsOneTabs.Add(fightAFriendButton.transform);
            onevsOneTabs.Add(fightAComputerButton.transform);
        }
        else
        {
            fightInAGroupButton.gameObject.SetActive(true);
            fightACoachButton.gameObject.SetActive(true);
            width = totalWidth / 4;
            onevsOneTabs.Add(fightInAGroupButton.transform);
            onevsOneTabs.Add(fightAFriendButton.transform);
            onevsOneTabs.Add(fightACoachButton.transform);
            onevsOneTabs.Add(fightAComputerButton.transform);
        }

        int tabs = onevsOneTabs.Count;
        float halfWidth = totalWidth * 0.5f;
        float halfTabWidth = width * 0.5f;
        for (int i = 0; i < tabs; i++)
        {
            ViewUtils.SetWidth(onevsOneTabs[i], width);
            // Tab centres are spread across the bar from its middle. Example: bar width 800 with 4
            // tabs gives a width of 200 and x positions -300, -100, 100 and 300. With 2 tabs, the
            // width is 400 and the positions are -200 and 200.
            ViewUtils.SetXPos(onevsOneTabs[i], -halfWidth + halfTabWidth + (width * i));
        }

        fightInAGroupPanel = PrefabHandler.Instance.getNewPrefab<TeamOpponentSelectionPanel>(panelHolder, true);
        fightAFriendPanel = PrefabHandler.Instance.getNewPrefab<TeamSelectionPanel>(panelHolder, true);
        fightACoachPanel = PrefabHandler.Instance.getNewPrefab<TeamSelectionPanel>(panelHolder, true);
        fightAComputerPanel = PrefabHandler.Instance.getNewPrefab<TeamSelectionPanel>(panelHolder, true);
        challengeAcademyPanel = PrefabHandler.Instance.getNewPrefab<TeamOpponentSelectionPanel>(panelHolder, true);

        // Only the two TeamOpponentSelectionPanel instances need Initiate. The TeamSelectionPanel
        // ones are set up later in SetData.
        fightInAGroupPanel.Initiate();
        challengeAcademyPanel.Initiate();

        oneVsOnePanelList = new List<Transform>();
        oneVsOnePanelList.Add(fightInAGroupPanel.transform);
        oneVsOnePanelList.Add(fightAFriendPanel.transform);
        oneVsOnePanelList.Add(fightACoachPanel.transform);
        oneVsOnePanelList.Add(fightAComputerPanel.transform);
        // The academy challenge panel is in the slide list but has no tab in the bottom bar layout
        // above.
        oneVsOnePanelList.Add(challengeAcademyPanel.transform);

        // Default tab: users with an institution start on group. Otherwise they start on friend if
        // the local store returns any friends, and on computer if it returns none.
        if (GlobalData.Instance.CurrentInstitutionID > 0)
        {
            FightInAGroupClicked();
        }
        else
        {
            List<UserProfile> friendsProfile = SQLConnection.Instance.GetUserProfilesList(GlobalData.Instance.CurrentInstitutionID, true, false, false);

            if (friendsProfile.Count > 0)
            {
                FightAFriendClicked();
            }
            else
            {
                FightAComputerClicked();
            }
        }

        isInitiate = false;
    }

    public void SetData(TeamSelectionPanel.SelectionChangeCallback selectionChange, long selectedGroupID)
    {
        // All four panels share one callback and the preselected group id. Each empty-list message
        // shows when its panel has nothing to list.
        fightInAGroupPanel.SetData(TeamSelectionPanel.PanelListType.OnlyAcademyGroups, selectionChange, selectedGroupID);
        fightAFriendPanel.SetData(TeamSelectionPanel.PanelListType.AllFriends, selectionChange, selectedGroupID, null, "You do not have any friends to start the game with.\nPlease make some friends by playing games and chatting with them.");
        fightACoachPanel.SetData(TeamSelectionPanel.PanelListType.OnlyCoaches, selectionChange, selectedGroupID, null, "Coming Soon");
        fightAComputerPanel.SetData(TeamSelectionPanel.PanelListType.ComputerLevel, selectionChange, selectedGroupID, null, "Coming Soon");
    }

    public void OnSearch(string searchString)
    {
        // The academy challenge panel is not searched. It gets its content only through
        // OnAllInstutionResponse.
        fightInAGroupPanel.OnSearch(searchString);
        fightAFriendPanel.OnSearch(searchString);
        fightACoachPanel.OnSearch(searchString);
        fightAComputerPanel.OnSearch(searchString);
    }

    public void ShowingView()
    {
        // Refreshes only the panel whose selected image is active. If no tab has been selected,
        // nothing is refreshed.
        if (fightInAGroupSelectedImage.activeSelf)
        {
            fightInAGroupPanel.ShowingView();
        }
        else if (fightAFriendSelectedImage.activeSelf)
        {
            fightAFriendPanel.ShowingView();
        }
        else if (fightACoachSelectedImage.activeSelf)
        {
            fightACoachPanel.ShowingView();
        }
        else if (fightAComputerSelectedImage.activeSelf)
        {
            fightAComputerPanel.ShowingView();
        }
        else if (challengeAcademySelectedImage.activeSelf)
        {
            challengeAcademyPanel.ShowingView();
        }
    }

    public void TeamGroupOpponentClicked()
    {
        if (!teamGroupSelectedImage.activeSelf)
        {
            if (!isInitiate) AudioObject.Instance.PlayButtonClick();
            clearAllTeamOpponentSelection();

            slidePanel(teamGroupOpponentPanel.transform, teamGroupSelectedImage, teamGroupOpponentButton, teamGroupPanelList);
            teamGroupOpponentPanel.ShowingView();
        }
    }

    public void ChallengeAcademyClicked()
    {
        // Clicking the current tab again does nothing, so the slide is not replayed.
        if (!challengeAcademySelectedImage.activeSelf)
        {
            if (!isInitiate) AudioObject.Instance.PlayButtonClick();
            // Clears every one-vs-one selected image so that only one tab is marked.
            clearAllOneVsOneSelection();

            slidePanel(challengeAcademyPanel.transform, challengeAcademySelectedImage, challengeAcademyButton, oneVsOnePanelList);
            challengeAcademyPanel.ShowingView();
        }
    }

    void clearAllTeamOpponentSelection()
    {
        teamGroupSelectedImage.SetActive(false);
        // The academy challenge marker is cleared here as well as in clearAllOneVsOneSelection.
        challengeAcademySelectedImage.SetActive(false);
    }

    public void FightInAGroupClicked()
    {
        // Clicking the current tab again does nothing, so the slide and refresh are not replayed.
        if (!fightInAGroupSelectedImage.activeSelf)
        {
            if (!isInitiate) AudioObject.Instance.PlayButtonClick();
            // Clears every one-vs-one selected image so that only one tab is marked.
            clearAllOneVsOneSelection();

            slidePanel(fightInAGroupPanel.transform, fightInAGroupSelectedImage, fightInAGroupButton, oneVsOnePanelList);
            fightInAGroupPanel.ShowingView();
        }
    }

    public void FightAFriendClicked()
    {
        if (!fightAFriendSelectedImage.activeSelf)
        {
            if (!isInitiate) AudioObject.Instance.PlayButtonClick();
            clearAllOneVsOneSelection();

            // Slides the friends panel in, marks its tab, then refreshes its list.
            slidePanel(fightAFriendPanel.transform, fightAFriendSelectedImage, fightAFriendButton, oneVsOnePanelList);
            fightAFriendPanel.ShowingView();
        }
    }

    public void FightACoachClicked()
    {
        if (!fightACoachSelectedImage.activeSelf)
        {
            if (!isInitiate) AudioObject.Instance.PlayButtonClick();
            clearAllOneVsOneSelection();

            // Slides the coaches panel in, marks its tab, then refreshes its list.
            slidePanel(fightACoachPanel.transform, fightACoachSelectedImage, fightACoachButton, oneVsOnePanelList);
            fightACoachPanel.ShowingView();
        }
    }

    public void FightAComputerClicked()
    {
        if (!fightAComputerSelectedImage.activeSelf)
        {
            if (!isInitiate) AudioObject.Instance.PlayButtonClick();
            clearAllOneVsOneSelection();

            // Slides the computer-level panel in, marks its tab, then refreshes its list.
            slidePanel(fightAComputerPanel.transform, fightAComputerSelectedImage, fightAComputerButton, oneVsOnePanelList);
            fightAComputerPanel.ShowingView();
        }
    }

    public void OnAllInstutionResponse(AllInstitutionResponse allInstitution)
    {
        challengeAcademyPanel.OnAllInstitutionResponse(allInstitution);
    }

    void clearAllOneVsOneSelection()
    {
        fightInAGroupSelectedImage.SetActive(false);
        fightAFriendSelectedImage.SetActive(false);
        fightACoachSelectedImage.SetActive(false);
        fightAComputerSelectedImage.SetActive(false);
        challengeAcademySelectedImage.SetActive(false);
    }

    void slidePanel(Transform panel, GameObject selectedImage, Button selectedButton, List<Transform> panelList)
    {
        // Passes !isInitiate as the first flag, so the default selection made inside Initiate is
        // not treated as a user click.
        ViewUtils.SlidePanels(panelList, panel, !isInitiate, false, true);

        selectedImage.SetActive(true);
        // Moving the button to the last sibling draws it above the other tabs in Unity UI order.
        selectedButton.transform.SetAsLastSibling();
    }
}
