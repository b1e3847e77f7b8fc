/*
 * Runs a video panel: a URL is assigned, PlayVideo starts playback asynchronously through the
 * youtubePlayer component, and the panel then fills in the texture, durations and title before
 * resizing itself to the video's real aspect ratio. Layout is computed by the SetView overloads
 * from sizes cached in Awake, so Awake must run before any resize. Playback state and the
 * play/pause icons change together in setPlayPause, and ClearVideo returns both to the idle state.
 * Optional callbacks report the title and the end of the video to the owner.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using CommonLib;
using YoutubePlayer;

public class CustomVideoPlayer : MonoBehaviour
{
    [SerializeField] private RectTransform mySize;
    [SerializeField] private Text headerText;
    [SerializeField] private VideoPlayer videoPlayer;
    [SerializeField] private RawImage videoDisplay;
    [SerializeField] private RectTransform videoHolderSize;

    [SerializeField] private GameObject headerBar, bottomBar, playIcon, pauseIcon, playIconBig, pauseIconBig;
    [SerializeField] private Text videoTimeDisplay, videoTotalTime;
    [SerializeField] private YoutubePlayer.YoutubePlayer youtubePlayer;
    [SerializeField] private VideoPlayerProgress progressBar;
    [SerializeField] private VolumeBar volumeBar;
    [SerializeField] private VideoMetadata metadata;

    /// <summary>
    /// Original sizeDelta values from the scene, read once in Awake; the holder's ratio is the
    /// fallback aspect ratio for every later SetView call.
    /// </summary>
    private Vector2 myActualSize;
    private Vector2 videoHolderActualSize;
    private const int HEADER_HEIGHT = 70;
    private const int BOTTOM_BAR_HEIGHT = 120;
    private const int INNER_PANEL_PADDING = 16;

    private CommonUtils.GenericCallbackWithData onHeaderCallback;

    private CommonUtils.GenericCallback videoEndCallback;

    /// <summary>
    /// Caches the sizes before any SetView call alters them, then clears the panel so it starts
    /// empty.
    /// </summary>
    void Awake()
    {
        videoPlayer.targetCamera = Scene0Controller.Instance.MyCamera;
        myActualSize = mySize.sizeDelta;
        videoHolderActualSize = videoHolderSize.sizeDelta;

        YoutubeDl.ServerUrl = "https://video-service.example";
        ClearVideo();
    }

    /// <summary>
    /// Null is stored as an empty string, and metadata always receives the same URL the player
    /// holds.
    /// </summary>
    public string URL { 
        set
        {
            if(value == null)
            {
                youtubePlayer.youtubeUrl = "";
            }
            else
            {
                youtubePlayer.youtubeUrl = value;
            }

            metadata.VideoUrl = youtubePlayer.youtubeUrl;
        }
    }

    #region Set view
    /// <summary>
    /// Sets the view of the panel withing the given area. This panel will also scale itself to get the maximum width possible.
    /// </summary>
    /// <param name="maxWidth"></param>
    /// <param name="maxHeight"></param>
    /// <param name="showHeader"></param>
    /// <param name="showBottomBar"></param>
    /// <param name="aspectRatio">[x, y] or [w, h]</param>
    public void SetView(float maxWidth, float maxHeight, bool showHeader = true, bool showBottomBar = true, float aspectRatio = 0)
    {
        headerBar.SetActive(showHeader);
        bottomBar.SetActive(showBottomBar);
        // An aspect ratio within (-0.1, 0.1) counts as unset and falls back to the holder's
        // original height/width ratio.
        float screenRatio = aspectRatio < 0.1f && aspectRatio > -0.1f ? (videoHolderActualSize.y / videoHolderActualSize.x) : aspectRatio;
        float newWidth = maxWidth;

        float videoHolderWidth = newWidth - INNER_PANEL_PADDING;
        videoHolderSize.sizeDelta = new Vector2(videoHolderWidth, videoHolderWidth * screenRatio);
        float newHeight = videoHolderSize.sizeDelta.y + INNER_PANEL_PADDING + (showHeader ? HEADER_HEIGHT : 0) + (showBottomBar ? BOTTOM_BAR_HEIGHT : 0);

        // If the width-driven height overflows, the height is fixed instead and the width is
        // derived from it. Example: ratio 0.5625 and both bars shown give a chrome of 16+70+120 =
        // 206; with maxHeight 500 the inner height is 294, the holder width is 294/0.5625 ≈ 522.7
        // and the panel width is ≈ 538.7.
        if (newHeight > maxHeight)
        {
            newHeight = maxHeight;
            float maxInnerHeight = newHeight - (INNER_PANEL_PADDING + (showHeader ? HEADER_HEIGHT : 0) + (showBottomBar ? BOTTOM_BAR_HEIGHT : 0));
            videoHolderSize.sizeDelta = new Vector2(maxInnerHeight / screenRatio, maxInnerHeight);
            newWidth = videoHolderSize.sizeDelta.x + INNER_PANEL_PADDING;
        }

        mySize.sizeDelta = new Vector2(newWidth, newHeight);
        // Centres the holder vertically in the space left after padding, then shifts it by the
        // header height when the header is shown.
        ViewUtils.SetYPos(videoHolderSize,  (mySize.sizeDelta.y - INNER_PANEL_PADDING - videoHolderSize.sizeDelta.y) * 0.5f - (showHeader ? HEADER_HEIGHT : 0));
    }


    /// <summary>
    /// Same layout as the overload above, but it has no height limit: the panel height simply grows
    /// with the width times the ratio.
    /// </summary>
    public void SetView(int panelWidth, bool showHeader = true, bool showBottomBar = true, float aspectRatio = 0)
    {
        headerBar.SetActive(showHeader);
        bottomBar.SetActive(showBottomBar);
        float screenRatio = aspectRatio < 0.1f && aspectRatio > -0.1f ? (videoHolderActualSize.y / videoHolderActualSize.x) : aspectRatio;

        int videoHolderWidth = panelWidth - INNER_PANEL_PADDING;
        videoHolderSize.sizeDelta = new Vector2(videoHolderWidth, videoHolderWidth * screenRatio);
        float newHeight = videoHolderSize.sizeDelta.y + INNER_PANEL_PADDING + (showHeader ? HEADER_HEIGHT : 0) + (showBottomBar ? BOTTOM_BAR_HEIGHT : 0);

        mySize.sizeDelta = new Vector2(panelWidth, newHeight);
        ViewUtils.SetYPos(videoHolderSize, (mySize.sizeDelta.y - INNER_PANEL_PADDING - videoHolderSize.sizeDelta.y) * 0.5f - (showHeader ? HEADER_HEIGHT : 0));
    }
    #endregion

    public void SetOnVideoCallback(CommonUtils.GenericCallbackWithData onHeaderCallback, CommonUtils.GenericCallback videoEndCallback = null)
    {
        this.onHeaderCallback = onHeaderCallback;
        this.videoEndCallback = videoEndCallback;
    }

    #region UI Clicks
    /// <summary>
    /// Seeks back 10 seconds, clamped at 0. It does nothing until the player is prepared.
    /// </summary>
    public void OnLeftArrowClick()
    {
        if (youtubePlayer.VideoPlayer.isPrepared)
        {
            AudioObject.Instance.PlayButtonClick();
            double time = youtubePlayer.VideoPlayer.time;
            time -= 10;
            if (time < 0)
                time = 0;
            youtubePlayer.VideoPlayer.time = time;
        }
    }

    public void OnRightArrowClick()
    {
        if (youtubePlayer.VideoPlayer.isPrepared)
        {
            AudioObject.Instance.PlayButtonClick();
            double time = youtubePlayer.VideoPlayer.time;
            time += 10;
            // Clamps the seek so it does not go past the end of the video.
            if (time > youtubePlayer.VideoPlayer.length)
                time = youtubePlayer.VideoPlayer.length;
            youtubePlayer.VideoPlayer.time = time;
        }
    }

    public void OnPlayButton()
    {
        AudioObject.Instance.PlayButtonClick();
        setPlayPause();
    }
    #endregion

    /// <summary>
    /// async void, so callers cannot await this method or catch its errors. A failed start only
    /// logs the error and hides the busy cursor, leaving the rest of the UI untouched.
    /// </summary>
    public async void PlayVideo(bool handleAspectRatio = false)
    {
        PopupLayer.Instance.ShowBusyCursor(0.0f, PopupLayer.BusyCursorType.PlayerJoin);

        try
        {
            await youtubePlayer.PlayVideoAsync();
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
            PopupLayer.Instance.HideBusyCursor(PopupLayer.BusyCursorType.PlayerJoin);
            return;
        }
        videoDisplay.texture = videoPlayer.texture;

        videoTotalTime.text = Utilities.GetLeftOverTimeDisplay((long)(youtubePlayer.VideoPlayer.length * 1000), true, true, true);

        progressBar.VideoPlayerLength = youtubePlayer.VideoPlayer.length;

       
        // Pausing first makes the setPlayPause toggle below take its Play branch, so playback
        // resumes with the pause icon showing.
        videoPlayer.Pause();

        setPlayPause();

        // Relayouts with the texture's real height/width ratio, keeping the current panel width
        // and bar visibility.
        onVideoAspectRatio(videoPlayer.texture.height * 1.0f / videoPlayer.texture.width);
        // Removing the handler before adding it keeps a single subscription when PlayVideo is
        // called more than once.
        videoPlayer.loopPointReached -= onLoopPointReached;
        videoPlayer.loopPointReached += onLoopPointReached;

        headerText.text = metadata.Metadata.Title;
        if (onHeaderCallback != null)
        {
            onHeaderCallback(metadata.Metadata.Title);
        }

        PopupLayer.Instance.HideBusyCursor(PopupLayer.BusyCursorType.PlayerJoin);
    }

    private void onLoopPointReached(VideoPlayer source)
    {
        if(videoEndCallback != null)
        {
            videoEndCallback();
        }
    }

    private void onVideoAspectRatio(object aspectRatio)
    {
        SetView((int)mySize.sizeDelta.x, headerBar.activeSelf, bottomBar.activeSelf, (float)aspectRatio);
    }


    /// <summary>
    /// Toggles playback. Show stays true when playback is started or when no player exists, and
    /// that turns on the pause icon.
    /// </summary>
    private void setPlayPause()
    {
        bool show = true;

        if (youtubePlayer.VideoPlayer != null)
        {
            if (youtubePlayer.VideoPlayer.isPlaying)
            {
                show = false;
                youtubePlayer.VideoPlayer.Pause();
            }
            else
            {
                youtubePlayer.VideoPlayer.Play();
            }
        }

        playIcon.SetActive(!show);
        pauseIcon.SetActive(show);
    }

    /// <summary>
    /// Refreshes the elapsed-time label every frame, converting seconds to milliseconds for the
    /// formatter.
    /// </summary>
    void Update()
    {
        videoTimeDisplay.text = Utilities.GetLeftOverTimeDisplay((long)(youtubePlayer.VideoPlayer.time * 1000), true, true, true);
    }

    public Vector2 GetMySize { get { return mySize.sizeDelta; } }

    private void OnDestroy()
    {
        ClearVideo();
    }

    /// <summary>
    /// Resets the URL, metadata, labels and icons to the idle state. It stops playback only when a
    /// player instance exists.
    /// </summary>
    public void ClearVideo()
    {
        URL = "";
        headerText.text = "";
        videoTimeDisplay.text = "00:00";
        videoTotalTime.text = "00:00";

        if (youtubePlayer.VideoPlayer != null) { 
            youtubePlayer.VideoPlayer.Stop();
        }
        playIcon.SetActive(true);
        pauseIcon.SetActive(false);
    }
}
