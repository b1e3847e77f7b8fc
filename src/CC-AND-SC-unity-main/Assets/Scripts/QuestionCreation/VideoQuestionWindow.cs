/*
 * Edits a video question whose only answer is a video URL. The URL is saved in the first answer's
 * moveNames and shown in the board's video holder.
 */
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class VideoQuestionWindow : BaseQuestionWindow
{
    [SerializeField]
    private InputField urlInput;

    void Awake()
    {
        ClearQuestion();
    }

    public override void SetBoard()
    {
        base.SetBoard();
        // Resets the video holder with an empty URL whenever the board is set.
        Board.Instance.SetVideoHolder("", false, false);
    }

    public override void LoadQuestionData(PGNLinkData questionData, bool setupBoard)
    {
        base.LoadQuestionData(questionData, setupBoard);

        urlInput.text = questionData.FirstAnswer.moveNames;
        // Reloads the saved video without the click sound.
        OnFetchVideoClick(false);
    }

    public void OnFetchVideoClick(bool playSound)
    {
        if (playSound)
        {
            AudioObject.Instance.PlayButtonClick();
        }

        Board.Instance.SetVideoHolder(urlInput.text, false, playSound);
    }

    public override string ValidateInputs()
    {
        string errorMsg = "";
        if (urlInput.text.Length == 0)
        {
            errorMsg = "Please enter a Video URL.";
        }

        return errorMsg;
    }

    public override void AddPGNData(PGNLinkData pgnData)
    {
        base.AddPGNData(pgnData);
        CourseAnswerVariation courseAnswer = new CourseAnswerVariation();
        courseAnswer.moveNames = urlInput.text;
        pgnData.FirstAnswer = courseAnswer;
    }

    public override void ClearQuestion()
    {
        base.ClearQuestion();
        // Clears the board's video as well as the URL text; Awake calls this, so the window starts
        // empty.
        Board.Instance.ClearVideo();
        urlInput.text = "";
    }
}
