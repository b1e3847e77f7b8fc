/*
 * Toggleable button that shows one tournament category's name, with a check mark as its selection
 * state.
 */
using UnityEngine;
using TMPro;
using Messages;
using UnityEngine.UI;
using CommonLib;

public class CategorySelectionButton : MonoBehaviour
{
    [SerializeField]
    GameObject seletedRightMark;
    [SerializeField]
    TMP_Text categoryNameText;

    TournamentCategory category;

    /// <summary>
    /// Also activates the button, so buttons that were hidden or not yet used become visible when
    /// they are bound.
    /// </summary>
    public void SetData(TournamentCategory category, bool isSelected)
    {
        gameObject.SetActive(true);
        this.category = category;
        seletedRightMark.SetActive(isSelected);
        categoryNameText.text = this.category.categoryName;
    }

    /// <summary>
    /// False until SetData has bound a category.
    /// </summary>
    public bool HasData
    {
        get { return category != null; }
    }

    /// <summary>
    /// Selection is read from the check mark's visibility; no separate flag is kept.
    /// </summary>
    public bool IsSelected
    {
        get { return seletedRightMark.activeSelf; }
    }

    public TournamentCategory Data
    {
        get { return category; }
    }

    public void OnCategoryClick()
    {
        AudioObject.Instance.PlayButtonClick();
        seletedRightMark.SetActive(!seletedRightMark.activeSelf);
    }
}
