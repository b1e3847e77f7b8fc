/*
 * Backs a selectable button whose selected and disabled states are just the active flags of two
 * overlay objects. SetData sets the label and both states at once, defaulting to unselected and
 * enabled. The properties read and toggle those overlays directly, without keeping separate
 * fields.
 */
using TMPro;
using UnityEngine;

public class SingleSelectionButton : MonoBehaviour
{
    [SerializeField]
    private GameObject selectedImage;
    [SerializeField]
    private GameObject disabledImage;
    [SerializeField]
    private TMP_Text buttonText;

    public void SetData(string buttonText, bool isSelected = false, bool isDisabled = false)
    {
        this.buttonText.text = buttonText;
        IsSelected = isSelected;
        DisableButton = isDisabled;
    }

    public bool DisableButton
    {
        get
        {
            return disabledImage.activeSelf;
        }
        set
        {
            disabledImage.SetActive(value);
        }
    }

    public bool IsSelected
    {
        get
        {
            return selectedImage.activeSelf;
        }
        set
        {
            selectedImage.SetActive(value);
        }
    }

    public string ButtonText { get { return buttonText.text; } }
}
