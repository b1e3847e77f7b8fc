/*
 * Edits a multiple-choice question as a list of MultiChoiceAnswerOption rows. Awake wires up the
 * first row, and each later row is a clone of the current row 0, given the same add, delete and
 * deselect callbacks, so selecting one row clears the others. Rows are numbered by their list
 * position and renumbered on delete. AddPGNData turns each row into an answer whose invalidMoveNo
 * is 0 for the marked row and 1 otherwise, and LoadQuestionData reverses that mapping.
 */
using static CommonLib.CommonUtils;
using Messages;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MultipleChoiceQuestionWindow : BaseQuestionWindow
{
    [SerializeField]
    private List<MultiChoiceAnswerOption> answerInput;

    [SerializeField]
    private ScrollRect scroll;

    private void Awake()
    {
        answerInput[0].OnAddNewOption(0);
        answerInput[0].SetCallback(onAddClick, onDeleteClick, deselectAllOptions);
        // Widths are set 0.1 seconds later, making every row as wide as this window's rect.
        Scene0Controller.Instance.CallAfterDelay(0.1f, delegate
        {
            if (answerInput != null)
            {
                foreach (MultiChoiceAnswerOption item in answerInput)
                {
                    ViewUtils.SetWidth(item.transform, ((RectTransform)base.transform).rect.width);
                }
            }
        });
    }

    public override void LoadQuestionData(PGNLinkData questionData, bool setupBoard)
    {
        base.LoadQuestionData(questionData, setupBoard);
        int count = questionData.CourseAnswers.Count;
        for (int i = 0; i < count; i++)
        {
            // Row i is filled in place, and a new row is appended before each answer after the
            // first, so the indexes line up when the list starts with one row; only the last row
            // keeps its add button.
            if (i > 0)
            {
                onAddClick(false);
            }
            answerInput[i].OptionSelected = (questionData.CourseAnswers[i].invalidMoveNo == 0);
            answerInput[i].OptionValue = questionData.CourseAnswers[i].moveNames;
            answerInput[i].ActivateAddButton(i == count - 1);
        }
        scrollToBottom();
    }

    public override string ValidateInputs()
    {
        int count = answerInput.Count;
        for (int i = 0; i < count; i++)
        {
            // Every row must have text, and the first empty row is named in the message; after
            // that, at least one row must be marked.
            if (answerInput[i].OptionValue.Length == 0)
            {
                return "Please input an option for '" + answerInput[i].OptionName + "'.";
            }
        }
        for (int j = 0; j < count; j++)
        {
            if (answerInput[j].OptionSelected)
            {
                return "";
            }
        }
        return "Please select the right answer.";
    }

    public override void AddPGNData(PGNLinkData pgnData)
    {
        base.AddPGNData(pgnData);
        List<BasePuzzleVariation> list = new List<BasePuzzleVariation>();
        int count = answerInput.Count;
        for (int i = 0; i < count; i++)
        {
            CourseAnswerVariation item = new CourseAnswerVariation
            {
                moveNames = answerInput[i].OptionValue,
                variationName = answerInput[i].OptionName,
                invalidMoveNo = (answerInput[i].OptionSelected ? 0 : 1)
            };
            list.Add(item);
        }
        pgnData.SetCourseAnswers(list);
    }

    private void onAddClick()
    {
        onAddClick(true);
    }

    private void onAddClick(bool autoScroll)
    {
        // The clone copies row 0's current text and mark, which OnAddNewOption then resets, and is
        // numbered after the existing rows.
        MultiChoiceAnswerOption multiChoiceAnswerOption = UnityEngine.Object.Instantiate(answerInput[0]);
        multiChoiceAnswerOption.transform.SetParent(answerInput[0].transform.parent, false);
        multiChoiceAnswerOption.SetCallback(onAddClick, onDeleteClick, deselectAllOptions);
        multiChoiceAnswerOption.OnAddNewOption(answerInput.Count);
        answerInput.Add(multiChoiceAnswerOption);
        if (autoScroll)
        {
            scrollToBottom();
        }
    }

    private void onDeleteClick(object deleteObject)
    {
        int count = answerInput.Count;
        MultiChoiceAnswerOption multiChoiceAnswerOption = (MultiChoiceAnswerOption)deleteObject;
        // After a removal, i-- revisits the same slot, and each remaining row is renumbered and
        // reordered by SetIndex; with Options 1 to 3 and Option 2 deleted, the old Option 3
        // becomes Option 2.
        for (int i = 0; i < count; i++)
        {
            if (answerInput[i].Equals(multiChoiceAnswerOption))
            {
                UnityEngine.Object.Destroy(answerInput[i].gameObject);
                answerInput.RemoveAt(i);
                i--;
                count--;
            }
            else
            {
                answerInput[i].SetIndex(i);
            }
        }
    }

    private void deselectAllOptions()
    {
        int count = answerInput.Count;
        for (int i = 0; i < count; i++)
        {
            answerInput[i].OptionSelected = false;
        }
    }

    public override void ClearQuestion()
    {
        base.ClearQuestion();
        int num = answerInput.Count;
        int num2 = 0;
        // num2 is decremented and then incremented on each pass, so it stays 0 and index 0 is
        // removed until one row remains; with three rows, the first two go and the last survives
        // to be reset below.
        while (num2 < num - 1)
        {
            UnityEngine.Object.Destroy(answerInput[num2].gameObject);
            answerInput.RemoveAt(num2);
            num2--;
            num--;
            num2++;
        }
        answerInput[0].SetIndex(0);
        answerInput[0].OptionSelected = false;
        answerInput[0].OptionValue = "";
        answerInput[0].ActivateAddButton(true);
    }

    private void scrollToBottom()
    {
        // Scrolling waits 0.1 seconds; a vertical position of 0 is the bottom, and any exception
        // is logged instead of thrown.
        Scene0Controller.Instance.CallAfterDelay(0.1f, delegate
        {
            try
            {
                scroll.verticalNormalizedPosition = 0f;
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message + "\n" + ex.StackTrace);
            }
        });
    }
}
