/*
 * Shows one video stream in a RawImage under a player view's video holder, and can start the call
 * through its owning layer. Frames passed to UpdateTexture are copied into a Texture2D that is
 * rebuilt when the frame size changes. The first frame after StretchVideo is set resizes the view
 * to the frame's aspect ratio. When the video is switched off, or a frame or the image is missing,
 * the object is hidden. A missing frame or image also resets ConnectionId.
 */
using UnityEngine;
using Byn.Awrtc;
using UnityEngine.UI;

public class WebRTCSingleVideoCall : MonoBehaviour{

    [SerializeField]
    private RectTransform mySize;

    [SerializeField]
    private RawImage videoCallImage;

    private Texture2D mVideoTexture;

    private bool switchOffVideo;

    public WebRTCVideoCallLayer MyVideoLayer { private get; set; }

    public bool StretchVideo { private get; set;}

    private BasePlayerView videoPlayerParent;

    /// <summary>
    /// Setting the parent moves this object under the parent's video holder with local values kept.
    /// It then copies the holder size and stretch flag and registers MyVideoLayer with the parent,
    /// so MyVideoLayer should be set before this.
    /// </summary>
    public BasePlayerView VideoPlayerParent
    {
        get { return videoPlayerParent; }
        set {
            videoPlayerParent = value;
            transform.SetParent(videoPlayerParent.VideoHolder , false);
            SetSize = videoPlayerParent.VideoHolderSize;
            StretchVideo = videoPlayerParent.StretchVideo;
            videoPlayerParent.SetVideoCall(MyVideoLayer);
        }
    }

    public bool IsRemoteVideo
    {
        set {
            // A false value mirrors the view horizontally by using an x scale of -1.
            transform.localScale = new Vector3(value ? 1: -1 ,1);
        }
    }

    public ConnectionId ConnectionId {
        set;
        get;
    } = ConnectionId.INVALID;

    public Vector2 SetSize
    {
        set { mySize.sizeDelta = value; }
    }

    public void RemoveExtraVideos()
    {
        // i and _m advance together, so i is simply the child index. Destroy is deferred to the
        // end of the frame, so childCount and the indices stay stable during the loop. Every
        // holder child except this object is destroyed.
        int childs = videoPlayerParent.VideoHolder.childCount;
        int i = 0;

        for(int _m = 0; _m < childs; _m++)
        {
            if (this.transform.Equals(videoPlayerParent.VideoHolder.GetChild(i)))
            {
                i++;
                continue;
            }
            GameObject.Destroy(videoPlayerParent.VideoHolder.GetChild(i).gameObject);
            i++;
        }
    }

    public void SwitchOffVideo(bool switchOff)
    {
        try
        {
            switchOffVideo = switchOff;

            if (VideoPlayerParent is CoachingPlayerView)
                ((CoachingPlayerView)VideoPlayerParent).OnCoachVideoOff(switchOff);

            if (switchOff)
            {
                gameObject.SetActive(false);
            }
            // This re-arms the one-time aspect resize for the next frame that is shown.
            StretchVideo = true;
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message + "\n" + e.StackTrace);

        }
    }

    public void UpdateTexture(IFrame frame)
    {

        // While switched off, incoming frames only keep the object hidden.
        if (switchOffVideo && frame != null) {

            if (!ViewUtils.IsNullOrDestroyed(this))
            {
                gameObject.SetActive(false);
            }
            return;
        }

        if (videoCallImage != null && frame != null)
        {
            // This shows the view again after a switch-off or a missing frame once frames arrive.
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
            UpdateTexture(ref mVideoTexture, frame);
            videoCallImage.texture = mVideoTexture;
            videoCallImage.transform.localRotation = Quaternion.Euler(0, 0, frame.Rotation);

            if (StretchVideo)
            {
                // For a rotation of 90 or 270 the frame's sides swap. Example: a 640x480 frame at
                // 0 gives 1.333, so a 300x300 view becomes 400x300. The same frame at 90 gives
                // 0.75, so the height becomes 300 / 0.75 = 400, for 300x400.
                float stretchAspectRatio = frame.Rotation % 180 == 0 ? frame.Width * 1f / frame.Height : frame.Height * 1f / frame.Width;
                if (stretchAspectRatio < 1)
                {
                    SetSize = new Vector2(mySize.sizeDelta.x, (mySize.sizeDelta.x / stretchAspectRatio));
                }
                else
                {
                    SetSize = new Vector2(mySize.sizeDelta.y * stretchAspectRatio, mySize.sizeDelta.y);
                }
                // Clearing the flag limits the resize to one frame until the flag is set again.
                StretchVideo = false;

                //Frames are available. Decide it's resolution based on aspect ratio
            }
        }
        else
        {
            ConnectionId = ConnectionId.INVALID;
            if (!ViewUtils.IsNullOrDestroyed(this))
            {
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// This returns true only when a new texture was created. A size mismatch destroys the old one
    /// first, and both format cases create RGBA32. The buffer is loaded raw, so it must match that
    /// size and format.
    /// </summary>
    protected bool UpdateTexture(ref Texture2D tex, IFrame frame)
    {
        bool flag = false;
        if (tex != null)
        {
            if (tex.width != frame.Width ||
                tex.height != frame.Height)
            {
                Destroy(tex);
                tex = null;
            }
        }

        if (tex == null)
        {
            flag = true;
            Debug.Log("Creating new texture with resolution " + frame.Width + "x" + frame.Height + " Format:" + frame.Format);
            switch (frame.Format)
            {
                case FramePixelFormat.ABGR:
                    tex = new Texture2D(frame.Width, frame.Height, TextureFormat.RGBA32, false);
                    break;
                default:
                    tex = new Texture2D(frame.Width, frame.Height, TextureFormat.RGBA32, false);
                    break;
            }
            tex.wrapMode = TextureWrapMode.Clamp;
        }
        tex.LoadRawTextureData(frame.Buffer);
        tex.Apply();
        return flag;
    }

    /// <summary>
    /// This configures the owning layer with the chosen device, audio and video on, ideal 320x240
    /// at 30 fps, and auto-rejoin. SetupCall runs before any Join, and Join is skipped when canJoin
    /// is false.
    /// </summary>
    public void SetupVideoCall(string videoDeviceName, bool canJoin = true)
    {
        MyVideoLayer.SetVideoDevice(videoDeviceName);
        MyVideoLayer.SetAudio(true);
        MyVideoLayer.SetVideo(true);
        int width = 320;
        int height = 240;
        int maxFramerate = 30;

        MyVideoLayer.SetIdealResolution(width, height);
        MyVideoLayer.SetIdealFps(maxFramerate);

        MyVideoLayer.SetAutoRejoin(true, 0.1f);
        MyVideoLayer.SetupCall();
        if (canJoin)
        {
            MyVideoLayer.Join();   
        }
    }

    public Texture2D GetVideoTexture
    {
        // This is the image's current texture cast to Texture2D. VideoCallHandler checks its size
        // to tell a real camera feed from a fallback.
        get { return (Texture2D)videoCallImage.texture; }
    }
}
