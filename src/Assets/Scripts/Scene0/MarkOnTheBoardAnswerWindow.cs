/*
 * Implements the "mark squares on the board" answer type, where the player answers by selecting
 * board squares. SetCourseQuestion clears any earlier selection and arrows and turns on
 * square-selection mode. Each selection change stores the square and calls validateAnswerInput.
 * The checks read the board's current selection and compare it with the space-separated square
 * names in the first stored answer. Saved answers are shown again later by re-selecting their
 * squares in green.
 */
using CommonLib;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Messages;
using static Messages.MessageDataConstants;

public class MarkOnTheBoardAnswerWindow : CourseBaseAnswerWindow
{
	private Square selectedSquare;

	/// <summary>
	/// Clears the selected squares and arrows before enabling square selection, so marks from an
	/// earlier question do not carry over into this answer.
	/// </summary>
	public override void SetCourseQuestion(BaseQuestion question)
	{
		base.SetCourseQuestion(question);
		Board.Instance.SelectSquares(null);
		Board.Instance.ClearAllArrows();

		Board.Instance.IsBoardSquareSelection = true;
	}

	/// <summary>
	/// Only the first saved answer is used. Its moveNames is split on spaces, and every square gets
	/// the same "Green" mark, so both lists keep matching lengths. The selection is applied 0.2 s
	/// later through CallAfterDelay.
	/// </summary>
	protected override void setSavedAnswers<T>(List<T> myAnswers)
	{
		if (myAnswers.Count > 0)
		{
			Scene0Controller.Instance.CallAfterDelay(0.2f, delegate
			{
				string[] squareNames = myAnswers[0].moveNames.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
				List<string> markColorList = new List<string>();
				for (int i = 0, iMax = squareNames.Length; i < iMax; i++)
				{
					markColorList.Add("Green");
				}

				Board.Instance.SelectSquares(new CourseSelectedSquares() { markColorList = markColorList, squareNameList = new List<string>(squareNames) });
			});
		}
	}

	/// <summary>
	/// An empty return means there is no input error. Whether the answer is correct is carried only
	/// in isValidAnswer, which this method can clear but never set. The answer counts as correct
	/// when the counts match and every correct square appears among the marked ones, so order does
	/// not matter. Example: with the answer "e4 d5", marking d5 and then e4 gives 2 == 2, and both
	/// squares are found, so the answer stays valid.
	/// </summary>
	protected override string checkForErrors()
	{
		if (Board.Instance.GetAllSelectedSquares<CoachingSelectedSquares>().squareNameList.Count == 0)
		{
			return "Please select the answer squares.";
		}

		if (isValidAnswer)
		{
			CourseSelectedSquares markedSquares = Board.Instance.GetAllSelectedSquares<CourseSelectedSquares>();
			int length = markedSquares.squareNameList.Count;
			string[] correctAnswers = answerList[0].moveNames.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
			if (length != correctAnswers.Length)
			{
				isValidAnswer = false;
			}
			else
			{
				// GetRange over the full count gives a separate list to search, apart from the
				// board's list.
				List<string> markedSquareList = markedSquares.squareNameList.GetRange(0, markedSquares.squareNameList.Count);

				if (correctAnswers != null)
				{
					foreach (string correctSquare in correctAnswers)
					{
						bool foundAnswer = false;
						if (markedSquareList != null)
						{
							foreach (string markedSquare in markedSquareList)
							{
								if (markedSquare.Equals(correctSquare))
								{
									foundAnswer = true;
									break;
								}
							}
						}

						if (!foundAnswer)
						{
							isValidAnswer = false;
							break;
						}
					}
				}
			}
		}
		return "";
	}

	/// <summary>
	/// Joins the selected square names with single spaces, for example [e4, d5] becomes "e4 d5". It
	/// indexes entry 0, so at least one square must be selected. It also clears selectedSquare
	/// after building the result.
	/// </summary>
	protected override T currentAnswerToValidate<T>()
	{
		CourseSelectedSquares markedSquares = Board.Instance.GetAllSelectedSquares<CourseSelectedSquares>();
		int length = markedSquares.squareNameList.Count;

		string merged = markedSquares.squareNameList[0];
		for (int x = 1; x < length; x++)
		{
			merged += " " + markedSquares.squareNameList[x];
		}

		T curPuzzleVariation = new T();
		curPuzzleVariation.moveNames = merged;

		selectedSquare = null;

		return curPuzzleVariation;
	}

	/// <summary>
	/// For a wrong answer, it returns one variation holding the player's own squares. For a correct
	/// answer, it returns a copy of every stored answer variation, so the submitted data matches
	/// the stored solution.
	/// </summary>
	protected override List<T> collectAnswer<T>()
	{
		List<T> answerVariations = new List<T>();

		if (!isValidAnswer)
		{
			CourseSelectedSquares markedSquares = Board.Instance.GetAllSelectedSquares<CourseSelectedSquares>();
			int length = markedSquares.squareNameList.Count;

			string merged = markedSquares.squareNameList[0];
			for (int x = 1; x < length; x++)
			{
				merged += " " + markedSquares.squareNameList[x];
			}

			T invalidVariation = new T();
			invalidVariation.moveNames = merged.Trim();

			answerVariations.Add(invalidVariation);
		}
		else if (answerList != null)
		{
			foreach (BasePuzzleVariation puzzleVariation in answerList)
			{
				answerVariations.Add(new T()
				{
					moveNames = puzzleVariation.moveNames,
					moveNotations = puzzleVariation.moveNotations,
					invalidMoveNo = puzzleVariation.invalidMoveNo,
					variationName = puzzleVariation.variationName
				});
			}
		}

		return answerVariations;
	}

	/// <summary>
	/// Each selection change causes a full revalidation of the marked set.
	/// </summary>
	public override void OnSelectedSquareChange(Square square)
	{
		base.OnSelectedSquareChange(square);
		selectedSquare = square;
		validateAnswerInput();
	}
}
