/*
 * Implements the notation-writing answer type. The player builds space-separated notation tokens
 * by pressing piece, file, rank and symbol buttons. Each button press appends its text to the
 * NotationAnswerHolder and revalidates. The checks compare the list of tokens with the first
 * stored answer, ignoring order. Saved answers are restored by splitting them back into tokens,
 * with the last token left editable.
 */
using System.Collections.Generic;
using UnityEngine;

using Messages;

public class WriteBoardNotationAnswerWindow : CourseBaseAnswerWindow
{
	[SerializeField]
	private NotationButtonHolder piecesButtonHolder;
	[SerializeField]
	private NotationButtonHolder filesButtonHolder;
	[SerializeField]
	private NotationButtonHolder ranksButtonHolder;
	[SerializeField]
	private NotationButtonHolder symbolsButtonHolder;
	[SerializeField]
	private NotationAnswerHolder notationAnswerHolder;

	/// <summary>
	/// Editing a token revalidates the answer. Adding or deleting a token calls
	/// InactivateAndActivate instead. All four button groups share onButtonSelect, so any button
	/// simply appends its own text.
	/// </summary>
	private void Awake()
	{
		notationAnswerHolder.EditCallback = validateAnswerInput;

		notationAnswerHolder.AnswerAddDeleteCallback = () =>
		{
			InactivateAndActivate();
		};

		string[] onlyPieces = { "R", "N", "B", "Q", "K" };
		string[] specialSymbols = { "O", "-", "+", "=", "#", "x" };

		piecesButtonHolder.SetNotationList(onlyPieces, onButtonSelect, false);
		filesButtonHolder.SetNotationList(GameConstants.COLUMN_NAMES, onButtonSelect, false);
		ranksButtonHolder.SetNotationList(GameConstants.ROW_NAMES, onButtonSelect, false);
		symbolsButtonHolder.SetNotationList(specialSymbols, onButtonSelect, false);
	}

	public override void SetWindowSize()
	{
		base.SetWindowSize();
		InactivateAndActivate();
	}

	protected override void setSavedAnswers<T>(List<T> myAnswers)
	{
		if (myAnswers.Count > 0)
		{
			notationAnswerHolder.AddAnswerList(new List<string>(myAnswers[0].moveNames.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries)));
			notationAnswerHolder.MakeLastEditable();
		}
	}

	private void onButtonSelect(object notationText)
	{
		// Concatenating with "" turns the object argument into a string, and a null argument
		// becomes "".
		notationAnswerHolder.AppendAnswer(notationText + "");
		validateAnswerInput();
	}

	/// <summary>
	/// An empty return means there is no input error, and correctness is carried only by clearing
	/// isValidAnswer. The counts must match, and every correct token must appear among the entered
	/// tokens. Example: the answer "Nf3 O-O" entered as "O-O Nf3" stays valid.
	/// </summary>
	protected override string checkForErrors()
	{
		if (notationAnswerHolder.AnswerList.Count == 0)
		{
			return "Please Add Notation Answers";
		}

		if (isValidAnswer)
		{
			string[] correctAnswers = answerList[0].moveNames.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
			if (notationAnswerHolder.AnswerList.Count != correctAnswers.Length)
			{
				isValidAnswer = false;
			}
			else
			{
				List<string> markedSquareList = notationAnswerHolder.AnswerList.GetRange(0, notationAnswerHolder.AnswerList.Count);

				if (correctAnswers != null)
				{
					foreach (string correctAnswer in correctAnswers)
					{
						bool foundAnswer = false;
						if (markedSquareList != null)
						{
							foreach (string markedSquare in markedSquareList)
							{
								if (markedSquare.Equals(correctAnswer))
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
	/// Joins the tokens with single spaces and indexes token 0, so at least one token must exist.
	/// </summary>
	protected override T currentAnswerToValidate<T>()
	{
		List<string> markedSquareList = notationAnswerHolder.AnswerList;
		int length = markedSquareList.Count;

		string merged = markedSquareList[0];
		for (int x = 1; x < length; x++)
		{
			merged += " " + markedSquareList[x];
		}

		T curPuzzleVariation = new T();
		curPuzzleVariation.moveNames = merged;

		return curPuzzleVariation;
	}

	/// <summary>
	/// A wrong answer returns the player's own tokens as one variation. A correct answer returns
	/// copies of all the stored variations.
	/// </summary>
	protected override List<T> collectAnswer<T>()
	{
		List<T> answerVariations = new List<T>();

		if (!isValidAnswer)
		{
			List<string> markedSquareList = notationAnswerHolder.AnswerList;
			int length = markedSquareList.Count;

			string merged = markedSquareList[0];
			for (int x = 1; x < length; x++)
			{
				merged += " " + markedSquareList[x];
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
}
