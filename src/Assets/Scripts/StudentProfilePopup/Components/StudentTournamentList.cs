/*
 * Shows one row in a player's tournament list. It displays the name and a date span, and it keeps
 * the tournament data and a click callback. The row counts as selected while its highlight
 * background is active, so selection state lives in the scene object rather than in a field.
 * SetData must run before SelectTournament, which reads the stored tournament.
 */
using CommonLib;
using Messages;
using System;
using TMPro;
using UnityEngine;
public class StudentTournamentList : MonoBehaviour {
    [SerializeField]
    private TextMeshProUGUI tournamentName;
    [SerializeField]
    private TextMeshProUGUI tournamentDate;
    [SerializeField]
    private GameObject selectedBG;
    private TournamentItemInfo tournamentItemCategory;
    private CommonUtils.GenericCallbackWithData clickCallback;
    public void SetData(TournamentItemInfo tournamentItemCategory, CommonUtils.GenericCallbackWithData clickCallback) {
        DateTime startDate = Utilities.ConvertJavaDateToDateTime(tournamentItemCategory.tournamentItem.startDate);
        DateTime endDate = Utilities.ConvertJavaDateToDateTime(tournamentItemCategory.tournamentItem.endDate);
        gameObject.SetActive(true);
        this.tournamentItemCategory = tournamentItemCategory;
        tournamentName.text = tournamentItemCategory.tournamentItem.name;
        // For example, a start of 3 Mar and an end of 9 Mar 2024 show as "03 Mar-09 Mar, 2024".
        // Only the end date's year is shown.
        tournamentDate.text = startDate.ToString("dd MMM") + "-" + endDate.ToString("dd MMM") + ", " + endDate.ToString("yyyy");
        this.clickCallback = clickCallback;
    }
    public void OnCLickTournamentName() {
        AudioObject.Instance.PlayButtonClick();
        SelectTournament();
    }
    public void SelectTournament() {
        // The callback runs before this row's highlight turns on, so a callback that clears every
        // row still leaves this one highlighted.
        clickCallback?.Invoke(tournamentItemCategory.tournamentItem.tID);
        selectedBG.SetActive(true);
    }
    public void Deselect() {
        selectedBG.SetActive(false);
    }
    public bool IsSelected() {
        return selectedBG.activeSelf;
    }
    public TournamentItemInfo GetData() {
        return tournamentItemCategory;
    }
}
