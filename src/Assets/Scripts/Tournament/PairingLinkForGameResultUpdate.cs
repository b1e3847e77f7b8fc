/*
 * A tournament pairing row that lets the user pick one new result for a board and later turns that
 * choice into a change entry. SetData fills the row through the base class and labels the win and
 * draw options from the tournament's score type. OnResultSelect stores and highlights a single
 * chosen option, and pressing the same option again clears it. SetResultChanges reads the stored
 * choice and appends an entry to the request only when it differs from the board's current status,
 * so OnResultSelect must run first for anything to be added.
 */
using Messages;
using TMPro;
using UnityEngine;

public class PairingLinkForGameResultUpdate : PairingLink
{
    [SerializeField]
    private TMP_Text whiteWinText;
    [SerializeField]
    private GameObject whiteWinSelectedBG;

    [SerializeField]
    private GameObject drawHalfIcon;
    [SerializeField]
    private GameObject drawOneIcon;
    [SerializeField]
    private GameObject drawSelectedBG;

    [SerializeField]
    private TMP_Text blackWinText;
    [SerializeField]
    private GameObject blackWinSelectedBG;

    [SerializeField]
    private GameObject blackForfeitSelectedBG;
    [SerializeField]
    private GameObject bothForfeitSelectedBG;
    [SerializeField]
    private GameObject whiteForfeitSelectedBG;

    /// <summary>
    /// The value -1 means no option is chosen; values 0 to 5 match the options handled in
    /// OnResultSelect.
    /// </summary>
    private int resultType = -1;

    public override void SetData(TournamentPairing myParent, PairingItem pairingItem,
            TournamentItem tournamentItem, TournamentInfo tournamentInfo,
            bool showRoundNo, int currentRound, System.Collections.Generic.Dictionary<string, System.DateTime> categoryRoundStartTimeList,
            bool isCurrentRound, bool isVideoWatch, bool showCategory, string searchString,
            MessageDataConstants.ArbiterCallType arbiterCallType, CommonLib.CommonUtils.GenericCallbackWithData onHistoryClickCallback)
    {
        base.SetData(myParent, pairingItem, tournamentItem, tournamentInfo, showRoundNo, currentRound,
            categoryRoundStartTimeList, isCurrentRound, isVideoWatch, showCategory, searchString, arbiterCallType,
            onHistoryClickCallback);

        // Score type 0 gives "1 - 0", 1 gives "2 - 0", and any other value gives "3 - 0"; the
        // black label mirrors this.
        whiteWinText.text = tournamentInfo.resultScoreType == 0 ? "1 - 0" :
            (tournamentInfo.resultScoreType == 1 ? "2 - 0" : "3 - 0");
        blackWinText.text = tournamentInfo.resultScoreType == 0 ? "0 - 1" :
            (tournamentInfo.resultScoreType == 1 ? "0 - 2" : "0 - 3");

        // Only one draw icon shows: the half icon for score type 0, and the one icon for every
        // other type.
        drawHalfIcon.SetActive(tournamentInfo.resultScoreType == 0);
        drawOneIcon.SetActive(tournamentInfo.resultScoreType != 0);
    }

    public void OnResultSelect(int resultType)
    {
        AudioObject.Instance.PlayButtonClick();

        // Pressing an option that is already highlighted deselects it. For example, pressing 2
        // while blackWinSelectedBG is active turns the choice into -1, which hides every
        // background.
        if ((resultType == 0 && drawSelectedBG.activeSelf) ||
            (resultType == 1 && whiteWinSelectedBG.activeSelf) ||
            (resultType == 2 && blackWinSelectedBG.activeSelf) ||
            (resultType == 3 && whiteForfeitSelectedBG.activeSelf) ||
            (resultType == 4 && blackForfeitSelectedBG.activeSelf) ||
            (resultType == 5 && bothForfeitSelectedBG.activeSelf))
        {
            // This changes the parameter only; the field takes the value on the next line.
            resultType = -1;
        }

        this.resultType = resultType;

        // At most one background stays active, and -1 or any value outside 0 to 5 hides them all.
        drawSelectedBG.SetActive(resultType == 0);
        whiteWinSelectedBG.SetActive(resultType == 1);
        blackWinSelectedBG.SetActive(resultType == 2);
        whiteForfeitSelectedBG.SetActive(resultType == 3);
        blackForfeitSelectedBG.SetActive(resultType == 4);
        bothForfeitSelectedBG.SetActive(resultType == 5);
    }

    public void SetResultChanges(Messages.ChangeTableResultRequest changeResult)
    {
        long boardId = 0;
        int gameStatus = -1;

        // The cases map the choice to a status code: 0→4, 1→2, 2→3, 3→5, 4→6 and 5→7. Each case
        // sets boardId only when the board's current status differs, so choosing draw on a board
        // already at 4 adds nothing. A choice of -1 matches no case.
        switch (resultType)
        {
            case 0:
                if (PairingData.gameStatus != 4)
                {
                    //Draw
                    boardId = PairingData.boardId;
                    gameStatus = 4;
                }
                break;
            case 1:
                if (PairingData.gameStatus != 2)
                {
                    //White Won
                    boardId = PairingData.boardId;
                    gameStatus = 2;
                }
                break;
            case 2:
                if (PairingData.gameStatus != 3)
                {
                    //Black Won
                    boardId = PairingData.boardId;
                    gameStatus = 3;
                }
                break;
            case 3:
                if (PairingData.gameStatus != 5)
                {
                    //White Forfeit
                    boardId = PairingData.boardId;
                    gameStatus = 5;
                }
                break;
            case 4:
                if (PairingData.gameStatus != 6)
                {
                    //Black Forfeit
                    boardId = PairingData.boardId;
                    gameStatus = 6;
                }
                break;
            case 5:
                if (PairingData.gameStatus != 7)
                {
                    //Both Forfeit
                    boardId = PairingData.boardId;
                    gameStatus = 7;
                }
                break;
        }

        // boardId stays 0 when there is no choice or no change. A board whose own id is not
        // positive is also skipped.
        if (boardId > 0)
        {
            ChangeTableResultData changeResultData = new ChangeTableResultData()
            {
                boardId = boardId,
                categoryId = PairingData.categoryID,
                roundNo = CurrentRound,
                tableNo = PairingData.tableNumber,
                boardNo = PairingData.boardNumber,
                gameStatus = gameStatus
            };

            // Each call appends at most one entry to the request's list.
            changeResult.dataList.Add(changeResultData);
        }

    }
}
