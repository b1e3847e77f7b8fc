/*
 * Edits the current tournament's arbiter list on copies, then on save writes the result to the
 * tournament item and sends it to the server as a SetArbiterList message.
 */
using System.Collections.Generic;
using UnityEngine;
using Messages;
using CommonLib;

public class ArbiterListEditPopup : BasePopup
{
    [SerializeField]
    ArbiterListEditPanel arbiterListPanel;

    public void SetData(List<TournamentArbiter> arbiterList)
    {
        List<TournamentArbiter> updatedList = new List<TournamentArbiter>();
        foreach(TournamentArbiter arbiter in arbiterList)
        {
            // Each arbiter is copied through a JSON round trip, so panel edits do not reach the
            // caller's objects unless Save is pressed.
            updatedList.Add(SocketMessageParser.GetMessage<TournamentArbiter>(arbiter.toJSON()));
        }
        arbiterListPanel.SetData(updatedList, true);
    }

    public void OnSaveButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // The local tournament item is updated before the message is sent, so local views read the
        // new list right away.
        BaseController.Instance.GetTournamentItem().arbiters = arbiterListPanel.ArbiterList;

        MessageHandler.Instance.SendMessage(new SetArbiterList()
        {
            tID = BaseController.Instance.TournamentID,
            arbiterList = arbiterListPanel.ArbiterList
        }, true, 1.0f);

        hidePopup();
    }
}
