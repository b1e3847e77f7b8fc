/*
 * Popup for editing one tournament setup. SetData loads the setup into the edit panel. Update
 * sends whatever the panel holds as an update message. Delete first opens a confirmation popup on
 * a second layer, and only its callback sends the delete request for the setup's tID.
 */
using CommonLib;
using Messages;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TournamentSetupEditPopup : BasePopup
{
    [SerializeField]
    TournamentInfoEditPanel editPanel;
    [SerializeField]
    GameObject deleteTournamentButton;
    [SerializeField]
    RectTransform updateTournamentButton;

    public void SetData(TournamentSetup tournamentSetup)
    {
        editPanel.SetData(tournamentSetup);
    }

    public void OnUpdateTournamentClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // The setup is read from the edit panel at click time rather than kept in this popup.
        MessageHandler.Instance.SendMessage(new UpdateTournamentSetup() { setup = editPanel.TournamentSetup });
    }

    public void OnDeleteTournamentClick()
    {
        AudioObject.Instance.PlayButtonClick();
        ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
        confirmationPopup.SetMessage("Delete Tournament?", "Are you sure you want to delete the tournament '" + editPanel.TournamentSetup.name + "'?\nYou will lose all the data of the tournament.");
        confirmationPopup.SetPopupHeight(500);
        confirmationPopup.SetCallback(() =>
        {
            // The tID is read when the callback runs, not when the confirmation popup opens.
            MessageHandler.Instance.SendMessage(new DeleteTournamentRequest() { tID = editPanel.TournamentSetup.tID });
        },
        confirmationPopup.hidePopup);
        confirmationPopup.showPopup();
    }
}
