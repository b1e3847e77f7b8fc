/*
 * Implements the yes/no answer type as two mutually exclusive check marks. OnOptionSelect shows
 * one mark and validates. The checks compare the selection with the first stored variation that
 * has invalidMoveNo 0, and the answer is collected as "Y" or "N".
 */
using System.Collections.Generic;
using UnityEngine;

using Messages;
using static Messages.MessageDataConstants;

public class YesNoAnswerWindow : CourseBaseAnswerWindow
{
	[SerializeField]
	private GameObject noRightMark;
	[SerializeField]
	private GameObject yesRightMark;

	private void Awake()
	{
		noRightMark.SetActive(false);
		yesRightMark.SetActive(false);
	}

	/// <summary>
	/// Clicking the option that is already selected returns after the click sound, without
	/// revalidating. Otherwise exactly one mark ends up active.
	/// </summary>
	public void OnOptionSelect(bool yesClick)
	{
		AudioObject.Instance.PlayButtonClick();

		if ((yesRightMark.activeSelf && yesClick) || (noRightMark.activeSelf && !yesClick)) { return; }

		yesRightMark.SetActive(yesClick);
		noRightMark.SetActive(!yesClick);

		validateAnswerInput();
	}

	protected override void setSavedAnswers<T>(List<T> myAnswers)
	{
		if (myAnswers.Count > 0)
		{
			// The match with "Y" ignores case, so any other value, including "N", restores the No
			// mark.
			bool yesClicked = "Y".Equals(myAnswers[0].moveNames, System.StringComparison.OrdinalIgnoreCase);
			yesRightMark.SetActive(yesClicked);
			noRightMark.SetActive(!yesClicked);
		}
	}

	/// <summary>
	/// The first variation with invalidMoveNo 0 decides the correct option. Its moveNames is
	/// compared with "Y" with case counting, and any other value means No is correct.
	/// </summary>
	protected override string checkForErrors()
	{
		if (!yesRightMark.activeSelf && !noRightMark.activeSelf)
		{
			return "Please select an Answer.";
		}

		if (isValidAnswer && answerList != null)
		{
			foreach (BasePuzzleVariation puzzleVariation in answerList)
			{
				if (puzzleVariation.invalidMoveNo == 0)
				{
					if ((puzzleVariation.moveNames.Equals("Y") && noRightMark.activeSelf) || (!puzzleVariation.moveNames.Equals("Y") && yesRightMark.activeSelf))
					{
						isValidAnswer = false;
					}
					break;
				}
			}
		}

		return "";
	}

	/// <summary>
	/// Returns "N" whenever the Yes mark is off, even when neither option is selected.
	/// </summary>
	protected override List<T> collectAnswer<T>()
	{
		return new List<T>()
		{
			new T()
			{
				moveNames = yesRightMark.activeSelf ? "Y" : "N"
			}
		};
	}
}
