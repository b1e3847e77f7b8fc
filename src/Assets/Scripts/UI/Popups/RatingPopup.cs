/*
 * Lets the player pick a rating from five star groups, where the value of each group is its number
 * of stars. SetData shows a rating stored earlier without sending it again, while the click
 * handlers send an update to the server. rateValue holds the current choice and clearAll resets it
 * to zero. OnSubmitClick requires a nonzero choice, opens a feedback form for values below 4, and
 * then closes the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RatingPopup : BasePopup
{
    [SerializeField]
    private Text excellentText;
    [SerializeField]
    private List<Image> excellentStars;
    [SerializeField]
    private Text veryGoodText;
    [SerializeField]
    private List<Image> veryGoodStars;
    [SerializeField]
    private Text goodText;
    [SerializeField]
    private List<Image> goodStars;
    [SerializeField]
    private Text okayText;
    [SerializeField]
    private List<Image> okayStars;
    [SerializeField]
    private Text notBadText;
    [SerializeField]
    private List<Image> notBadStars;

    /// <summary>
    /// The star count of the selected group; 0 means nothing is chosen.
    /// </summary>
    private int rateValue;

    protected override void Awake()
    {
        base.Awake();
        clearAll();
    }

    /// <summary>
    /// Maps a stored rating from 1 to 5 onto its group without sending a request; any other value
    /// changes nothing.
    /// </summary>
    public void SetData(Messages.MyRatingResponse response)
    {
        if (response.myRating == 1)
        {
            selectStars(notBadStars, notBadText, false);
        }
        else if (response.myRating == 2)
        {
            selectStars(okayStars, okayText, false);
        }
        else if (response.myRating == 3)
        {
            selectStars(goodStars, goodText, false);
        }
        else if (response.myRating == 4)
        {
            selectStars(veryGoodStars, veryGoodText, false);
        }
        else if (response.myRating == 5)
        {
            selectStars(excellentStars, excellentText, false);
        }
    }

    /// <summary>
    /// Each click handler skips the sound and the request when the group's star count already
    /// equals the current value.
    /// </summary>
    public void OnExcellentClick()
    {
        if (rateValue != excellentStars.Count)
        {
            AudioObject.Instance.PlayButtonClick();
            selectStars(excellentStars, excellentText, true);
        }
    }

    public void OnVeryGoodClick()
    {
        if (rateValue != veryGoodStars.Count)
        {
            AudioObject.Instance.PlayButtonClick();
            selectStars(veryGoodStars, veryGoodText, true);
        }
    }

    public void OnGoodClick()
    {
        if (rateValue != goodStars.Count)
        {
            AudioObject.Instance.PlayButtonClick();
            selectStars(goodStars, goodText, true);
        }
    }

    public void OnOkayClick()
    {
        if (rateValue != okayStars.Count)
        {
            AudioObject.Instance.PlayButtonClick();
            selectStars(okayStars, okayText, true);
        }
    }

    public void OnNotBadClick()
    {
        if (rateValue != notBadStars.Count)
        {
            AudioObject.Instance.PlayButtonClick();
            selectStars(notBadStars, notBadText, true);
        }
    }

    /// <summary>
    /// Clears every group, takes the group's star count as the new value, and sends an
    /// AppRatingUpdateRequest only when that value is positive and updateInDB is true. The
    /// non-short-circuit &amp; gives the same result here as &amp;&amp;.
    /// </summary>
    private void selectStars(List<Image> selectedStars , Text selectedText , bool updateInDB = true)
    {
        //clear all selection
        clearAll();
        //select only required stars
        rateValue = selectedStars.Count;
        if (rateValue > 0 & updateInDB)
        {
            Messages.AppRatingUpdateRequest appRatingUpdateRequest = new Messages.AppRatingUpdateRequest();
            appRatingUpdateRequest.myRating = rateValue;
            Messages.MessageHandler.Instance.SendMessage(appRatingUpdateRequest);
        }
        // Colours the first rateValue stars of the group; for example, a three-star group turns
        // indices 0 to 2 yellow.
        for (int i = 0; i < rateValue; i++)
        {
            selectedStars[i].color = Color.yellow;
        }
        selectedText.color = Color.yellow;
    }

    /// <summary>
    /// Turns every star and label gray and forgets the choice. Awake calls it so the popup opens
    /// with no selection.
    /// </summary>
    private void clearAll()
    {
        clearSelection(excellentStars, excellentText);
        clearSelection(veryGoodStars, veryGoodText);
        clearSelection(goodStars, goodText);
        clearSelection(okayStars, okayText);
        clearSelection(notBadStars, notBadText);
        rateValue = 0;
    }

    private void clearSelection(List<Image> stars, Text text)
    {
        int count = stars.Count;
        for (int i = 0; i < count; i++)
        {
            stars[i].color = Color.gray;
        }
        text.color = Color.gray;
    }

    public void OnSubmitClick()
    {
        AudioObject.Instance.PlayButtonClick();
        if (rateValue > 0)
        {
            // Values 1 to 3 open an external feedback form before closing; 4 and 5 just close.
            if (rateValue < 4)
            {
                Application.OpenURL("https://docs.google.com/forms/d/e/1FAIpQLSfVl3msf9x3Mp7Cc0wQXoRIu4ro8HyeMPCSoosEZPaIMIskHg/viewform?vc=0&c=0&w=1");
            }
            hidePopup();
        }
        else
        {
            Toast.Instance.ShowToast("Please choose a rating", 3f, Toast.DisplayPosition.Middle);
        }
    }
}
