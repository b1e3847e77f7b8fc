/*
 * Shows a recorded line of move pairs as two notation columns, replays it on the shared Board with
 * play, pause and stop, removes the last half-move, and posts the line as a move suggestion.
 * RecordMove has to run before the other handlers, since they all read moveList; it keeps the
 * caller's list object rather than a copy. Delete and close both go through OnStopClick, which
 * rebuilds the board, and then redraw the panel through setupBoard. isResume records whether a
 * playback has started since the last stop.
 */
using System.Collections.Generic;
using Chess.Game;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Michsky.UI.ModernUIPack;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Scribe = ChessUnity.Scripts.PGNDoc.Scribe;

public class MoveRecorder : MonoBehaviour
{
    [SerializeField] private Text whiteNotationText;
    [SerializeField] private Text blackNotationText;
    [SerializeField] private Text postButtonText;
    [SerializeField] private Toggle playButton;
    [SerializeField] private Image playImage;
    [SerializeField] private Image pauseImage;
    [SerializeField] private GameObject stopButton;

    /// <summary>
    /// Each entry holds two space-separated move strings, one per column; a null second slot means
    /// that half-move has not been played yet.
    /// </summary>
    List<string[]> moveList;
    private bool isResume;
    /// <summary>
    /// Empty means not yet captured; it is taken once from the board, and every later replay starts
    /// from that position.
    /// </summary>
    private string variationInitialFen = "";

    private void Start()
    {
        if (GameTableController.Instance.IsPuzzleView)
        {
            postButtonText.text = "Post Variation";
        }
    }

    public void RecordMove(List<string[]> recordList)
    {
        if (variationInitialFen.Equals(""))
        {
            variationInitialFen = Board.Instance.InitialFEN;
        }
        gameObject.SetActive(true);

        if (GameBottomBar.Instance != null)
        {
            GameBottomBar.Instance.CloseBar(true);
        }

        moveList = recordList;
        // Index 1 of the notation lists feeds the text columns, while index 0 holds the moves that
        // are handed to the board for replay.
        ViewUtils.SetWhiteAndBlackMoves(Utilities.GetMoveNameNotations(moveList)[1], whiteNotationText, blackNotationText);
    }

    public void OnPlayClick(bool play)
    {
        playImage.gameObject.SetActive(!play);
        pauseImage.gameObject.SetActive(play);
        stopButton.SetActive(play);

        if (play)
        {
            // A playback already started and not stopped, so play continues it instead of
            // restarting from the initial FEN.
            if (isResume)
            {
                Board.Instance.ResumeMoveList();
            }
            else
            {
                // The columns are cleared so the callback can refill them one move at a time as
                // playback advances.
                whiteNotationText.text = "";
                blackNotationText.text = "";
                List<List<string>> nameNotationList = Utilities.GetMoveNameNotations(moveList);
                Board.Instance.PlayMoveList(variationInitialFen, nameNotationList[0], nameNotationList[1], (whiteNotation, blackNotation) =>
                {
                    whiteNotationText.text += whiteNotation;
                    blackNotationText.text += blackNotation;
                });
                
                isResume = true;
            }
        }
        else
        {
            Board.Instance.PauseMoveList();
        }
    }

    public void OnStopClick()
    {
        // The play icon is showing and nothing has started since the last stop, so there is
        // nothing to reset.
        if (playImage.gameObject.activeSelf && !isResume)
        {
            return;
        }
        // Passing true finishes running tweens before killing them, so pieces reach their targets
        // before the board is rebuilt.
        DOTween.KillAll(true);
        isResume = false;
        playButton.isOn = false;
        OnPlayClick(false);
        List<List<string>> nameNotationList = Utilities.GetMoveNameNotations(moveList);
        ViewUtils.SetWhiteAndBlackMoves(nameNotationList[1], whiteNotationText, blackNotationText);

        Board.Instance.StopMoveList();
        // nameNotationList was built before this clear, so the moves can still be requested again
        // below on a freshly set-up board.
        moveList.Clear();
        Board.Instance.setupBoard(new string[] { }, true, true);
        Board.Instance.IsRecording = true;

        List<string> reg = nameNotationList[0];

        var count = reg.Count;
        for (int i = 0; i < count; i++)
        {
            // The third argument is true only for the final move.
            Board.Instance.makeMovePawnRequest(reg[i], false, i == count - 1, true);
        }
    }

