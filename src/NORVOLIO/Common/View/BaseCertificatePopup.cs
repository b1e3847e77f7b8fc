/*
 * Runs a certificate popup. On start it sets the photo and select-all defaults, then scales and
 * hides the certificate holder. It keeps the holder's image option in step with the photo mark and
 * lets the player choose a new profile photo for the certificate. It can also capture the holder's
 * on-screen area as PNG bytes. The active states of the mark objects are the only record of the
 * player's current choices. Subclasses react to select-all through changeSelectAll and can
 * override DownloadCertificate, and they can use the protected takeScreenShot coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using CommonLib;
using Messages;
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.UI;

public class BaseCertificatePopup : BasePopup
{
    [SerializeField]
    protected GameObject withPhotoMark;

    [SerializeField]
    protected GameObject halfSelectionMark;

    [SerializeField]
    protected GameObject selectAllRightMark;

    [SerializeField]
    protected BaseCertificateHolder certificateHolder;

    protected BasePlayer player;

    private void Start()
    {
        withPhotoMark.SetActive(true);
        // Defaults are photo included and select-all fully on. changeSelectAll runs last so that a
        // subclass sees marks that are already set.
        setImageOptions(true);
        halfSelectionMark.SetActive(false);
        selectAllRightMark.SetActive(true);
        changeSelectAll();

        // The holder is scaled by the smaller of the width and height ratios, so it fits the full
        // screen on both axes without distortion. For example, a 1000x800 holder and a 2000x1200
        // total screen give ratios 2 and 1.5, so the holder is scaled by 1.5.
        Vector2 holderSize = certificateHolder.GetComponent<RectTransform>().sizeDelta;
        certificateHolder.gameObject.SetActive(false);
        certificateHolder.transform.localRotation = Quaternion.Euler(0, 0, 0);
        float xRatio = GameConstants.TOTAL_SCREEN_WIDTH / holderSize.x;
        float yRatio = GameConstants.TOTAL_SCREEN_HEIGHT / holderSize.y;
        float ratio = xRatio < yRatio ? xRatio : yRatio;
        certificateHolder.transform.localScale = new Vector2(ratio, ratio);
    }

    /// <summary>
    /// The mark is null-checked but the holder is updated in every case, so the holder's image
    /// option follows the requested state even with no mark assigned.
    /// </summary>
    protected virtual void setImageOptions(bool selectedPhoto)
    {
        if (withPhotoMark != null)
        {
            withPhotoMark.SetActive(selectedPhoto);
        }
        certificateHolder.SetImageOptions(selectedPhoto);
    }

    public void WithPhotoSelected()
    {
        AudioObject.Instance.PlayButtonClick();
        // The new state is the inverse of the mark's current active state, because the mark itself
        // stores the choice.
        setImageOptions(!withPhotoMark.activeSelf);
    }

    public void OnSelectAll()
    {
        AudioObject.Instance.PlayButtonClick();
        // From half-selected or from none selected, the state goes to all selected. From all
        // selected, it goes to none. The half mark is always left off after a click.
        if (halfSelectionMark.activeSelf || !selectAllRightMark.activeSelf)
        {
            halfSelectionMark.SetActive(false);
            selectAllRightMark.SetActive(true);
        }
        else if (selectAllRightMark.activeSelf)
        {
            halfSelectionMark.SetActive(false);
            selectAllRightMark.SetActive(false);
        }

        changeSelectAll();
    }

    /// <summary>
    /// Empty in this class. It is called after every select-all change and once from Start.
    /// </summary>
    protected virtual void changeSelectAll()
    { }

    /// <summary>
    /// Opens the upload popup on layer 2 and hands it a callback. The callback stores the chosen
    /// picture type on the player. Type 0 downloads a 500x500 Graph API picture for the player's
    /// fbId. Any other type wraps the uploaded texture in a sprite with its pivot at the
    /// bottom-left corner. The download coroutine runs on this popup, so it stops if the popup's
    /// object is disabled or destroyed first.
    /// </summary>
    protected void onCertificateClick()
    {
        UploadImagePopUp popUp = PrefabHandler.Instance.getSingleTonPrefabs<UploadImagePopUp>(PopupLayer.Instance.Layer2, true);
        popUp.SetData(player.profilePicType, player.fbId, (int profilePicType, Texture2D uploadedImage) =>
        {
            player.profilePicType = profilePicType;
            if (profilePicType == 0)
            {
                string url = "https://graph.facebook.com/" + player.fbId + "/picture?height=500&width=500";
                StartCoroutine(ImageHandler.Instance.DownloadImage(url, (Sprite sprite) =>
                {
                    onProfilePhotoUpdate(sprite);
                }));
            }
            else
            {
                onProfilePhotoUpdate(Sprite.Create(uploadedImage, new Rect(0, 0, uploadedImage.width, uploadedImage.height), new Vector2()));
            }
        }, false);
        popUp.showPopup(0);
    }

    private void onProfilePhotoUpdate(Sprite sprite)
    {
        certificateHolder.UpdateImage(sprite);
    }

    public virtual void DownloadCertificate()
    { }

    /// <summary>
    /// Reapplies the photo option before waiting for the end of the frame, so ReadPixels reads a
    /// frame that is fully rendered with the current choice. The captured rectangle has the
    /// holder's size but is centred on the screen, so it matches the holder only when the holder is
    /// centred. For example, a 1920x1080 screen and a 1000x700 holder give a read origin of (460,
    /// 190).
    /// </summary>
    protected IEnumerator takeScreenShot(string path, CommonUtils.GenericCallback completeCallback)
    {
        certificateHolder.SetImageOptions(withPhotoMark.activeSelf);

        RectTransform certificateTransform = certificateHolder.GetComponent<RectTransform>();
        // Wait to be sure that rendering is done
        yield return new WaitForEndOfFrame();

        Vector3[] corners = new Vector3[4];

        certificateTransform.GetWorldCorners(corners);

        Vector2 totalSize = corners[2] - corners[0];

        Vector2 startPosition = new Vector2((Screen.width - totalSize.x) / 2, (Screen.height - totalSize.y) / 2);

        Texture2D screenShot = new Texture2D((int)totalSize.x, (int)totalSize.y, TextureFormat.RGB24, false);
        screenShot.ReadPixels(new Rect(startPosition.x, startPosition.y, totalSize.x, totalSize.y), 0, 0);
        screenShot.Apply();

        byte[] bytes = screenShot.EncodeToPNG();
        // The temporary texture is destroyed as soon as the bytes are encoded, so repeated
        // captures do not accumulate textures.
        Destroy(screenShot);

        // The file is named after the holder and written directly inside the given folder.
        FileBrowserHelpers.WriteBytesToFile(path + "/" + certificateHolder.GetName + ".png", bytes);

        yield return new WaitForEndOfFrame();
        completeCallback?.Invoke();
    }
    
    /// <summary>
    /// Unlike the file variant, this capture does not reapply the photo option. It appends the file
    /// name and bytes to two parallel lists at the same position, and the caller decides where to
    /// write them.
    /// </summary>
    protected IEnumerator takeScreenShot(List<string> filePath, List<byte[]> fileData, CommonUtils.GenericCallback completeCallback)
    {
        RectTransform certificateTransform = certificateHolder.GetComponent<RectTransform>();
        // Wait to be sure that rendering is done
        yield return new WaitForEndOfFrame();

        Vector3[] corners = new Vector3[4];

        certificateTransform.GetWorldCorners(corners);

        Vector2 totalSize = corners[2] - corners[0];

        Vector2 startPosition = new Vector2((Screen.width - totalSize.x) / 2, (Screen.height - totalSize.y) / 2);

        // Take picture of specified area
        Texture2D screenShot = new Texture2D((int)totalSize.x, (int)totalSize.y, TextureFormat.RGB24, false);
        screenShot.ReadPixels(new Rect(startPosition.x, startPosition.y, totalSize.x, totalSize.y), 0, 0);
        screenShot.Apply();

        byte[] bytes = screenShot.EncodeToPNG();

        Destroy(screenShot);

        filePath.Add(certificateHolder.GetName + ".png");
        fileData.Add(bytes);

        yield return new WaitForEndOfFrame();
        completeCallback?.Invoke();
    }
    
    /// <summary>
    /// Maps the pixels into a texture whose width and height are swapped. For a 2-wide, 3-high
    /// source, pixel (i=0, j=0) lands at index 3-0-1=2 and pixel (1, 2) lands at 6-2-1=3. When
    /// clockwise is true, the source index is read from the opposite end of the array, which adds a
    /// half turn to the mapping.
    /// </summary>
    private Texture2D rotateTexture(Texture2D originalTexture, bool clockwise)
    {
        Color32[] original = originalTexture.GetPixels32();
        Color32[] rotated = new Color32[original.Length];
        int width = originalTexture.width;
        int height = originalTexture.height;

        for (int j = 0; j < height; j++)
        {
            for (int i = 0; i < width; i++)
            {
                int iRotated = (i + 1) * height - j - 1;
                int iOriginal = clockwise ? original.Length - 1 - (j * width + i) : j * width + i;
                rotated[iRotated] = original[iOriginal];
            }
        }

        Texture2D rotatedTexture = new Texture2D(height, width);
        rotatedTexture.SetPixels32(rotated);
        rotatedTexture.Apply();

        return rotatedTexture;
    }
}
