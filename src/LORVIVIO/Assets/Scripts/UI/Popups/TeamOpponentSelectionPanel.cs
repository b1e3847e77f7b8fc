/*
 * Wraps a TeamSelectionPanel for choosing an opponent. For the other-academy list it first needs
 * the institution list, taken from GlobalData's stored message or requested from the server,
 * before it feeds or shows the inner panel. Other list types are usable at once. hasListData
 * blocks searching and showing until the list is in place.
 */
using Messages;
using UnityEngine;

public class TeamOpponentSelectionPanel : MonoBehaviour
{
    [SerializeField] TeamSelectionPanel teamSelectionPanel;

    TeamSelectionPanel.PanelListType listType = TeamSelectionPanel.PanelListType.OtherAcademyList;
    TeamSelectionPanel.SelectionChangeCallback selectionChange;
    long selectedGroupID;
    bool hasListData;

    /// <summary>
    /// Resets to the other-academy list without data, so the next ShowingView fetches the list
    /// again. The callback and the selected group are kept.
    /// </summary>
    public void Initiate()
    {
        listType = TeamSelectionPanel.PanelListType.OtherAcademyList;
        hasListData = false;
    }

    public void SetData(TeamSelectionPanel.PanelListType listType, TeamSelectionPanel.SelectionChangeCallback selectionChange, long selectedGroupID)
    {
        this.listType = listType;
        this.selectionChange = selectionChange;
        this.selectedGroupID = selectedGroupID;
        teamSelectionPanel.SetData(listType, onSelectionChange, selectedGroupID);
        // Passing OtherAcademyList clears hasListData even if the list arrived earlier.
        hasListData = listType != TeamSelectionPanel.PanelListType.OtherAcademyList;
    }

    public void OnAllInstitutionResponse(AllInstitutionResponse allInstitution)
    {
        // Responses after the first are ignored until SetData or Initiate clears hasListData.
        if (listType == TeamSelectionPanel.PanelListType.OtherAcademyList && !hasListData)
        {
            teamSelectionPanel.SetData(listType, onSelectionChange, selectedGroupID);
            teamSelectionPanel.OnAllInstitutionsResponse(allInstitution);
            hasListData = true;
        }
    }

    public void OnSearch(string searchString)
    {
        if (hasListData)
        {
            teamSelectionPanel.OnSearch(searchString);
        }
    }

    public void ShowingView()
    {
        if (!hasListData && listType == TeamSelectionPanel.PanelListType.OtherAcademyList)
        {
            AllInstitutionResponse allInstitution = GlobalData.Instance.GetStoredSocketMessage<AllInstitutionResponse>();
            if (allInstitution != null)
            {
                OnAllInstitutionResponse(allInstitution);
            }
            else
            {
                // Sent with resend on, so it is retried every second while the socket is down.
                MessageHandler.Instance.SendMessage(new AllInstitutionRequest(), true);
            }
        }
        if (hasListData)
        {
            teamSelectionPanel.ShowingView();
        }
    }

    void onSelectionChange(object selectedGroup, bool isFromShowingView, bool isSinglePlayerGroup, bool isSingleOpponent)
    {
        if (selectionChange != null)
        {
            // The last argument is always true, whatever the inner panel reported.
            selectionChange(selectedGroup, isFromShowingView, isSinglePlayerGroup, true);
        }
    }
}