    public void OnDeleteClick()
    {
        OnStopClick();
        
        var moveListCount = moveList.Count;
        string[] lastMove = moveList[moveListCount - 1];
        string[] split = new string[] { };

        // If the last pair has a second move, only that move is removed. If the first slot is
        // "...", the whole pair goes; otherwise the board is set up from the first slot's fields.
        if (lastMove[1] != null)
        {
            lastMove[1] = null;

            // remove this item entirely from movelist if it's a standalone black move
            if ("...".Equals(lastMove[0]))
            {
                moveList.RemoveAt(moveListCount - 1);
            }
            else
            {
                split = lastMove[0].Split(' ');
            }
        }
        else
        {
            // Otherwise the whole pair is dropped, and the board comes from the previous pair's
            // second move. With one pair, split stays empty.
            if (moveListCount > 1)
            {
                split = moveList[moveListCount - 2][1].Split(' ');
            }

            moveList.RemoveAt(moveListCount - 1);
        }

        setupBoard(split);
    }

    public void OnCloseClick()
    {
        if (gameObject.activeSelf)
        {
            OnStopClick();
            moveList.Clear();

            setupBoard(new string[] { });
        }
    }
    
    private void setupBoard(string[] newBoard)
    {
        Board.Instance.setupBoard(newBoard, true, true);
        // RecordMove turns the panel on again, so an empty list has to hide it afterwards.
        RecordMove(moveList);

        if (moveList.Count <= 0)
        {
            gameObject.SetActive(false);
        }
    }
    
    

    public void OnPostClick()
    {
        string mirroredMoveNotations = "";
        string moveNotations = "";
        var count = moveList.Count;

        for (int i = 0; i < count; i++)
        {
            // A leading "..." placeholder adds nothing. Field 7 of each move goes to the mirrored
            // string and field 6 to the normal one.
            if (i == 0 && "...".Equals(moveList[0][0]))
            {

            }
            else
            {
                string[] moveItem = moveList[i][0].Split(' ');
                mirroredMoveNotations = mirroredMoveNotations + moveItem[7] + " ";
                moveNotations = moveNotations + moveItem[6] + " ";
            }

            
            // For example, with two pairs whose last second slot is null, i=0 adds two moves and
            // i=1 adds one, because both parts of the condition fail.
            if (i < count - 1 || moveList[i][1] != null)
            {
                string[] moveItem = moveList[i][1].Split(' ');
                mirroredMoveNotations = mirroredMoveNotations + moveItem[7] + " ";
                moveNotations = moveNotations + moveItem[6] + " ";
            }
        }

        // get rid of the last " "
        if (mirroredMoveNotations.Length > 0)
        {
            mirroredMoveNotations = mirroredMoveNotations.Substring(0, mirroredMoveNotations.Length - 1);
        }

        if (moveNotations.Length > 0)
        {
            moveNotations = moveNotations.Substring(0, moveNotations.Length - 1);
        }

        bool isWhitePosted = "w".Equals(Board.Instance.NextMoveColor);
        int moveCount = Board.Instance.MoveCount;

        string pgn = Scribe.WriteFromLogs(Board.Instance.LogsContainer);
        Debuggy.Log(pgn);
        string fen = Board.Instance.GetRecordFEN();
        GameTableController.Instance.SendMoveSuggestion(0, mirroredMoveNotations, moveNotations, moveCount, isWhitePosted, pgn, fen, CRM.UserInfo.userID);
        // Closing after sending clears the shared list and hides the panel.
        OnCloseClick();
        MasterAudio.PlaySound("Move MSG");
    }
}
