/*
 * Represents one selectable certificate in a list and holds the data needed to redraw it later. It
 * works in one of two modes: team certificate (MyTeam and TeamPrizesList set) or individual
 * certificate (category, prize and team name set). Each SetData clears the other mode's
 * properties, so MyTeam being non-null marks a team certificate. Both modes feed the embedded
 * TournamentCertificateHolder, and a click toggles selection and then runs the callback from
 * SetData.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;

public class SingleCertificatePanel : MonoBehaviour
{
    [SerializeField] private GameObject rightMark;
    [SerializeField] private GameObject selectedBG;
    [SerializeField] private GameObject nonSelectedMask;
    [SerializeField] private TournamentCertificateHolder certificateHolder;
    
    private CommonUtils.GenericCallback selectCallback;

    public TournamentTeam MyTeam { get; private set; }
    public List<PrizeItem> TeamPrizesList { get; private set; }

    public string PrizeCategoryName { get; private set; }
    public PrizeItem SinglePlayerPrize { get; private set; }
    public string TeamName { get; private set; }
    
    /// <summary>
    /// Team mode: the individual fields are blanked so later readers see only team data.
    /// </summary>
    public void SetData(TournamentItem tournamentItem, TournamentInfo tournamentInfo, TournamentTeam team, List<PrizeItem> teamPrizesList,
        CommonUtils.GenericCallback selectCallback)
    {
        gameObject.SetActive(true);
        TeamName = "";
        SinglePlayerPrize = null;
        PrizeCategoryName = "";
        MyTeam = team;
        TeamPrizesList = teamPrizesList;

        this.selectCallback = selectCallback;
        
        // The holder gets tournament data first, with no click callback, because its next SetData
        // reads that stored tournament and info.
        certificateHolder.SetData(tournamentItem, tournamentInfo, null);
        certificateHolder.SetData(MyTeam, TeamPrizesList);
    }

    /// <summary>
    /// Individual mode: MyTeam is set to null, which is how callers tell this certificate from a
    /// team one.
    /// </summary>
    public void SetData(TournamentItem tournamentItem, TournamentInfo tournamentInfo, string prizeCategoryName, PrizeItem prizeItem, string teamName, 
        CommonUtils.GenericCallback selectCallback)
    {
        gameObject.SetActive(true);
        MyTeam = null;
        TeamPrizesList = null;
        TeamName = teamName;
        SinglePlayerPrize = prizeItem;
        
        this.selectCallback = selectCallback;
        PrizeCategoryName = prizeCategoryName;

        certificateHolder.SetData(tournamentItem, tournamentInfo, null);
        // Passing true with a non-empty teamName selects the holder's team-member layout; an empty
        // teamName gives the plain layout.
        certificateHolder.SetData(PrizeCategoryName, SinglePlayerPrize, true, TeamName);
    }

    public void OnCertificateClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Selection is toggled before the callback, so the callback sees the new state.
        IsSelected = !IsSelected;
        
        selectCallback?.Invoke();
    }

    /// <summary>
    /// Write-only; the holder shows or hides photos and remembers the choice for later redraws.
    /// </summary>
    public bool ShowImage
    {
        set => certificateHolder.SetImageOptions(value);
    }
    
    public bool IsSelected
    {
        // Selection has no field of its own and is read back from whether selectedBG is active.
        get => selectedBG.activeSelf;
        set
        {
            rightMark.SetActive(value);
            selectedBG.SetActive(value);
            nonSelectedMask.SetActive(!value);
        }
    }
}
