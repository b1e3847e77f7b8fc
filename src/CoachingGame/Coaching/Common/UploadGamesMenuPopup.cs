/*
 * A menu popup of game-loading options whose visible buttons and panel height depend on
 * IsOnlineCoaching. Each click handler plays the button sound and hands off to BaseController or
 * GameTableController. All handlers except the FEN one then close the popup.
 */
using Messages;
using UnityEngine;

public class UploadGamesMenuPopup : BasePopup
{
    [SerializeField]
    private GameObject fullBoardButton, emptyBoardButton, myDatabaseButton, myWarsButton, studentWarsButton;
    private const int BASE_PANEL_HEIGHT = 105;
    private const int INCREMENT_HEIGHT = 90;

    public bool IsOnlineCoaching
    {
        set
        {
            // The count starts at 2 and gains 1 for online or 2 otherwise.
            int noOfButton = 2;
            if(value)
            {
                // Online shows the database and student-wars entries and hides my-wars and both
                // board buttons; the else branch is the exact inverse.
                myDatabaseButton.SetActive(true);
                studentWarsButton.SetActive(true);

                noOfButton += 1;
                myWarsButton.SetActive(false);
                fullBoardButton.SetActive(false);
                emptyBoardButton.SetActive(false);
            }
            else
            {
                myDatabaseButton.SetActive(false);
                studentWarsButton.SetActive(false);
                myWarsButton.SetActive(true);
                fullBoardButton.SetActive(true);
                emptyBoardButton.SetActive(true);

                noOfButton += 2;
            }
            // Online gives 105 + 3 * 90 = 375 and offline gives 105 + 4 * 90 = 465. The size is
            // set before updateView runs.
            popupSize.y = BASE_PANEL_HEIGHT + (noOfButton * INCREMENT_HEIGHT);

            updateView();
        }
    }

    public void OnMyDatabaseClick()
    {
        AudioObject.Instance.PlayButtonClick();

        // This asks for the user's database structure for coaching; the popup closes right away
        // without waiting for a reply.
        BaseController.Instance.RequestMyDBStructure(MessageDataConstants.DBFileType.LoadForCoaching);

        hidePopup();
    }

    public void OnUploadFENClick()
    {
        AudioObject.Instance.PlayButtonClick();

        GameTableController.Instance.OnUploadFENClick(false);
    }

    public void OnUploadPGNClick()
    {
        AudioObject.Instance.PlayButtonClick();

        GameTableController.Instance.OnUploadPGNClick(false);

        hidePopup();
    }

    public void OnMyWarsClick()
    {
        AudioObject.Instance.PlayButtonClick();

        GameTableController.Instance.OnMyWarsClick();

        hidePopup();
    }

    public void OnStudentWarsClick()
    {
        AudioObject.Instance.PlayButtonClick();

        GameTableController.Instance.OnStudentWarClick();

        hidePopup();
    }

    public void OnTakeAPicClick()
    {
        AudioObject.Instance.PlayButtonClick();

        GameTableController.Instance.OnTakeAPicClick();

        hidePopup();
    }

    public void OnFullBoardClick()
    {
        AudioObject.Instance.PlayButtonClick();

        GameTableController.Instance.OnFullBoardClick();

        hidePopup();
    }

    public void OnEmptyBoardClick()
    {
        AudioObject.Instance.PlayButtonClick();

        GameTableController.Instance.OnEmptyBoardClick();

        hidePopup();
    }
}
