/*
 * Implements the relative-value answer type, with two text fields holding White's value and
 * Black's value. The values are stored in moveNames and moveNotations of the first variation. The
 * manualInputChange flag stops OnAnswerInput from validating while the code itself changes the
 * fields.
 */
using Messages;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RelativeValueAnswerWindow : CourseBaseAnswerWindow
{
	[SerializeField]
	private InputField whiteValue;
	[SerializeField]
	private InputField blackValue;

	private bool manualInputChange;

	/// <summary>
	/// The flag is set around the clears, so OnAnswerInput ignores them and does not validate.
	/// </summary>
	private void Awake()
	{
		manualInputChange = true;

		whiteValue.text = "";
		blackValue.text = "";

		manualInputChange = false;
	}

	protected override void setSavedAnswers<T>(List<T> myAnswers)
	{
		if (myAnswers.Count > 0)
		{
			whiteValue.text = myAnswers[0].moveNames;
			blackValue.text = myAnswers[0].moveNotations;
		}
	}

	public void OnAnswerInput()
	{
		if (!manualInputChange) { validateAnswerInput(); }
	}

	/// <summary>
	/// The checks run in order: White empty, then Black empty, then exact string comparison with
	/// the first stored answer. For example, "3" and "3.0" count as different. A wrong value here
	/// gives a message rather than a cleared isValidAnswer.
	/// </summary>
	protected override string checkForErrors()
	{
		if (whiteValue.text.Length == 0)
		{
			return "Please enter White's Value.";
		}

		if (blackValue.text.Length == 0)
		{
			return "Please enter Black's Value.";
		}

		if (isValidAnswer)
		{
			if (!whiteValue.text.Equals(answerList[0].moveNames))
			{
				return "Invalid White's Value.\n\nTry Again!!";
			}
			else if (!blackValue.text.Equals(answerList[0].moveNotations))
			{
				return "Invalid Black's Value.\n\nTry Again!!";
			}
		}

		return "";
	}

	/// <summary>
	/// Returns null when both fields are empty. One filled field is enough to produce a variation.
	/// </summary>
	protected override List<T> collectAnswer<T>()
	{
		if (whiteValue.text.Length > 0 || blackValue.text.Length > 0)
		{
			return new List<T>()
			{
				new T()
				{
					moveNames = whiteValue.text,
					moveNotations = blackValue.text
				}
			};
		}

		return null;
	}
}
