/*
 * Identify-chessmen answers are chosen from three button groups: piece name, letter and value. The
 * chosen options are stored in a variation's moveNames, moveNotations and variationName fields.
 * Every selection schedules a validation, and Submit compares all three choices with the first
 * correct answer. A wrong choice does not return an error string: it only clears isValidAnswer,
 * which makes the base show its wrong-answer popup. The pawn has no letter button, so a pawn
 * answer ("P") requires no letter selection.
 */
using UnityEngine;
using System.Collections.Generic;
using Messages;
using CommonLib;

public class IdentifyChessmenAnswerWindow : CourseBaseAnswerWindow {

	[SerializeField]
	NotationButtonHolder pieceNameListHolder;
	[SerializeField]
	NotationButtonHolder pieceRepresentationListHolder;
	[SerializeField]
	NotationButtonHolder pieceValueListHolder;

	void Awake(){
		// The name list has six pieces, while the letter list has only five because there is no
		// pawn letter.
		string[] pieceList = { "Rook", "Knight", "Bishop", "Queen", "King", "Pawn" };
		string[] pieceRepList = { "R", "N", "B", "Q", "K" };
		string[] pieceValueList = { GameConstants.PIECE_VALUE ["K"].ToString (), GameConstants.PIECE_VALUE ["P"].ToString (), GameConstants.PIECE_VALUE ["B"].ToString (), GameConstants.PIECE_VALUE ["R"].ToString (), GameConstants.PIECE_VALUE ["Q"].ToString () };
		pieceNameListHolder.SetNotationList (pieceList, onOptionSelect,true);
		pieceRepresentationListHolder.SetNotationList (pieceRepList, onOptionSelect,true);
		pieceValueListHolder.SetNotationList (pieceValueList, onOptionSelect,true);
		InactivateAndActivate (0.01f);
	}

	protected override void setSavedAnswers<T>(List<T> myAnswers)
	{
		if (myAnswers.Count > 0) {
			//preselect saved information
			pieceNameListHolder.SelectButtons (new List<string> (){ myAnswers [0].moveNames });
			pieceValueListHolder.SelectButtons (new List<string> (){ myAnswers [0].variationName });//variation name is value here
			pieceRepresentationListHolder.SelectButtons (new List<string> (){ myAnswers [0].moveNotations });

		}
	}

	void onOptionSelect(object selectedText){
		Scene0Controller.Instance.CallAfterDelay (0.1f, delegate {
			validateAnswerInput ();
		});
	}

	protected override string checkForErrors(){
		List<string> pieceSelectList = pieceNameListHolder.SelectedButtonList;
		List<string> pieceValue = pieceValueListHolder.SelectedButtonList;
		List<string> pieceRepresentation = pieceRepresentationListHolder.SelectedButtonList;

		if (pieceSelectList.Count == 0) {
			return "Please select the Chessmen Name.";
		}
		if (pieceValue.Count == 0) {
			return "Please select the Chessmen Value.";
		}

		// The first correct answer is required, so an empty answerList throws here.
		BasePuzzleVariation originalAnswer = answerList [0];
        // A letter is required only when the correct notation is non-empty and not "P", ignoring
        // case. For a pawn, selecting any letter makes the answer wrong.
        bool showPieceRepresentation = originalAnswer.moveNotations != null && originalAnswer.moveNotations.Length > 0 && !originalAnswer.moveNotations.Equals("P", System.StringComparison.OrdinalIgnoreCase);
		if (showPieceRepresentation && pieceRepresentation.Count == 0) {
			return "Please select the Chessmen Representation.";
		}
		if (!showPieceRepresentation && pieceRepresentation.Count > 0) {
            isValidAnswer = false; 
        }
        
		// Example: the correct answer is Knight with letter N. The player selects Knight and N but
		// the wrong value, so isValidAnswer becomes false and "" is returned, which leads to the
		// wrong-answer popup.
		if(isValidAnswer){
            //validate the answer
            if (!(originalAnswer.moveNames.Equals(pieceSelectList[0]) && 
                (!showPieceRepresentation || originalAnswer.moveNotations.Equals(pieceRepresentation[0])) &&
                originalAnswer.variationName.Equals(pieceValue[0])))
            {
                isValidAnswer = false;
            }
        }
        
		return "";
	}

	protected override List<T> collectAnswer<T>() { 
		List<string> pieceSelectList = pieceNameListHolder.SelectedButtonList;
		List<string> pieceRepresentationList = pieceRepresentationListHolder.SelectedButtonList;
		List<string> pieceValuelist = pieceValueListHolder.SelectedButtonList;

		// Returns null when nothing is selected in any group, so validation sends no request.
		if ((pieceRepresentationList.Count + pieceSelectList.Count + pieceValuelist.Count) > 0) {
			T ans = new T {
                moveNotations = pieceRepresentationList.Count > 0 ? pieceRepresentationList[0] : (answerList[0].moveNotations.Equals("P") ? "P" : ""),
				moveNames = pieceSelectList.Count > 0 ? pieceSelectList [0] : "",
				variationName = pieceValuelist.Count > 0 ? pieceValuelist [0] : ""
            };
            return new List<T> (){ ans };
		}
        
        return null;
    }

    public override void SetCourseQuestion (BaseQuestion question)
    {
        // The base call fills answerList and preselects saved choices before the correct notation
        // is passed to the board.
        base.SetCourseQuestion (question);
		Board.Instance.SetIdentifyChessmen (answerList[0].moveNotations);
    }
}
