/*
 * Shows the first answer variation's moveNames through the board's video holder, with a single
 * full-screen background and the elapsed time hidden.
 */
using Messages;

public class VideoAnswerWindow : CourseBaseAnswerWindow
{
	public override void SetCourseQuestion(BaseQuestion question)
	{
		base.SetCourseQuestion(question);

		GameTableController.Instance.SetSingleFullScreenBG();
		Board.Instance.HideTimeElapsed();
		Board.Instance.SetVideoHolder(answerList[0].moveNames, true);
	}
}
