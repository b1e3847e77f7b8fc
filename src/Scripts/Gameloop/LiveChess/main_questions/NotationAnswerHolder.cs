/*
 * Manages a list of NotationAnswer rows, reusing hidden rows and cloning the first row when more
 * are needed. Adding or editing a row first locks every row, and MakeLastEditable unlocks only the
 * last visible one. Text typed elsewhere reaches editable rows through AppendAnswer, and
 * AnswerList and CurrentAnswer read the results back. IsQuestion and EditCallback are read when a
 * row is set up, so they must be set before AddAnswerList for the rows to use them.
 */
using static CommonLib.CommonUtils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NotationAnswerHolder : MonoBehaviour
{
    [SerializeField]
    private List<NotationAnswer> notationAnswerList;

    private bool isQuestion;

    public List<NotationAnswer> NotationAnswerList => notationAnswerList;

    public GenericCallback EditCallback
    {
        private get;
        set;
    }

    public GenericCallback AnswerAddDeleteCallback
    {
        private get;
        set;
    }

    public bool IsQuestion
    {
        set
        {
            isQuestion = value;
        }
    }

    public List<string> AnswerList
    {
        get
        {
            List<string> list = new List<string>();
            int count = notationAnswerList.Count;
            for (int i = 0; i < count; i++)
            {
                // Hidden rows and rows with empty text are skipped, so the list can be shorter
                // than the row count.
                if (notationAnswerList[i].gameObject.activeSelf && notationAnswerList[i].Notation != null && notationAnswerList[i].Notation.Length > 0)
                {
                    list.Add(notationAnswerList[i].Notation);
                }
            }
            return list;
        }
    }

    public string CurrentAnswer
    {
        get
        {
            int count = notationAnswerList.Count;
            // Returns the text of the first visible editable row, or an empty string when there is
            // none.
            for (int i = 0; i < count; i++)
            {
                if (notationAnswerList[i].gameObject.activeSelf && notationAnswerList[i].IsEditable)
                {
                    return notationAnswerList[i].Notation;
                }
            }
            return "";
        }
    }

    private void Awake()
    {
        int count = notationAnswerList.Count;
        for (int i = 0; i < count; i++)
        {
            // Every row starts with empty text, and each keeps whatever EditCallback and
            // isQuestion hold at this moment until it is set up again.
            setAnswerData(notationAnswerList[i], "");
        }
    }

    public void AddAnswerList(List<string> answerList)
    {
        // Rows are hidden first, existing rows are reused up to the shorter length, and row 0 is
        // cloned for the rest; with 2 rows and 4 answers, two clones are added, and with 3 rows
        // and 1 answer, two rows stay hidden.
        ClearAll();
        int count = answerList.Count;
        int count2 = notationAnswerList.Count;
        int num = (count < count2) ? count : count2;
        for (int i = 0; i < num; i++)
        {
            setAnswerData(notationAnswerList[i], answerList[i]);
        }
        for (int j = count2; j < count; j++)
        {
            NotationAnswer notationAnswer = Object.Instantiate(notationAnswerList[0]);
            notationAnswer.transform.SetParent(notationAnswerList[0].transform.parent, false);
            notationAnswerList.Add(notationAnswer);
            setAnswerData(notationAnswer, answerList[j]);
        }
    }

    private void setAnswerData(NotationAnswer notationAnswer, string answerText)
    {
        // Moving each row to the last sibling makes the screen order follow the order of the setup
        // calls.
        notationAnswer.transform.SetAsLastSibling();
        notationAnswer.gameObject.SetActive(true);
        notationAnswer.SetData(answerText, isQuestion, addClick, editClick, onDeleteClick, EditCallback);
    }

    public void MakeLastEditable()
    {
        int num = notationAnswerList.Count;
        bool flag = true;
        // Walks backwards so the first visible row met is the last one, which becomes editable
        // with its add button; every earlier visible row is locked with a delete button, and
        // hidden rows are skipped.
        for (int num2 = num - 1; num2 >= 0; num2--)
        {
            if (notationAnswerList[num2].gameObject.activeSelf)
            {
                if (flag)
                {
                    notationAnswerList[num2].MakeAnswerEditable();
                    notationAnswerList[num2].SetAddDeleteButton(true);
                }
                else
                {
                    notationAnswerList[num2].MakeAnswerNonEditable();
                    notationAnswerList[num2].SetAddDeleteButton(false);
                }
                flag = false;
            }
        }
    }

    public void AppendAnswer(string answerText)
    {
        int count = notationAnswerList.Count;
        for (int i = 0; i < count; i++)
        {
            // Appends to every visible editable row, not only the first.
            if (notationAnswerList[i].gameObject.activeSelf && notationAnswerList[i].IsEditable)
            {
                notationAnswerList[i].AppendAnswer(answerText);
            }
        }
    }

    private void addClick()
    {
        makeAllNonEditable();
        // The clone copies row 0's current state, which setAnswerData then resets to empty text
        // and fresh callbacks.
        NotationAnswer notationAnswer = Object.Instantiate(notationAnswerList[0]);
        notationAnswer.transform.SetParent(notationAnswerList[0].transform.parent, false);
        notationAnswerList.Add(notationAnswer);
        setAnswerData(notationAnswer, "");
        notationAnswer.MakeAnswerEditable();
        if (AnswerAddDeleteCallback != null)
        {
            AnswerAddDeleteCallback();
        }
    }

    private void onDeleteClick(object deleteObject)
    {
        int count = notationAnswerList.Count;
        NotationAnswer notationAnswer = (NotationAnswer)deleteObject;
        for (int i = 0; i < count; i++)
        {
            // The passed row is destroyed and removed, with i-- revisiting the slot, and then both
            // callbacks are notified.
            if (notationAnswerList[i].Equals(notationAnswer))
            {
                Object.Destroy(notationAnswerList[i].gameObject);
                notationAnswerList.RemoveAt(i);
                i--;
                count--;
            }
        }
        if (EditCallback != null)
        {
            EditCallback();
        }
        if (AnswerAddDeleteCallback != null)
        {
            AnswerAddDeleteCallback();
        }
    }

    private void editClick()
    {
        makeAllNonEditable();
    }

    private void makeAllNonEditable()
    {
        int count = notationAnswerList.Count;
        for (int i = 0; i < count; i++)
        {
            notationAnswerList[i].MakeAnswerNonEditable();
        }
    }

    public void ClearAll()
    {
        // Rows are only hidden, not destroyed, so AddAnswerList can reuse them.
        int count = notationAnswerList.Count;
        for (int i = 0; i < count; i++)
        {
            notationAnswerList[i].gameObject.SetActive(false);
        }
    }
}
