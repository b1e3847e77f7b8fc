/*
 * Shows a freely editable board next to a FEN text field and keeps them in step both ways. Moving
 * pieces rewrites the field, and pasted text resets the board. Save passes the field's text to the
 * caller's callback and closes.
 */
using UnityEngine;
using System;
using CommonLib;
using TMPro;

public class CustomInitialBoardPopup : BasePopup {

    [SerializeField]
    private Board board;
    [SerializeField]
    private TMP_InputField fenInput;

    private CommonUtils.GenericCallbackWithData saveClickCallback;

    public void SetFen(string fen, CommonUtils.GenericCallbackWithData selectCallback) {
        setFenInput(fen);
        this.saveClickCallback = selectCallback;
        // Board setup waits until the board reports it is ready. After that, every free move
        // writes the new FEN back to the field.
        board.OnBoardReadyCallback = () => {
            board.HideBothTimers();
            board.SetupInitialBoard(fen);
            board.FreeMovement = true;
            board.FreeMovementBoardChangeCallback = () => {
                setFenInput(board.GetCurrentBoardFENString());
            };
        };
    }

    /// <summary>
    /// Keeps the first six space-separated FEN fields, joined by single spaces, and expects at
    /// least six to be present.
    /// </summary>
    private void setFenInput(string fen) {
        string[] fenList = fen.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
        fen = "";
        for(int i = 0; i <= 5; i++) {
            fen += fenList[i] + " ";
        }
        fenInput.text = fen.Trim();
    }

    public void OnFenPasteEnd() {
        string result = board.SetupInitialBoard(fenInput.text);
        // A non-empty result is shown as an error message, and the field falls back to the board's
        // current position.
        if (result.Length > 0) {
            Toast.Instance.ShowToast(result, 5.0f, Toast.DisplayPosition.Bottom);
            setFenInput(board.GetCurrentBoardFENString());
        }
    }

    public void OnSaveClicked() {
        AudioObject.Instance.PlayButtonClick();
        saveClickCallback?.Invoke(fenInput.text);
        hidePopup();
    }
}
