/*
 * Shows the arbiter-call history for one board. It fills in a header with the table and board
 * numbers, both players and, in team-Swiss tournaments, their team names. It also shows how many
 * calls each side made and a scrolling list of past calls that can be filtered. SetData fills the
 * header, then waits for the predefined messages. If no history response was passed in, it fetches
 * one before handing the completed calls to setHistoryList, which counts them and rebuilds
 * fullHistoryDataList. The three caller toggles and the search box all go through OnSearchInput,
 * which copies matching entries into filteredHistoryDataList and pushes that list to the scroller.
 */
using System.Collections.Generic;
using CommonLib;
using dynamicscroll;
using Messages;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ArbiterCallBoardHistoryView : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI tableNoText;

    [SerializeField] private PlayerViewNonGame whitePlayer;
    [SerializeField] private TextMeshProUGUI whitePlayerTeamName, whitePlayerCallCount;

    [SerializeField] private PlayerViewNonGame blackPlayer;
    [SerializeField] private TextMeshProUGUI blackPlayerTeamName, blackPlayerCallCount;

    [SerializeField] private TextMeshProUGUI arbiterCallCount;

    [SerializeField] private TextMeshProUGUI totalCallCount;

    [SerializeField] private RectTransform callTypeSelectPanel;

    [SerializeField] private TextMeshProUGUI whiteCallNameText;
    [SerializeField] private TextMeshProUGUI blackCallNameText;
    [SerializeField] private TextMeshProUGUI arbiterCallNameText;

    [SerializeField] private GameObject whiteCallListSelect;
    [SerializeField] private GameObject blackCallListSelect;
    [SerializeField] private GameObject arbiterCallListSelect;

    [SerializeField] private InputField searchInput;

    [SerializeField] private DynamicScrollRect scroller;
    [SerializeField] private RectTransform scrollingPanelTransform;
    [SerializeField] private GameObject historyPanelReference;
    [SerializeField] private GameObject emptyHistoryMessage;
    /// <summary>
    /// Created on the first setHistoryList call; while it is null, OnSearchInput does nothing.
    /// </summary>
    private DynamicScroll<ArbiterCallHistoryPanelData, ArbiterCallHistoryPanel> historyScrollView = null;
    /// <summary>
    /// Rebuilt from scratch on each setHistoryList call; it is the source every filter pass reads
    /// from.
    /// </summary>
    private List<ArbiterCallHistoryPanelData> fullHistoryDataList = new List<ArbiterCallHistoryPanelData>();
    private List<ArbiterCallHistoryPanelData> filteredHistoryDataList = new List<ArbiterCallHistoryPanelData>();

    public void SetData(BasePlayer whitePlayerData,
        BasePlayer blackPlayerData,  
        TournamentItem tournamentItem,
        TournamentInfo tournamentInfo,
        int tableNo, int boardNo, long boardID,
        ArbiterCallHistoryResponse historyResponse)
    {
        tableNoText.text = "Table No. : " + tableNo.ToString();
        
        // The board number is added only when it is positive; for example, tableNo 3 with boardNo
        // 0 shows just "Table No. : 3".
        if(boardNo > 0)
        {
            tableNoText.text += "                    Board No. : " + boardNo.ToString();
        }

        whitePlayer.SetPlayerData(whitePlayerData, "", false, false);
        blackPlayer.SetPlayerData(blackPlayerData, "", false, false);
        

        // In team-Swiss tournaments the call-type panel and the top edge of the scroll area sit 50
        // units lower than in other tournament types (-370/-470 against -320/-420).
        if (tournamentItem.tType == (int) MessageDataConstants.TournamentType.TeamSwiss)
        {
            callTypeSelectPanel.anchoredPosition = new Vector2(callTypeSelectPanel.anchoredPosition.x, -370);
            scrollingPanelTransform.offsetMax = new Vector2(scrollingPanelTransform.offsetMax.x, -470);

            // Team names arrive in a callback, and this branch does not clear them first, so
            // earlier text stays until it runs. Because of the else-if, a team that holds the
            // white player is never checked for the black player.
            BaseController.Instance.RequestTournamentTeams(tournamentItem.tID,  delegate(TournamentTeamList teamList) {
                foreach (var team in teamList.teamList)
                {
                    if (team.players.Contains(whitePlayerData.playerId))
                    {
                        whitePlayerTeamName.text = team.teamName;
                    }
                    else if (team.players.Contains(blackPlayerData.playerId))
                    {
                        blackPlayerTeamName.text = team.teamName;
                    }
                }
            });
        }
        else
        {
            whitePlayerTeamName.text = blackPlayerTeamName.text = "";
            callTypeSelectPanel.anchoredPosition = new Vector2(callTypeSelectPanel.anchoredPosition.x, -320);
            scrollingPanelTransform.offsetMax = new Vector2(scrollingPanelTransform.offsetMax.x, -420);
        }
        
        // All three caller filters are turned back on for each new board, so it first shows calls
        // from everyone.
        whiteCallListSelect.SetActive(true);
        blackCallListSelect.SetActive(true);
        arbiterCallListSelect.SetActive(true);

        // Reads the names back from the player views after SetPlayerData has filled them.
        whiteCallNameText.text = whitePlayer.PlayerName;
        blackCallNameText.text = blackPlayer.PlayerName;
        arbiterCallNameText.text = "Arbiter";

        // The list is built only after the predefined messages arrive, because each row's SetData
        // needs them. When no history response was given, one is requested by tournament ID and
        // board ID.
        BaseController.Instance.RequestArbiterCallPredefinedMessages(delegate(ArbiterCallPredefinedMessages predefinedMessages) {
            if (historyResponse == null)
            {
                BaseController.Instance.SendArbiterCallHistoryRequest(tournamentItem.tID, boardID, delegate(object newHistoryResponse) {
                    setHistoryList(predefinedMessages, tournamentItem, tournamentInfo, ((ArbiterCallHistoryResponse) newHistoryResponse).completedCalls);
                });
            }
            else
            {
                setHistoryList(predefinedMessages, tournamentItem, tournamentInfo, historyResponse.completedCalls);
            }
        });
    }

    private void setHistoryList(ArbiterCallPredefinedMessages predefinedMessages, TournamentItem tournamentItem, TournamentInfo tournamentInfo, List<ArbiterCallHistory> arbiterCallHistoryList)
    {
        int whiteCallCounter = 0;
        int blackCallCounter = 0;
        int arbiterCallCounter = 0;

        if (arbiterCallHistoryList != null)
        {
            foreach (ArbiterCallHistory history in arbiterCallHistoryList)
            {
                // Any caller that is neither player is counted as the arbiter, so the three
                // counters always add up to the list's Count.
                if (history.callResponse.callingPerson == whitePlayer.PlayerID)
                {
                    whiteCallCounter++;
                }
                else if (history.callResponse.callingPerson == blackPlayer.PlayerID)
                {
                    blackCallCounter++;
                }
                else
                {
                    arbiterCallCounter++;
                }
            }
        }

        // "Time" becomes plural only above 1, so zero shows as "0\nTime".
        arbiterCallCount.text = arbiterCallCounter.ToString() + "\nTime" + (arbiterCallCounter > 1 ? "s" : "");
        whitePlayerCallCount.text = whiteCallCounter.ToString() + "\nTime" + (whiteCallCounter > 1 ? "s" : "");
        blackPlayerCallCount.text = blackCallCounter.ToString() + "\nTime" + (blackCallCounter > 1 ? "s" : "");

        // A null history list is treated as zero calls.
        int totalCalls = arbiterCallHistoryList != null ? arbiterCallHistoryList.Count : 0;
        totalCallCount.text = "Total : " + totalCalls.ToString() + " Call" + (totalCalls > 1 ? "s" : "");

        fullHistoryDataList.Clear();
        // The template row is hidden and is given to DynamicScroll as the panel to copy.
        historyPanelReference.SetActive(false);

        // Row numbers start at 1 and follow the server's list order.
        int counter = 1;
        if (arbiterCallHistoryList != null)
        {
            foreach (ArbiterCallHistory arbiterCallHistory in arbiterCallHistoryList)
            {
                ArbiterCallHistoryPanelData arbiterCallHistoryPanelData = new ArbiterCallHistoryPanelData();
                arbiterCallHistoryPanelData.SetData(arbiterCallHistory, counter++, whitePlayer, blackPlayer, tournamentInfo, tournamentItem.arbiters, predefinedMessages);

                fullHistoryDataList.Add(arbiterCallHistoryPanelData);
            }
        }

        if (historyScrollView == null)
        {
            historyScrollView = new DynamicScroll<ArbiterCallHistoryPanelData, ArbiterCallHistoryPanel>();
            historyScrollView.spacing = 10;
            // On first creation the scroller shows the full list, and the filter runs only if the
            // search box already holds text.
            historyScrollView.Initiate(scroller, fullHistoryDataList, 0, historyPanelReference,
                true);
            
            if (searchInput.text.Length > 0)
            {
                OnSearchInput(searchInput.text);
            }
        }
        else
        {
            // Later refreshes re-apply the current search text and toggles to the new data.
            OnSearchInput(searchInput.text);
        }
        
        // Based on the full list, so a filter that matches nothing does not show the empty-history
        // message.
        emptyHistoryMessage.SetActive(fullHistoryDataList.Count == 0);
    }

    public void OnWhiteOnlyClicked()
    {
        AudioObject.Instance.PlayButtonClick();
        // Flips this caller's filter and re-runs the current search so the list reflects it at
        // once.
        whiteCallListSelect.SetActive(!whiteCallListSelect.activeSelf);
        OnSearchInput(searchInput.text);
    }

    public void OnBlackOnlyClicked()
    {
        AudioObject.Instance.PlayButtonClick();
        blackCallListSelect.SetActive(!blackCallListSelect.activeSelf);
        OnSearchInput(searchInput.text);
    }

    public void OnArbiterOnlyClicked()
    {
        AudioObject.Instance.PlayButtonClick();
        arbiterCallListSelect.SetActive(!arbiterCallListSelect.activeSelf);
        OnSearchInput(searchInput.text);
    }

    public void OnSearchInput(string searchString)
    {
        // Lowercased here; the matching itself happens in
        // ArbiterCallHistoryPanelData.IncludeInFilter, together with the three toggle states.
        searchString = searchString.ToLower();
        filteredHistoryDataList.Clear();

        if (historyScrollView != null)
        {
            foreach (var fullData in fullHistoryDataList)
            {
                if (fullData.IncludeInFilter(searchString, whiteCallListSelect.activeSelf, blackCallListSelect.activeSelf, arbiterCallListSelect.activeSelf))
                {
                    filteredHistoryDataList.Add(fullData);
                }
            }

            // The same filtered list instance is handed to the scroller on every pass.
            historyScrollView.ChangeList(filteredHistoryDataList);
        }
    }
}
