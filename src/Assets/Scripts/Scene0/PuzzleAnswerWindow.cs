/*
 * Implements the puzzle-style answer types by handing the board work to a PuzzleSolver.
 * SINGLE_BOARD_PUZZLE questions use the solver's board-view display, and their answer is a single
 * board-view string. The other types open the board for moves: series puzzles limit moves to one
 * side, and the rest set up a Puzzle whose move count comes from the longest stored variation.
 * Moves, deletions, saves and submits reach the solver through callbacks and overrides, and each
 * change leads back to validateAnswerInput.
 */
using Messages;
using System.Collections.Generic;
using UnityEngine;
using static Messages.MessageDataConstants;

public class PuzzleAnswerWindow : CourseBaseAnswerWindow
{
	[SerializeField]
	private PuzzleSolver puzzleSolver;

	private void Awake()
	{
		puzzleSolver.SetCallbacks(onSubmitClick, onSaveClick);
		puzzleSolver.SetAsPuzzleSolver();
	}

	public override void SetWindowSize()
	{
		base.SetWindowSize();
		transform.localPosition = new Vector3(0, 0);
	}

	public override void SetCourseQuestion(BaseQuestion question)
	{
		base.SetCourseQuestion(question);

		if (question.type == (int)GameConstants.QuestionType.SINGLE_BOARD_PUZZLE)
		{
			puzzleSolver.SetAsBoardOptionsDisplay(validateAnswerInput);

			puzzleSolver.SetSavedData(answerList, 2, question.fen, true);
		}
		else
		{
			Board.Instance.AlwaysDisableBoard = false;
			Board.Instance.EnableBoardAccess = true;

			if (question.type == (int)GameConstants.QuestionType.SERIES_BOARD_PUZZLE)
			{
				Board.Instance.MoveSingleSideChessmen = true;
			}
			else
			{
				int maxMoveCount = -1;
				if (answerList != null)
				{
					foreach (BasePuzzleVariation puzzleVariation in answerList)
					{
						// Counts the moves for the side to play as tokens at indices 0, 2, 4 and
						// so on. Example: "e4 e5 Nf3" has 3 tokens, so (2/2)+1 = 2, and 4 tokens
						// also give 2. An empty string gives (-1/2)+1 = 1, because integer
						// division truncates toward zero.
						int moveCount = ((puzzleVariation.moveNames.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries).Length - 1) / 2) + 1;
						if (moveCount > maxMoveCount)
						{
							maxMoveCount = moveCount;
						}
					}
				}

				// isWhiteToPlay reads the second space-separated FEN field and accepts "w" in any
				// case. moveCount is at least 1, because maxMoveCount starts at -1 and stays there
				// when answerList is null.
				Puzzle puzzle = new Puzzle()
				{
					difficulty = question.difficulty,
					result = question.puzzleResult,
					fen = question.fen,
					isWhiteToPlay = "w".Equals(question.fen.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries)[1], System.StringComparison.CurrentCultureIgnoreCase),
					moveCount = maxMoveCount > 1 ? maxMoveCount : 1
				};

				puzzleSolver.SetPuzzleQuestion(puzzle);
			}
		}

		// This is set for every question type. ValidatedDueToDelete marks the validation that
		// follows as caused by a move deletion.
		puzzleSolver.OnDeleteMovesCallback = delegate
		{
			ValidatedDueToDelete = true;
			validateAnswerInput();
		};
	}

	protected override void setSavedAnswers<T>(List<T> myAnswers)
	{
		// Single-board answers are restored from the first saved answer's moveNames, 0.1 s later
		// through CallAfterDelay. The other types pass the whole list to the solver.
		if (currentQuestion.type == (int)GameConstants.QuestionType.SINGLE_BOARD_PUZZLE)
		{
			Scene0Controller.Instance.CallAfterDelay(0.1f, () =>
			{
				puzzleSolver.SetSavedBoardViewAnswer(myAnswers[0].moveNames);
			});
		}
		else
		{
			puzzleSolver.SetSavedData<T>(myAnswers);
		}
	}

	protected override string checkForErrors()
	{
		// CHESS_TEXT_QUESTION skips these checks entirely. For series puzzles, having more player
		// variations than stored ones returns "" straight away, which also skips
		// base.checkForErrors. Otherwise, every player variation must exactly match the moveNames
		// of some stored variation.
		if (isValidAnswer && currentQuestion.type != (int)GameConstants.QuestionType.CHESS_TEXT_QUESTION)
		{
			List<BasePuzzleVariation> answerVariations = answerList;
			if (currentQuestion.type == (int)GameConstants.QuestionType.SERIES_BOARD_PUZZLE)
			{
				List<CourseAnswerVariation> currentAnswerVariationList = puzzleSolver.GetPuzzleVariations<CourseAnswerVariation>();

				if (currentAnswerVariationList != null)
				{
					if (currentAnswerVariationList.Count > answerVariations.Count)
					{
						isValidAnswer = false;
						return "";
					}
					else
					{
						foreach (CourseAnswerVariation answerVariation in currentAnswerVariationList)
						{
							bool foundAnswer = false;
							if (answerVariations != null)
							{
								foreach (BasePuzzleVariation puzzleVariation in answerVariations)
								{
									if (answerVariation.moveNames.Equals(puzzleVariation.moveNames))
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
			else
			{
				// The first stored variation is treated as the main line and skipped. The next one
				// with invalidMoveNo 0 is compared with the solver's board-view answer. Unlike the
				// other checks, this one can set isValidAnswer to true as well as false.
				bool varSkipMainLine = true;
				if (answerVariations != null)
				{
					foreach (BasePuzzleVariation puzzleVariation in answerVariations)
					{
						if (varSkipMainLine)
						{
							varSkipMainLine = false;
							continue;
						}

						if (puzzleVariation.invalidMoveNo == 0)
						{
							isValidAnswer = puzzleVariation.moveNames.Equals(puzzleSolver.GetCorrectAnswerBoardView());
							break;
						}
					}
				}
			}
		}

		return base.checkForErrors();
	}

	/// <summary>
	/// Single-board answers produce one variation holding the board-view string. The other types
	/// return the solver's full list of variations.
	/// </summary>
	protected override List<T> collectAnswer<T>()
	{
		if (currentQuestion.type == (int)GameConstants.QuestionType.SINGLE_BOARD_PUZZLE)
		{
			T variation = new T();
			variation.moveNames = puzzleSolver.GetCorrectAnswerBoardView();

			return new List<T> { variation };
		}
		else
		{
			return puzzleSolver.GetPuzzleVariations<T>();
		}
	}

	protected override T currentAnswerToValidate<T>()
	{
		if (currentQuestion.type == (int)GameConstants.QuestionType.SINGLE_BOARD_PUZZLE)
		{
			T variation = new T();
			variation.moveNames = puzzleSolver.GetCorrectAnswerBoardView();
			return variation;
		}
		else
		{
			return puzzleSolver.GetCurrentVariation<T>();
		}
	}

	/// <summary>
	/// The variation list argument is not used. Save and submit share onSubmitWithSoundOption and
	/// differ only in the submit type passed.
	/// </summary>
	private void onSaveClick(object puzzleVariationList)
	{
		onSubmitWithSoundOption(false, PuzzleVariationSubmitType.Save);
	}

	private void onSubmitClick(object puzzleVariationList)
	{
		onSubmitWithSoundOption(false, PuzzleVariationSubmitType.Submit);
	}

	protected override void onSuccessfullAnswerSubmit()
	{
		puzzleSolver.OnSuccessfullAnswerSubmit();
	}

	/// <summary>
	/// The move is recorded in the solver before validation, so the check sees the new move.
	/// </summary>
	public override void RecordMove(List<string[]> moveList)
	{
		puzzleSolver.RecordMove(moveList);
		validateAnswerInput();
	}

	public override void AutoCallRemoveLastMove()
	{
		puzzleSolver.AutoCallRemoveLastMove();
	}

	public override void AutoStopMovePlay()
	{
		puzzleSolver.StopAllOtherVariations(null);
	}

	/// <summary>
	/// Single-board questions do not pass the response on to the solver.
	/// </summary>
	public override void OnTryingCourseAnswerResponse(bool isValid)
	{
		if (currentQuestion.type != (int)GameConstants.QuestionType.SINGLE_BOARD_PUZZLE)
		{
			puzzleSolver.IsValidAnswer = isValid;
		}
	}
}
