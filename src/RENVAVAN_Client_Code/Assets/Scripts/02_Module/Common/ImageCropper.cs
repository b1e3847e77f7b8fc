/*
 * Runs a popup that either shows a live camera feed and captures a frame, or lets the user pan and
 * zoom an image behind a fixed crop frame and then crops it. Both paths hand the resulting texture
 * to the upload callback and close. The actual image and the cropped preview are always given the
 * same size and position. Dragging through MouseDown, MouseDrag and MouseUp, and zooming with the
 * wheel in Update, all pass through repositionImages, which keeps the image covering the frame.
 * Multi-touch is forced on while the popup is shown, and hidePopup(bool) restores the earlier
 * setting.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Messages;
using DG.Tweening;
using CommonLib;
using CommonLib.EventMessages_GameObject;
using CommonLib.WaitForUnity;

public class ImageCropper : BasePopup
{
    /// <summary>
    /// Bound passed to ViewUtils.SetStretchSize when the border is resized to follow the image's
    /// aspect ratio.
    /// </summary>
    const int HOLDER_MAX_SIZE = 570;
    /// <summary>
    /// Extra margin the image must extend past the crop frame; 0 lets its edges line up exactly
    /// with the frame's.
    /// </summary>
    const int SIZE_THRESHOLD = 0;

    [SerializeField]
    private RectTransform imageBorder;
    [SerializeField]
    private RectTransform actualImageTransform;
    [SerializeField]
    private RectTransform croppedImageTransform;
    [SerializeField]
    private RectTransform cropHolderTransform;
    [SerializeField]
    private Image actualImage;
    [SerializeField]
    private Image croppedImage;
    [SerializeField]
    private Image imageBG;
    [SerializeField]
    private GameObject cropButton;
    [SerializeField]
    private GameObject captureButton;
    [SerializeField]
    private RawImage cameraImage;
    private Texture2D actualImageTexture;
    private bool mouseDown = false;
    private Vector2 mouseDownPosition;
    private Vector2 currentImagePosition;
    private WebCamTexture webCamTexture;
    private ImageHandler.UploadImageCallback uploadImageCallback;

    private bool multiTouchEnabled;

    public override void showPopup(float autoCloseInSeconds = 0)
    {
        // Stored so hidePopup(bool) can put back the caller's setting.
        multiTouchEnabled = Input.multiTouchEnabled;
        Input.multiTouchEnabled = true;
        base.showPopup(autoCloseInSeconds);
    }

    public override void hidePopup(bool hardClose)
    {
        Input.multiTouchEnabled = multiTouchEnabled;
        base.hidePopup(hardClose);
    }

    public void OpenAsCameraView(ImageHandler.UploadImageCallback uploadCallback)
    {
        uploadImageCallback = uploadCallback;
        cropButton.SetActive(false);
        cameraImage.gameObject.SetActive(true);
        actualImage.gameObject.SetActive(false);
        croppedImage.gameObject.SetActive(false);

        // Uses the default camera, which runs until hidePopup() stops and destroys it.
        webCamTexture = new WebCamTexture();
        cameraImage.texture = webCamTexture;
        cameraImage.material.mainTexture = webCamTexture;
        webCamTexture.Play();
    }
    
    public void OnCaptureClick()
    {
		AudioObject.Instance.PlayButtonClick();
        // Copies the current frame at the camera's resolution; this path applies no crop.
        Texture2D imageTaken = new Texture2D(webCamTexture.width, webCamTexture.height);
        imageTaken.SetPixels(webCamTexture.GetPixels());
        imageTaken.Apply();
        if(uploadImageCallback != null)
        {
            uploadImageCallback(imageTaken);
        }
        hidePopup();        
    }

    /// <summary>
    /// Centres both images and shows the texture at its native pixel size, scaling it up if needed
    /// so that each side exceeds the crop frame by at least 10. For example, a 300x600 image under
    /// a 400x400 frame gets scale max(410/300, 410/600) ≈ 1.367 and becomes 410x820.
    /// </summary>
    public void UploadImageForCrop(Texture2D uploadedImage, bool resizeBorderToMaintainAspectRatio, Sprite imageBGSprite, ImageHandler.UploadImageCallback uploadCallback)
    {
        uploadImageCallback = uploadCallback;
        cropButton.SetActive(true);
        cameraImage.gameObject.SetActive(false);
        actualImage.gameObject.SetActive(true);
        croppedImage.gameObject.SetActive(true);
        croppedImageTransform.localPosition = new Vector3();
        actualImageTransform.localPosition = new Vector3();

        actualImageTexture = uploadedImage;
        Sprite imageSprite = Sprite.Create(actualImageTexture, new Rect(0, 0, actualImageTexture.width, actualImageTexture.height), new Vector2(0, 0));
        actualImage.sprite = imageSprite;
        actualImage.SetNativeSize();

        if (resizeBorderToMaintainAspectRatio)
        {
            ViewUtils.SetSize(imageBorder.transform, actualImage.preferredWidth, actualImage.preferredHeight);
            ViewUtils.SetStretchSize(imageBorder, HOLDER_MAX_SIZE, HOLDER_MAX_SIZE);
        }

        if (imageBGSprite == null)
        {
            imageBG.gameObject.SetActive(false);
        }
        else
        {
            imageBG.gameObject.SetActive(true);
            imageBG.sprite = imageBGSprite;
        }

        if (actualImageTransform.sizeDelta.x < cropHolderTransform.rect.width + 10 || actualImageTransform.sizeDelta.y < cropHolderTransform.rect.height + 10)
        {
            float widthScale = (cropHolderTransform.rect.width + 10) / actualImageTransform.sizeDelta.x;
            float heightScale = (cropHolderTransform.rect.height + 10) / actualImageTransform.sizeDelta.y;
            float imageScale = widthScale > heightScale ? widthScale : heightScale;
            actualImageTransform.sizeDelta = new Vector2(actualImageTransform.sizeDelta.x * imageScale, actualImageTransform.sizeDelta.y * imageScale);
        }

        // This size becomes the zoom baseline, and a scale value of 1 means exactly this size.
        currentImageSize = actualImageTransform.sizeDelta;
        currentImageScaleValue = 1;
        croppedImage.sprite = imageSprite;
        croppedImageTransform.sizeDelta = currentImageSize;
    }

    /// <summary>
    /// Records the pointer and image positions so a drag moves the image by the pointer's offset
    /// from the press point.
    /// </summary>
    public void MouseDown()
    {
        mouseDown = true;
        mouseDownPosition = Input.mousePosition;
        currentImagePosition = actualImageTransform.localPosition ;
    }

    public void MouseDrag()
    {
        if (mouseDown)
        {
            Vector2 currentMousePosition = Input.mousePosition;
            Vector2 mouseDifferencePosition = new Vector2(currentMousePosition.x - mouseDownPosition.x, currentMousePosition.y - mouseDownPosition.y);
            float xPos = currentImagePosition.x + mouseDifferencePosition.x;
            float yPos = currentImagePosition.y + mouseDifferencePosition.y;
            repositionImages(xPos, yPos);
        }
    }

    public void MouseUp()
    {
        mouseDown = false;
    }


    public void OnCropClick()
    {
        AudioObject.Instance.PlayButtonClick();
        Texture2D croppedImageTexture = cropImage(actualImageTransform, actualImageTexture);
        actualImage.gameObject.SetActive(false);
        if (uploadImageCallback != null)
        {
            uploadImageCallback(croppedImageTexture);
        }
        hidePopup();
    }

    /// <summary>
    /// Treats the displayed image size as pixel dimensions. It blits the source into a temporary
    /// linear render texture to get a readable copy, rescales that copy bilinearly to the on-screen
    /// size, and reads the frame-sized block.
    /// </summary>
    private Texture2D cropImage(RectTransform imageTransform, Texture2D imageTexture)
    {

        int border = (int)Mathf.Round(cropHolderTransform.rect.width);
        int border2 = (int)Mathf.Round(cropHolderTransform.rect.height);

        // Bottom-left of the block, measured as if the frame were centred on the image's parent
        // origin: an 820-wide image at x -100 under a 400 frame gives (820-400)/2+100 = 310.
        // Negative values clamp to 0.
        int pixelWidth = (int)((imageTransform.sizeDelta.x - border) * 0.5f - imageTransform.localPosition.x);
        pixelWidth = pixelWidth < 0 ? 0 : pixelWidth;
        int pixelHeight = (int)((imageTransform.sizeDelta.y - border2) * 0.5f - imageTransform.localPosition.y);
        pixelHeight = pixelHeight < 0 ? 0 : pixelHeight;

        RenderTexture originalImage = RenderTexture.GetTemporary(imageTexture.width, imageTexture.height, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
        Graphics.Blit(imageTexture, originalImage);
        // The previously active render texture is put back after ReadPixels so other rendering
        // keeps its target.
        RenderTexture previous = RenderTexture.active;

        RenderTexture.active = originalImage;
        Texture2D finalTexture = new Texture2D(imageTexture.width, imageTexture.height);
        finalTexture.ReadPixels(new Rect(0, 0, originalImage.width, originalImage.height), 0, 0);
        finalTexture.Apply();
        RenderTexture.active = previous;
        RenderTexture.ReleaseTemporary(originalImage);

        // Rescaled in place to the on-screen size so one frame unit maps to one pixel.
        TextureScale.Bilinear(finalTexture, (int)imageTransform.sizeDelta.x, (int)imageTransform.sizeDelta.y);
        Color[] pix = finalTexture.GetPixels(pixelWidth, pixelHeight, border, border2);
        Texture2D croppedImage = new Texture2D(border, border2);
        croppedImage.SetPixels(pix);
        croppedImage.Apply();

        // Leaves the preview showing the cropped result at its native size.
        cameraImage.gameObject.SetActive(false);
        actualImage.gameObject.SetActive(false);
        this.croppedImage.gameObject.SetActive(true);
        this.croppedImage.sprite = Sprite.Create(croppedImage, new Rect(0, 0, croppedImage.width, croppedImage.height), new Vector2());
        this.croppedImage.SetNativeSize();

        return croppedImage;
    }

    public void OnCancelClick()
    {
        AudioObject.Instance.PlayButtonClick();
        hidePopup();
    }

    /// <summary>
    /// Stops and destroys the camera texture if one was started, then closes.
    /// </summary>
    public override void hidePopup()
    {
        if (webCamTexture != null)
        {
            webCamTexture.Stop();
            Destroy(webCamTexture);
        }
        base.hidePopup();
    }

    void Update()
    {
        if(Input.mouseScrollDelta.y < 0f || 
           Input.mouseScrollDelta.y > 0f)
        {
            // A wheel delta of 1 changes the scale by 0.1 relative to the baseline, e.g. from 1.0
            // to 1.1.
            resizeImage(currentImageScaleValue + Input.mouseScrollDelta.y/10);
        }
    }

    /// <summary>
    /// Rebases zoom on the current size and records the distance between two fingers; it reads
    /// touches 0 and 1, so at least two touches must be active.
    /// </summary>
    private void pinchStart()
    {
        currentImageSize = actualImageTransform.sizeDelta;
        currentFingerDistance = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);
    }

    bool isPinching;
    float currentFingerDistance;
    float currentImageScaleValue;
    Vector2 currentImageSize;

    /// <summary>
    /// Scales the baseline uniformly, then clamps each side to the frame, recomputing the scale
    /// from the clamped side so the aspect ratio holds. For example, a 410x820 baseline under a
    /// 400x400 frame at scale 0.9 gives 369 wide, which is clamped to 400 (scale ≈ 0.976), making
    /// the height 800.
    /// </summary>
    private void resizeImage(float imageScale)
    {
        Vector2 finalImageSize = new Vector2(currentImageSize.x * imageScale, currentImageSize.y * imageScale);
        if(finalImageSize.x < cropHolderTransform.rect.width + SIZE_THRESHOLD)
        {
            finalImageSize.x = cropHolderTransform.rect.width + SIZE_THRESHOLD;
            imageScale = finalImageSize.x/currentImageSize.x;
            finalImageSize.y = currentImageSize.y * imageScale;
        }

        if (finalImageSize.y < cropHolderTransform.rect.height + SIZE_THRESHOLD)
        {
            finalImageSize.y = cropHolderTransform.rect.height + SIZE_THRESHOLD;
            imageScale = finalImageSize.y / currentImageSize.y;
            finalImageSize.x = currentImageSize.x * imageScale;
        }

        currentImageScaleValue = imageScale;
        actualImageTransform.sizeDelta = finalImageSize;
        croppedImageTransform.sizeDelta = finalImageSize;

        // A smaller image may no longer cover the frame at its old position, so the position is
        // clamped again.
        repositionImages(actualImageTransform.localPosition.x, actualImageTransform.localPosition.y);
    }

    /// <summary>
    /// Moves the proposed centre so that no image edge falls inside the matching frame edge, then
    /// moves both images together. For example, with an 820-wide image and a 400 frame centred at
    /// 0, any x above 210 becomes 210 and any x below -210 becomes -210.
    /// </summary>
    private void repositionImages(float xPos, float yPos)
    {
        float widthby2 = actualImageTransform.sizeDelta.x * 0.5f;
        float heightby2 = actualImageTransform.sizeDelta.y * 0.5f;

        float left = xPos - widthby2;
        float right = xPos + widthby2;
        float top = yPos + heightby2;
        float bottom = yPos - heightby2;


        float leftBorder = cropHolderTransform.localPosition.x - (cropHolderTransform.rect.width * 0.5f + SIZE_THRESHOLD);
        float rightBorder = cropHolderTransform.localPosition.x + (cropHolderTransform.rect.width * 0.5f + SIZE_THRESHOLD);
        float topBorder = cropHolderTransform.localPosition.y + (cropHolderTransform.rect.height * 0.5f + SIZE_THRESHOLD);
        float bottomBorder = cropHolderTransform.localPosition.y - (cropHolderTransform.rect.height * 0.5f + SIZE_THRESHOLD);

        if (left > leftBorder)
        {
            xPos = leftBorder + widthby2;
        }
        else if (right < rightBorder)
        {
            xPos = rightBorder - widthby2;
        }

        if (top < topBorder)
        {
            yPos = topBorder - heightby2;
        }
        else if (bottom > bottomBorder)
        {
            yPos = bottomBorder + heightby2;
        }
        
        actualImageTransform.localPosition = new Vector3(xPos, yPos);
        croppedImageTransform.localPosition = actualImageTransform.localPosition;
    }
}
