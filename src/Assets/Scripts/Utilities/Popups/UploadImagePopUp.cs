/*
 * Popup offering image sources: camera, a Facebook picture for profile images, the gallery and
 * delete. It serves either a profile-image callback or a plain image callback, and each SetData
 * overload clears the other one. SetData should run before showPopup, because showPopup sizes the
 * popup from the visibility of the Facebook and delete buttons.
 */
using UnityEngine;

public class UploadImagePopUp : BasePopup {
    [SerializeField]
    private GameObject takePictureButton;
    [SerializeField]
    private GameObject fbPicButton;
    [SerializeField]
    private GameObject deleteButton;

    private bool showDeleteButton = true;
    private const int POPUP_HEIGHT = 70;
    private const int INCREMENT = 90;

    private ImageHandler.UploadProfileImageCallback profilePicuploadCallback;
    private ImageHandler.UploadImageCallback imageUploadCallback;

    public override void showPopup(float autoCloseInSeconds = 0f) {
        // One button is always counted. The height is 70 plus 90 per button, so a camera plus
        // delete with no Facebook button gives 3 buttons and a height of 340.
        int numberOfButtons = 1;
        if (GlobalData.Instance.HasDeviceCam) {
            takePictureButton.SetActive(true);
            numberOfButtons++;
        }
        else {
            takePictureButton.SetActive(false);
        }
        if (fbPicButton.activeSelf) {
            numberOfButtons++;
        }

        if (showDeleteButton) {
            numberOfButtons++;
            deleteButton.SetActive(true);
        }
        else{
            deleteButton.SetActive(false);
        }

        popupSize.y = POPUP_HEIGHT + numberOfButtons * INCREMENT;
        updateView();
        base.showPopup(autoCloseInSeconds);
    }

    public void SetData(int profilePicType, long fbID, ImageHandler.UploadProfileImageCallback callback, bool showDeleteButton = true) {
        this.showDeleteButton = showDeleteButton;
        // The Facebook button appears only when fbID is above 1000 and profilePicType is not 0.
        fbPicButton.SetActive(fbID > 1000 && profilePicType != 0);
        profilePicuploadCallback = callback;
        imageUploadCallback = null;
    }
    public void SetData(ImageHandler.UploadImageCallback callback, bool showDeleteButton = true) {
        this.showDeleteButton = showDeleteButton;
        imageUploadCallback = callback;
        profilePicuploadCallback = null;
        fbPicButton.SetActive(false);
    }
    public void onCameraUploadClicked() {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.OpenCameraForImageCapture(profilePicuploadCallback, imageUploadCallback);
        hidePopup();
    }
    public void UseFacebookPic() {
        AudioObject.Instance.PlayButtonClick();
        profilePicuploadCallback?.Invoke(ImageHandler.UploadProfileImageOptions.UseFacebook, null);

        hidePopup();
    }
    public void onGalleryUploadClicked() {
        AudioObject.Instance.PlayButtonClick();
        // The popup hides only inside the gallery callback, after a texture has been passed to
        // whichever callback is set.
        Utilities.UploadImageFromTheGallery(false, null, (capturedTexture) => {
            profilePicuploadCallback?.Invoke(ImageHandler.UploadProfileImageOptions.NoData, capturedTexture);
            imageUploadCallback?.Invoke(capturedTexture);
            hidePopup();
        });
    }
    public void onDeleteImageClicked() {
        AudioObject.Instance.PlayButtonClick();
        // Delete is reported as a null texture: NoData with null for profile images, or null for
        // plain images.
        profilePicuploadCallback?.Invoke(ImageHandler.UploadProfileImageOptions.NoData, null);
        imageUploadCallback?.Invoke(null);
        hidePopup();
    }
    public override void hidePopup() {
        base.hidePopup();
    }
}
