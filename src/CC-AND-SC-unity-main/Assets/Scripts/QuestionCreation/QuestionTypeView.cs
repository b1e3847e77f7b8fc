/*
 * Shows one selectable question type: SetData stores the type, writes its name to both labels and
 * keeps a callback, and OnSelect plays a click and hands this view to that callback, whose
 * receiver can set Selected to show or hide the highlight.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Messages.MessageDataConstants;

public class QuestionTypeView : MonoBehaviour
{
    [SerializeField]
    private Text description;
    [SerializeField]
    private GameObject selectedView;
    [SerializeField]
    private Text selectedDescription;

    public CourseQuestionType QuestionType { get; private set; } = CourseQuestionType.None;
    private CommonLib.CommonUtils.GenericCallbackWithData callback;

    public void SetData(string questionTypeName, CourseQuestionType questionType, CommonLib.CommonUtils.GenericCallbackWithData selectCallback)
    {
        QuestionType = questionType;
        // Both labels share the name, so the text stays the same when the highlight shows.
        description.text = selectedDescription.text = questionTypeName;
        callback = selectCallback;
    }

    public void OnSelect()
    {
        AudioObject.Instance.PlayButtonClick();
        // Before SetData, a click only plays the sound.
        callback?.Invoke(this);
    }

    public bool Selected
    {
        get
        {
            return selectedView.activeSelf;
        }
        set
        {
            selectedView.SetActive(value);
        }
    }

    public string QuestionTypeName
    {
        get
        {
            return description.text;
        }
    }
}
