/*
 * Drives the launch scene's player buttons. Start sets the war zone, puzzle and course badges
 * once, and the public Update methods refresh each badge later. Each click plays the button sound
 * and then hands off to BaseController. The war zone and puzzle clicks open the request list when
 * requests are pending, and the player's own list otherwise.
 */
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class PlayerButtons : MonoBehaviour
{
    [SerializeField] private GameObject createWarButton, warZoneButton, puzzleButton;
    [SerializeField] private GameObject warZoneNotifIcon, puzzleNotifIcon, courseNotifIcon;
    [SerializeField] private Text warZoneNotifText, puzzleNotifText, courseNotifText;

    private void Start()
    {
        UpdateWarZoneNotif();
        UpdatePuzzleNotif();
        UpdateCourseNotif();
    }

    public void UpdateWarZoneNotif()
    {
        int requestCount = SQLConnection.Instance.GetGameRequestCount();
        // The badge is hidden at zero, but its text is still written, so it is already correct if
        // it is shown later.
        warZoneNotifIcon.SetActive(requestCount > 0);
        warZoneNotifText.text = requestCount.ToString();
    }

    public void UpdatePuzzleNotif()
    {
        int requestCount = GameData.Instance.GetPuzzleRequestCount();
        puzzleNotifIcon.SetActive(requestCount > 0);
        puzzleNotifText.text = requestCount.ToString();
    }

    public void UpdateCourseNotif()
    {
        // The unsolved count comes only from a CourseListPopup that already exists; before one is
        // instantiated, the badge reads 0 and stays hidden.
        int unsolvedCount = PrefabHandler.Instance.HasInstantiatedPrefab<CourseListPopup>() ? PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup>().UnsolvedQuestionsCount : 0;
        courseNotifIcon.SetActive(unsolvedCount > 0);
        courseNotifText.text = unsolvedCount.ToString();
    }

    public void OnCreateWarClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.ShowCreateWarPopup(createWarButton);
    }

    public void OnWarZoneClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // The count is read again at click time rather than taken from the badge, so the popup
        // opens the war requests whenever any are pending, even if the badge has not been
        // refreshed.
        MessageDataConstants.WarsListType listType = SQLConnection.Instance.GetGameRequestCount() > 0 ? MessageDataConstants.WarsListType.WarRequests : MessageDataConstants.WarsListType.MyRunningWars;
        BaseController.Instance.ShowWarZonePopup(listType, warZoneButton);
    }

    public void OnPuzzleClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // As with wars, pending puzzle requests take priority over the player's own puzzles.
        MessageDataConstants.PuzzleListType listType = GameData.Instance.GetPuzzleRequestCount() > 0 ? MessageDataConstants.PuzzleListType.PuzzleRequests : MessageDataConstants.PuzzleListType.MyPuzzles;
        BaseController.Instance.ShowPuzzlePopup(listType, puzzleButton, 1);
    }

    public void OnCourseClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // The course click requests the folder structure rather than opening a popup directly.
        BaseController.Instance.RequestMyDBStructure(MessageDataConstants.DBFileType.Folder);
    }

    public void OnCoachingClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.RequestMyOnlineCoachingList();
    }

    public void OnTournamentClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.ShowTournamentListPopup();
    }
}
