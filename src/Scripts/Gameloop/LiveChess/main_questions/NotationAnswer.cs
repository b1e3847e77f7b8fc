/*
 * One answer row whose move-notation text is built up by appending and trimmed one character at a
 * time. A row is editable while its mask layer is hidden. The owner passes callbacks in SetData
 * and is told about add, edit, delete and single-character removal. Rows set up as questions are
 * locked read-only with their buttons hidden.
 */
using static CommonLib.CommonUtils;
using UnityEngine;
using UnityEngine.UI;

public class NotationAnswer : MonoBehaviour
{
    [SerializeField]
    private Text notationText;

    [SerializeField]
    private GameObject addButton;

    [SerializeField]
    private GameObject deleteButton;

    [SerializeField]
    private GameObject backDeleteButton;

    [SerializeField]
    private GameObject nonEditMaskLayer;

    [SerializeField]
    private GameObject editButton;

    private bool isQuestion;

    private GenericCallback onAddClickCallback;

    private GenericCallback onEditClickCallback;

    private GenericCallback onCharDeleteCallback;

    private GenericCallbackWithData onDeleteClickCallback;

    /// <summary>
    /// The non-edit mask is the only state used to decide whether a row is editable.
    /// </summary>
    public bool IsEditable => !nonEditMaskLayer.activeSelf;

    public string Notation => notationText.text;

    private void Awake()
    {
        notationText.text = "";
        SetAddDeleteButton(true);
        backDeleteButton.SetActive(true);
        nonEditMaskLayer.SetActive(false);
    }

    public void SetData(string answer, bool isQuestion, GenericCallback addCallback, GenericCallback editCallback, GenericCallbackWithData deleteCallback, GenericCallback charDeleteCallback)
    {
        notationText.text = answer;
        this.isQuestion = isQuestion;
        onAddClickCallback = addCallback;
        onEditClickCallback = editCallback;
        onCharDeleteCallback = charDeleteCallback;
        onDeleteClickCallback = deleteCallback;
        // Question rows hide their buttons and widen the text to 160; answer rows show the edit
        // button and use 110.
        if (this.isQuestion)
        {
            MakeAnswerNonEditable();
            addButton.SetActive(false);
            editButton.SetActive(false);
            deleteButton.SetActive(false);
            ViewUtils.SetWidth(notationText.transform, 160f);
        }
        else
        {
            editButton.SetActive(true);
            ViewUtils.SetWidth(notationText.transform, 110f);
        }
    }

    public void MakeAnswerNonEditable()
    {
        nonEditMaskLayer.SetActive(true);
        backDeleteButton.SetActive(false);
    }

    public void MakeAnswerEditable()
    {
        nonEditMaskLayer.SetActive(false);
        backDeleteButton.SetActive(true);
    }

    public void AppendAnswer(string answer)
    {
        notationText.text += answer;
    }

    public void OnEditClick()
    {
        if (!isQuestion)
        {
            AudioObject.Instance.PlayButtonClick();
            // The owner's callback runs before this row unlocks itself, so if it locks every row,
            // this one ends up as the only editable row.
            if (onEditClickCallback != null)
            {
                onEditClickCallback();
            }
            nonEditMaskLayer.SetActive(false);
            backDeleteButton.SetActive(true);
        }
    }

    public void OnBackDeleteClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Removes the last character, so "Nf3" becomes "Nf"; the callback fires only when
        // something was removed, and empty text does nothing.
        if (notationText.text.Length > 0)
        {
            notationText.text = notationText.text.Substring(0, notationText.text.Length - 1);
            if (onCharDeleteCallback != null)
            {
                onCharDeleteCallback();
            }
        }
    }

    public void OnAddButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        if (onAddClickCallback != null)
        {
            onAddClickCallback();
        }
        // After adding, this row shows delete instead of add.
        SetAddDeleteButton(false);
    }

    public void SetAddDeleteButton(bool showAddButton)
    {
        addButton.SetActive(showAddButton);
        deleteButton.SetActive(!showAddButton);
    }

    public void OnDeleteButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        if (onDeleteClickCallback != null)
        {
            // Passes itself so the owner can find and remove it.
            onDeleteClickCallback(this);
        }
    }
}
