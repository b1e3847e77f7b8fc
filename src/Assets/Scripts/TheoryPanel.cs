/*
 * Shows one theory question's title and text, with previous and next buttons. SetData stores the
 * navigation callbacks and shows each button only when its callback is given. The button clicks
 * play the click sound and run the stored callbacks, so paging is done entirely by the caller.
 */
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class TheoryPanel : MonoBehaviour
{
    [SerializeField] private Text titleText;
    [SerializeField] private Text theoryText;
    [SerializeField] private GameObject prevButton, nextButton;

    private CommonUtils.GenericCallback prevClickCallback, nextClickCallback;

    public void SetData(CourseQuestion courseQuestion, CommonUtils.GenericCallback prevClickCallback, CommonUtils.GenericCallback nextClickCallback)
    {
        this.prevClickCallback = prevClickCallback;
        this.nextClickCallback = nextClickCallback;
        titleText.text = courseQuestion.title;
        // The theory text is the first answer's moveNames; a null or empty answer list gives empty
        // text.
        theoryText.text = courseQuestion.answerList != null && courseQuestion.answerList.Count > 0 ? courseQuestion.answerList[0].moveNames : "";
        // A null callback hides its button, so the first or last question simply passes null.
        prevButton.SetActive(prevClickCallback != null);
        nextButton.SetActive(nextClickCallback != null);
    }

    public void OnPrevClick()
    {
        AudioObject.Instance.PlayButtonClick();
        prevClickCallback?.Invoke();
    }

    public void OnNextClick()
    {
        AudioObject.Instance.PlayButtonClick();
        nextClickCallback?.Invoke();
    }
}
