/*
 * Implements the multiple-choice answer type, using a list of option rows built from a template
 * row. Awake sets up the first row. SetCourseQuestion clones more rows through onAddClick until
 * there is one for each stored answer, then preselects the option that matches the player's
 * earlier submission. Selecting an option goes through deselectAllOptions, which clears every row
 * and validates after a short delay. The checks and the collected answer both use the first
 * selected row.
 */
using Messages;
using System.Collections.Generic;
using UnityEngine;
using static Messages.MessageDataConstants;

public class MultipleChoiceAnswerWindow : CourseBaseAnswerWindow
{
	[SerializeField]
	private List<MultiChoiceAnswerOption> answerInput;

	/// <summary>
	/// In landscape, the list holder's pivot is centred. Row 0 is the template that onAddClick
	/// clones, so it gets index 0 and the same callbacks that every clone receives.
	/// </summary>
	private void Awake()
	{
		if (GlobalData.Instance.IsLandscape)
		{
			listHolder.pivot = new Vector2(0.5f, 0.5f);
		}

		answerInput[0].OnAddNewOption(0);
		answerInput[0].SetCallback(onAddClick, null, deselectAllOptions);
	}

	public override void SetCourseQuestion(BaseQuestion question)
	{
		base.SetCourseQuestion(question);
		// Holds the moveNames of the player's first submitted variation, or "" when nothing was
		// submitted. The source is the course question's questionItem.mySolution, or, for any
		// other question type, the CoachingTaskMessage's mySolution.
		string i = "";

		if (question is CourseQuestion)
		{
			PlayerCourse answerItem = ((CourseQuestion)question).questionItem.mySolution;
			if (answerItem != null && answerItem.submittedVariations.Count > 0)
			{
				i = answerItem.submittedVariations[0].moveNames;
			}
		}
		else
		{
			OnlineCoachingPlayer answerItem = ((CoachingTaskMessage)question).mySolution;
			if (answerItem != null && answerItem.submittedVariations.Count > 0)
			{
				i = answerItem.submittedVariations[0].moveNames;
			}
		}

		int submissionCount = answerList.Count;
		// Row x exists before it is filled, because each step after the first adds exactly one
		// row. For example, with 3 answers, row 0 is the template and rows 1 and 2 come from
		// onAddClick. Only the last row shows its add button.
		for (int x = 0; x < submissionCount; x++)
		{
			if (x > 0)
			{
				onAddClick();
			}

			answerInput[x].OptionValue = answerList[x].moveNames;
			answerInput[x].ActivateAddButton(x == submissionCount - 1);
			answerInput[x].transform.SetSiblingIndex(answerInput.Count - 1);
			answerInput[x].OptionSelected = answerList[x].moveNames.Equals(i);
		}
	}

	protected override string checkForErrors()
	{
		// It stops at the first selected row. Among the stored variations, the first one with
		// invalidMoveNo 0 is taken as the correct option, and a different text clears
		// isValidAnswer. The message is returned only when no row is selected.
		for (int i = answerInput.Count, x = 0; x < i; x++)
		{
			if (answerInput[x].OptionSelected)
			{
				if (isValidAnswer && answerList != null)
				{
					foreach (BasePuzzleVariation puzzleVariation in answerList)
					{
						if (puzzleVariation.invalidMoveNo == 0)
						{
							if (puzzleVariation.moveNames.Equals(answerInput[x].OptionValue))
							{
								break;
							}
							else
							{
								isValidAnswer = false;
								break;
							}
						}
					}
				}

				return "";
			}
		}

		return "Please select the right answer.";
	}

	/// <summary>
	/// If no row is selected, the single variation is returned with moveNames left at its default.
	/// </summary>
	protected override List<T> collectAnswer<T>()
	{
		T answerVariation = new T();

		for (int i = answerInput.Count, x = 0; x < i; x++)
		{
			if (answerInput[x].OptionSelected)
			{
				answerVariation.moveNames = answerInput[x].OptionValue;
				break;
			}
		}

		return new List<T>() { answerVariation };
	}

	/// <summary>
	/// The clone is parented under the template's parent with worldPositionStays false, so it takes
	/// the layout's local placement. Its index is the count before the add, which is also its
	/// position in answerInput.
	/// </summary>
	private void onAddClick()
	{
		MultiChoiceAnswerOption newAnswerOption = Instantiate(answerInput[0]);
		newAnswerOption.transform.SetParent(answerInput[0].transform.parent, false);
		newAnswerOption.SetCallback(onAddClick, null, deselectAllOptions);
		newAnswerOption.OnAddNewOption(answerInput.Count);
		answerInput.Add(newAnswerOption);
	}

	/// <summary>
	/// Clears every row, then calls validateAnswerInput 0.1 s later instead of at once.
	/// </summary>
	private void deselectAllOptions()
	{
		for (int i = answerInput.Count, x = 0; x < i; x++)
		{
			answerInput[x].OptionSelected = false;
		}

		Scene0Controller.Instance.CallAfterDelay(0.1f, () =>
		{
			validateAnswerInput();
		});
	}
}
