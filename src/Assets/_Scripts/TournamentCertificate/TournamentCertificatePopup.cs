/*
 * Shows all of a player's certificates as selectable panels and saves the selected ones as image
 * files. SetData fills panels from a pool, team certificates first and then one per prize.
 * Selection changes flow back into the select-all and half-selection marks. A download redraws
 * each selected panel in turn on the one shared certificateHolder. After each screenshot coroutine
 * finishes, the next panel is processed, and when none are left, all captured files go to a save
 * prompt.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;

public class TournamentCertificatePopup : BaseCertificatePopup
{
    /// <summary>
    /// A pool of panels: inactive ones are free, and getNewCertificatePanel clones the first entry
    /// when none are free.
    /// </summary>
    [SerializeField] private List<SingleCertificatePanel> allCertificateList;

    /// <summary>
    /// prizeCategoryNameList and myPrizeList are read by the same index, so the name list must be
    /// at least as long as the prize list.
    /// </summary>
    private List<string> prizeCategoryNameList;
    private List<PrizeItem> myPrizeList;
    private List<TournamentTeam> myTeamList;

    /// <summary>
    /// takeScreenShot fills these lists, one name and one image per captured certificate.
    /// </summary>
    private List<string> fileNameList = new List<string>();
    private List<byte[]> fileDataList = new List<byte[]>();
    
    private TournamentItem tournamentItem;
    private TournamentInfo tournamentInfo;
    private TournamentLeaderboardResponse leaderboardResponse;
    
    /// <summary>
    /// Hides every panel and stores the data without building any certificates.
    /// </summary>
    public void SetData(TournamentItem tournamentItem, TournamentInfo tournamentInfo, 
        TournamentLeaderboardResponse leaderboardResponse)
    {
        foreach (SingleCertificatePanel panel in allCertificateList)
        {
            panel.gameObject.SetActive(false);
        }

        this.tournamentInfo = tournamentInfo;
        this.tournamentItem = tournamentItem;
        this.leaderboardResponse = leaderboardResponse;
    }

    // Show all certificates of a specific user and user's team
    public void SetData(TournamentItem tournamentItem, TournamentInfo tournamentInfo,
        List<string> prizeCategoryNameList, List<PrizeItem> myPrizeList, List<TournamentTeam> myTeamList)
    {
        // Hiding every panel first frees the whole pool, so the panels are reused in list order.
        foreach (SingleCertificatePanel panel in allCertificateList)
        {
            panel.gameObject.SetActive(false);
        }
        
        leaderboardResponse = null;
        this.myTeamList = myTeamList;
        this.myPrizeList = myPrizeList;
        
        // Assumes myPrizeList has at least one entry.
        player = myPrizeList[0].player;
        this.tournamentInfo = tournamentInfo;
        this.tournamentItem = tournamentItem;
        this.prizeCategoryNameList = prizeCategoryNameList;
        
        ((TournamentCertificateHolder)certificateHolder).SetData(tournamentItem, tournamentInfo, onCertificateClick);

        fileNameList.Clear();
        fileDataList.Clear();
        
        //Team Certificates are at the front!
        if (this.myTeamList != null && this.myTeamList.Count > 0)
        {
            // Team certificates are built first, so they take the first free panels and come
            // before the individual ones.
            prepareTeamPrizeCertificates(tournamentInfo.categoryList);
        }

        prepareIndividualPrizeCertificates();
    }

    private void prepareTeamPrizeCertificates(List<TournamentCategory> categoryList)
    {
        foreach (TournamentTeam team in myTeamList)
        {
            List<PrizeItem> teamPrizeItems = new List<PrizeItem>();
            List<int> categoryIdList = new List<int>();
            
            // Collects every category id in the tournament; a prize whose category is not listed
            // is left off the team certificate.
            foreach (TournamentCategory category in categoryList)
            {
                categoryIdList.Add(category.categoryID);
            }
            
            // For each team member in order, the first matching prize is taken. A member without
            // one is left out, so the list can be shorter than team.players.
            foreach (long id in team.players)
            {
                foreach (PrizeItem prize in myPrizeList)
                {
                    //We don't need to make the certificate if that team member did not select the category whose category
                    //id is passed to this method
                    if (prize.player.playerId == id && categoryIdList.Contains(prize.player.categoryName.categoryID))
                    {
                        teamPrizeItems.Add(prize);
                        break;
                    }
                }
            }
            
            getNewCertificatePanel().SetData(tournamentItem, tournamentInfo, team, teamPrizeItems, onSelectionChange);
        }
    }

    private void prepareIndividualPrizeCertificates()
    {
        // Each prize gets its own panel, labelled with the team name of the first team whose
        // players include that prize's player; without a team the name stays "" and the plain
        // layout is used.
        for (int i = 0; i < myPrizeList.Count; i++)
        {
            string teamName = "";
            if (myTeamList != null)
            {
                foreach (TournamentTeam team in myTeamList)
                {
                    if (team.players.Contains(myPrizeList[i].player.playerId))
                    {
                        teamName = team.teamName;
                        break;
                    }
                }
            }
            
            getNewCertificatePanel().SetData(tournamentItem, 
                tournamentInfo, prizeCategoryNameList[i], myPrizeList[i], teamName, onSelectionChange);
        }
    }

    /// <summary>
    /// Returns the first inactive panel, or a clone of the first panel under the same parent when
    /// all are in use.
    /// </summary>
    private SingleCertificatePanel getNewCertificatePanel()
    {
        foreach (SingleCertificatePanel panel in allCertificateList)
        {
            if (!panel.gameObject.activeSelf)
                return panel;
        }

        SingleCertificatePanel newPanel = Instantiate(allCertificateList[0], allCertificateList[0].transform.parent, false);
        allCertificateList.Add(newPanel);
        return newPanel;
    }

    private void onSelectionChange()
    {
        // Only active panels count. For example, 2 of 3 selected shows just the half mark, 3 of 3
        // just the select-all mark, and 0 of 3 neither.
        bool isSelected = false;
        bool isNotSelected = false;

        foreach (SingleCertificatePanel panel in allCertificateList)
        {
            if (panel.gameObject.activeSelf)
            {
                if (panel.IsSelected)
                {
                    isSelected = true;
                }
                else
                {
                    isNotSelected = true;
                }
            }
        }

        if (isSelected && isNotSelected)
        {
            selectAllRightMark.SetActive(false);
            halfSelectionMark.SetActive(true);
        }
        else
        {
            halfSelectionMark.SetActive(false);
            selectAllRightMark.SetActive(isSelected);
        }
    }
    
    protected override void changeSelectAll()
    {
        // Copies the current select-all mark to every panel in the pool, hidden ones included.
        foreach (SingleCertificatePanel panel in allCertificateList)
        {
            panel.IsSelected = selectAllRightMark.activeSelf;
        }
    }

    protected override void setImageOptions(bool selectedPhoto)
    {
        base.setImageOptions(selectedPhoto);
        // The photo option goes to each panel's own holder; the base call handles the popup's own
        // state.
        foreach (SingleCertificatePanel panel in allCertificateList)
        {
            panel.ShowImage = selectedPhoto;
        }
    }

    public override void DownloadCertificate()
    {
        AudioObject.Instance.PlayButtonClick();
        
        // Clears earlier captures so the export holds only this run's certificates.
        fileNameList.Clear();
        fileDataList.Clear();
        
        //Recursively making screenshots and adding it to the fileDataList
        saveNextCertificate(0);
    }

    private void saveNextCertificate(int index)
    {
        // Captures one certificate per call. The shared certificateHolder is redrawn for each one,
        // so the next call runs only after the screenshot coroutine finishes.
        if (index < allCertificateList.Count)
        {
            bool isProceeding = false;
            
            // Skips panels that are hidden or not selected; after the break, index points at the
            // panel being captured.
            while (index < allCertificateList.Count)
            {
                SingleCertificatePanel certificate = allCertificateList[index];

                if (certificate.gameObject.activeSelf && certificate.IsSelected)
                {   
                    // Tournament data is loaded first with no click callback, because the
                    // overloads below read it.
                    isProceeding = true;
                    
                    ((TournamentCertificateHolder)certificateHolder).SetData(tournamentItem, tournamentInfo, null);
                    
                    // A team certificate is redrawn from the team and its prize list; an
                    // individual one from its category, prize and team name.
                    if (certificate.MyTeam != null) //That means it is a team certificate
                    {
                        ((TournamentCertificateHolder)certificateHolder).SetData(certificate.MyTeam, certificate.TeamPrizesList);
                    }
                    else
                    {
                        ((TournamentCertificateHolder)certificateHolder).SetData(certificate.PrizeCategoryName, certificate.SinglePlayerPrize, 
                            true, certificate.TeamName);
                    }
                    
                    break;
                }
                
                index++;
            }

            // No selected panel remains from this index on, so whatever was captured is exported.
            if (!isProceeding) //That means none of these are selected from here on
            {
                exportScreenshots();
            }
            else
            {
                // The holder has to be active before the screenshot; the next call continues after
                // this panel.
                certificateHolder.gameObject.SetActive(true);
                StartCoroutine(takeScreenShot(fileNameList, fileDataList, () =>
                {
                    saveNextCertificate(index + 1);
                }));
            }
        }
        else
        {
            exportScreenshots();
        }
    }

    private void exportScreenshots()
    {
        //Hide certificate again
        certificateHolder.gameObject.SetActive(false);
        
        // Nothing captured means no panel was selected, so the user is told and no save prompt
        // opens.
        if (fileNameList.Count == 0)
        {
            Toast.Instance.ShowToast("Select at least 1 certificate to Download.", 5, Toast.DisplayPosition.Bottom);
            return;
        }
        
        UtilsLayer.Instance.ShowSaveFilePrompt(fileNameList, fileDataList, (path) =>
        {
            hidePopup();
            // The message is plural when more than one file was saved, e.g. 2 files gives
            // "Certificates exported successfully."
            Toast.Instance.ShowToast($"Certificate{(fileNameList.Count > 1 ? "s" : "")} exported successfully.", 2,
                Toast.DisplayPosition.Bottom);
        });
    }
}
