/*
 * Shows theory text from the first answer variation's moveNames. When that variation's
 * invalidMoveNo is positive, the window takes a large full-screen layout, the board is hidden and
 * the question title appears as a header. After a short delay, the text area's top is moved down
 * by the header's height.
 */
using TMPro;
using CommonLib;
using UnityEngine;
using UnityEngine.UI;

public class TheoryAnswerWindow : CourseBaseAnswerWindow
{
	[SerializeField]
	private Text headerText;
	[SerializeField]
	private TextMeshProUGUI theoryText;
	[SerializeField]
	private RectTransform textHolderTransform;

	public override void SetCourseQuestion(Messages.BaseQuestion question)
	{
		base.SetCourseQuestion(question);
		headerText.text = "";

		Board.Instance.HideTimeElapsed();

		theoryText.text = answerList[0].moveNames;

		SetWindowSize();
	}

	public override void SetWindowSize()
	{
		base.SetWindowSize();

		// A positive invalidMoveNo on the first variation chooses the full-screen layout. The
		// width is 80% of the screen in landscape or 95% in portrait, and the height is 90%. In
		// portrait, the window's y position is BOTTOM_END plus 0.52 of that height.
		if (answerList != null && answerList[0].invalidMoveNo > 0)
		{
			Board.Instance.gameObject.SetActive(false);

			GameTableController.Instance.SetSingleFullScreenBG();

			float width = GameConstants.TOTAL_SCREEN_WIDTH * (GlobalData.Instance.IsLandscape ? 0.8f : 0.95f);
			float height = GameConstants.TOTAL_SCREEN_HEIGHT * 0.9f;
			((RectTransform)transform).sizeDelta = new Vector2(width, height);

			float yPos = GlobalData.Instance.IsLandscape ? 0 : GameConstants.BOTTOM_END + height * 0.52f;
			transform.localPosition = new Vector3(0, yPos, 0);

			ViewUtils.SetPosition(AnswerWindowHolder.transform, 0, 0);

			headerText.text = currentQuestion.title;
		}

		// The header height is read after a 0.1 s delay. Example: a preferredHeight of 36.7 gives
		// (int)36 + 10 = 46, so offsetMax.y becomes -46. An empty header gives 0.
		Scene0Controller.Instance.CallAfterDelay(0.1f, () =>
		{
			int header_height = 0;
			if (headerText.text.Length > 0)
			{
				header_height = (int)headerText.preferredHeight + 10;
			}

			textHolderTransform.offsetMax = new Vector2(textHolderTransform.offsetMax.x, -header_height);
		});
	}
}
