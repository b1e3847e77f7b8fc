/*
 * Lets the user choose a course question type and a puzzle difficulty, with the option lists taken
 * from the stored ABFeatures message. Awake builds one QuestionTypeView per entry by cloning the
 * template and sizes the popup to the number of types. In online coaching it also hides Theory,
 * Video and the difficulty picker. SetSelected preloads the selection and a callback, OnClickSave
 * invokes that callback and then hides the popup, and the choice is read back through the Selected
 * properties.
 */
using CommonLib;
using Messages;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CourseQuestionTypePopup : BasePopup
{
    [SerializeField]
    QuestionTypeView qTypeView;

    [SerializeField]
    private SnapScroller difficultyScroller;

    [SerializeField]
    private GameObject scrollHolder;

    [SerializeField]
    private TextMeshProUGUI difficultyHeader;

    [SerializeField]
    private RectTransform fullScrollPanel;

    [SerializeField]
    private SnapScroller timeScroller;

    [SerializeField]
    private GameObject timeScrollHolder;

    public string SelectedDifficulty { get; private set; } = "";
    public Messages.CourseQuestion CourseQuestion { get; private set; }

    private const int INCREMENT = 70;
    private const int BASE_HEIGHT_ONLINE_COACHING = 190;
    private const int BASE_HEIGHT_NON_ONLINE_COACHING = 390;
    private const int Q_TYPE_VIEW_TOP_ONLINE_COACHING = -85;
    private const int Q_TYPE_VIEW_TOP_NON_ONLINE_COACHING = -285;
    private QuestionTypeView selectedQuestionView;
    CommonUtils.GenericCallback selectCallback;
    protected override void Awake()
    {
        var feature = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();

        // Only the chosen label is kept; its index is ignored.
        difficultyScroller.SetData(feature.puzzleDifficultyLevel, (string selectedItem, int selectedIndex) =>
        {
            SelectedDifficulty = selectedItem;
        }, null, 200f);

        // The template is the Theory entry, and each clone gets its list index cast to
        // CourseQuestionType, so the feature list order must follow the enum values.
        qTypeView.SetData(feature.courseQuestionType[0], MessageDataConstants.CourseQuestionType.Theory, onQuestionTypeSelect);
        selectedQuestionView = qTypeView;

        var count = feature.courseQuestionType.Count;
        for (int i = 1; i < count; i++)
        {
            var newQType = Instantiate(qTypeView);
            newQType.transform.SetParent(qTypeView.transform.parent, false);
            newQType.SetData(feature.courseQuestionType[i], (MessageDataConstants.CourseQuestionType)i, onQuestionTypeSelect);
        }

        if (BaseController.Instance is GameTableController && GameTableController.Instance.IsOnlineCoaching)
        {
            // count is reduced by two both to bound the hiding loop and to size the popup for the
            // types left visible.
            count -= 2; //remove Theory and Video
            for (int i = 0; i < count; i++)
            {
                var child = qTypeView.transform.parent.GetChild(i).GetComponent<QuestionTypeView>();

                if (child.QuestionType == MessageDataConstants.CourseQuestionType.Theory ||
                    child.QuestionType == MessageDataConstants.CourseQuestionType.Video)
                    child.gameObject.SetActive(false);
            }
        }

        var onlineCoach = BaseController.Instance is GameTableController && GameTableController.Instance.IsOnlineCoaching;
        // Height is a base plus 70 per type, capped at 1260. Outside online coaching, 6 types give
        // 390 + 420 = 810, while 13 types give 1300 and are capped.
        var scrollerHeight = (onlineCoach ? BASE_HEIGHT_ONLINE_COACHING : BASE_HEIGHT_NON_ONLINE_COACHING) + count * INCREMENT;
        scrollerHeight = scrollerHeight > 1260 ? 1260 : scrollerHeight;
        popupSize.y = scrollerHeight;

        timeScrollHolder.SetActive(false);

        // Online coaching has no difficulty picker, so the question-type panel's top moves up from
        // -285 to -85.
        scrollHolder.SetActive(!onlineCoach);
        difficultyHeader.gameObject.SetActive(!onlineCoach);

        fullScrollPanel.offsetMax = new Vector2(fullScrollPanel.offsetMax.x, onlineCoach ? Q_TYPE_VIEW_TOP_ONLINE_COACHING : Q_TYPE_VIEW_TOP_NON_ONLINE_COACHING);

        // base.Awake runs only after popupSize and the panels have been set.
        base.Awake();
    }

    /// <summary>
    /// Marks the view whose QuestionTypeName equals selectedQuestion and clears the rest;
    /// selectedQuestion must be non-null. With no match, the earlier selection stays in
    /// selectedQuestionView but is no longer shown as selected.
    /// </summary>
    public void SetSelected(string selectedQuestion, string selectedDifficulty, CommonUtils.GenericCallback selectCallback)
    {
        this.selectCallback = selectCallback;
        SelectedDifficulty = selectedDifficulty;
        difficultyScroller.SelectValue(selectedDifficulty);

        var parent = qTypeView.transform.parent;
        var count = parent.childCount;
        for (int i = 0; i < count; i++)
        {
            var child = parent.GetChild(i).GetComponent<QuestionTypeView>();
            if (selectedQuestion.Equals(child.QuestionTypeName))
            {
                selectedQuestionView = child;
                selectedQuestionView.Selected = true;
            }
            else
            {
                child.Selected = false;
            }
        }
    }

    /// <summary>
    /// Keeps a single selection: clears every child, then marks the clicked view.
    /// </summary>
    private void onQuestionTypeSelect(object selected)
    {
        var parent = qTypeView.transform.parent;
        var count = parent.childCount;
        for (int i = 0; i < count; i++)
        {
            parent.GetChild(i).GetComponent<QuestionTypeView>().Selected = false;
        }

        selectedQuestionView = (QuestionTypeView)selected;
        selectedQuestionView.Selected = true;
    }

    public MessageDataConstants.CourseQuestionType SelectedQuestionType => selectedQuestionView.QuestionType;
    public string SelectedQuestionName => selectedQuestionView.QuestionTypeName;

    /// <summary>
    /// The callback takes no arguments, so the receiver reads SelectedDifficulty,
    /// SelectedQuestionType and SelectedQuestionName; the popup hides 0.1 s later.
    /// </summary>
    public void OnClickSave()
    {
        AudioObject.Instance.PlayButtonClick();

        selectCallback?.Invoke();

        Scene0Controller.Instance.CallAfterDelay(0.1f, () =>
        {
            hidePopup();
        });
    }
}
