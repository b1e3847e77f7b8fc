/*
 * Loads an initial tournament setup into two edit panels. On create, it checks the name and then
 * passes the edited setup and arbiter list to a confirmation popup instead of sending anything
 * itself.
 */
using UnityEngine;
using System.Collections.Generic;
using CommonLib;
using TMPro;
using Messages;

public class CreateTournamentPopup : BasePopup {

    [SerializeField]
    private TournamentInfoEditPanel tournamentInfoPanel;
    [SerializeField]
    private ArbiterListEditPanel arbiterListPanel;
    
    public void SetData(InitialTournamentSetup initialTournament) {
        tournamentInfoPanel.SetData(initialTournament.tournamentSetup);
        arbiterListPanel.SetData(initialTournament.arbiterList, false);
    }

    public void OnCreateTournamentClick() {
        AudioObject.Instance.PlayButtonClick();
        TournamentSetup tournamentSetup = tournamentInfoPanel.TournamentSetup;
        // A null, empty or whitespace-only name stops creation here, before any popup opens.
        if(tournamentSetup.name == null || tournamentSetup.name.Trim().Length == 0) {
            Toast.Instance.ShowToast("Please enter the tournament name.", 2.0f, Toast.DisplayPosition.Bottom);
            return;
        }
        List<TournamentArbiter> arbiterList = arbiterListPanel.ArbiterList;
        // The popup comes from a singleton prefab on Layer2, so SetData is called every time to
        // replace the previous contents.
        TournamentCreationConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<TournamentCreationConfirmationPopup>(PopupLayer.Instance.Layer2);
        confirmationPopup.SetData(tournamentSetup, arbiterList);
        confirmationPopup.showPopup();
    }


}
