/*
 * Message popup with a text field that refuses blank input. SetData fills the message first, then
 * the field, and InputValue returns the trimmed text.
 */
using System;
using Messages;
using CommonLib;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InputPopup : InformationPopup
{
    [SerializeField] private InputField input;
    
    public void SetData(string header, string message, string currentName, string buttonText = "Save")
    {
        SetMessage(header, message, buttonText);
        input.text = currentName;
    }
    
    public override void OnButtonClick()
    {
        // Whitespace-only input keeps the popup open and toasts the message text instead. The
        // click sound plays in both branches.
        if (input.text.Trim().Length > 0)
        {
            base.OnButtonClick();    
        }
        else
        {
            AudioObject.Instance.PlayButtonClick();
            Toast.Instance.ShowToast(messageText.text, 2);
        }
    }

    public string InputValue
    {
        get { return input.text.Trim(); }
    }
}
