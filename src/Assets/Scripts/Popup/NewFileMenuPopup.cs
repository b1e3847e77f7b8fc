/*
 * Menu popup offering three creation actions: a new folder, a new PGN upload or a new course
 * question. SetData supplies the folder callback and shows the course folder icon only for
 * courses. Each button plays a click and hides the popup before starting its action.
 */
using CommonLib;
using UnityEngine;

public class NewFileMenuPopup : BasePopup 
{
    private const int POPUP_HEIGHT = 56;
    private const int INCREMENT = 90;

    [SerializeField]
    private GameObject newFolderButton;
    [SerializeField]
    private GameObject newPGNButton;
    [SerializeField]
    private GameObject newCourseQuestionButton;

    [SerializeField]
    private GameObject courseFolderIcon;

    private CommonUtils.GenericCallback onNewFolderCallback;

    public override void SlidePopup(int slidePlace)
    {
        int numItemsShowing = 3;
        newFolderButton.SetActive(true);
        newPGNButton.SetActive(true);
        newCourseQuestionButton.SetActive(true);

        // All three items are shown, so the height is 56 + 3 × 90 = 326.
        popupSize.y = POPUP_HEIGHT + (numItemsShowing * INCREMENT);
        // The view is refreshed with the new size before the base slide runs.
        updateView();

        base.SlidePopup(slidePlace);
    }

    public void SetData(bool isCourse, CommonUtils.GenericCallback onNewFolderCallback)
    {
        this.onNewFolderCallback = onNewFolderCallback;
        courseFolderIcon.SetActive(isCourse);
    }

    public void OnNewFolderButton()
    {
        AudioObject.Instance.PlayButtonClick();
        hidePopup();
        // If SetData was never called, the callback is null, and the popup only hides.
        onNewFolderCallback?.Invoke();
    }

    public void OnNewPGNButton()
    {
        AudioObject.Instance.PlayButtonClick();
        hidePopup();
        BaseController.Instance.OnUploadPGNClick(true, true);
    }

    public void OnNewCourseButton()
    {
        AudioObject.Instance.PlayButtonClick();
        hidePopup();
        BaseController.Instance.OpenCourseQuestionCreator();
    }
}
