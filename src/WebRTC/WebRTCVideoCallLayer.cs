/*
 * Runs a multi-party WebRTC conference in which every player both listens on its own server, named
 * from roomName plus its player id, and connects out to other players' servers. Each participant
 * is shown by a WebRTCSingleVideoCall holder in videoCallList, bound to a BasePlayerView, and the
 * local player's holder is kept at index 0. Update pumps the media network every frame: it checks
 * configuration state, feeds queued events to HandleNetworkEvent, pulls frames per connection in
 * HandleMediaEvents and flushes. When a connection opens, each side sends its player id as text,
 * and the receiver binds that connection to the holder with the matching id. SetupCall must run
 * before Join, and failures reset the call and may rejoin through a delayed coroutine.
 */
using System;
using System.Collections.Generic;
using Byn.Awrtc;
using Byn.Awrtc.Unity;
using Byn.Awrtc.Native;
using UnityEngine;
using Byn.Unity.Examples;
using Byn.Awrtc.Base;
using System.Timers;
using System.Collections;
using CommonLib;
using VacuumShaders.TextureExtensions;

public class WebRTCVideoCallLayer : BaseVideoCallLayer
{
    /// <summary>
    /// Released through FreeAll whenever CleanupCall runs.
    /// </summary>
    [SerializeField] FrameProcessor frameProcessor;
    /// <summary>
    /// Template holder: Awake puts it first in the list, and setupVideoCallList and AddNewParent
    /// instantiate copies of it for additional players.
    /// </summary>
    [SerializeField] WebRTCSingleVideoCall singleVideoCall;
    /// <summary>
    /// One holder per player view, matched by index to the parent list; index 0 gets
    /// SetupVideoCall, is marked live on ServerInitialized and receives frames fetched with an
    /// invalid connection id.
    /// </summary>
    List<WebRTCSingleVideoCall> videoCallList = new List<WebRTCSingleVideoCall>();

    /// <summary>
    /// Delays errorCallback by about two seconds: the timer stops itself on its own thread, and
    /// Update, on the main thread, invokes the callback once it sees the timer disabled.
    /// </summary>
    System.Timers.Timer errorHandlingTimer;
    /// <summary>
    /// Set only by the shrinking setCallData overload; while set, its texture is resized every
    /// frame and pushed as the local camera feed.
    /// </summary>
    WebRTCSingleVideoCall dummyVideoHolder;
    /// <summary>
    /// Join truncates roomName to this many characters before building server names.
    /// </summary>
    public const int MAX_CODE_LENGTH = 256;
    protected IMediaNetwork mediaNetwork;
    protected MediaConfig mMediaConfig;
    /// <summary>
    /// Set after StartServer; Update clears it once the configuration state leaves InProgress, and
    /// InternalJoin refuses to start while it is set.
    /// </summary>
    bool waitForConfigure;
    /// <summary>
    /// Decides whether InternalResetCall schedules CoroutineRejoin; ResetCall clears it, error
    /// paths set it through SetAutoRejoin.
    /// </summary>
    bool mAutoRejoin;
    /// <summary>
    /// Seconds of real time CoroutineRejoin waits before setting the call up again.
    /// </summary>
    float mRejoinTime = 2f;
    UnityVideoInput nativeVideo;
    /// <summary>
    /// Target size of the pushed local frame: the width is fixed at VIDEO_SIZE_THRESHOLD and the
    /// height keeps the source aspect, so a 640x480 source gives 200x150.
    /// </summary>
    float videoWidth;
    float videoHeight;
    const int FPS = 30;
    public const float VIDEO_SIZE_THRESHOLD = 200f;
    const string RESIZED_CAMERA_NAME = "resizedCamera";
    const bool READ_REVERSE = true;
    /// <summary>
    /// Keeps ConnectionFailed events that arrive within the 10 second retry delay from scheduling
    /// more than one retry pass.
    /// </summary>
    bool tryingToReconnectAgain;
    const int ROTATION = 0;
    const int VIDEO_STREAM_RATE = 1;
    /// <summary>
    /// Stepped modulo VIDEO_STREAM_RATE; with that constant at 1, (x + 1) % 1 is always 0, so
    /// frames are pushed and read on every Update.
    /// </summary>
    int videoStreamRate;
    /// <summary>
    /// Output of the per-frame resize; it is destroyed and replaced each time a frame is pushed.
    /// </summary>
    Texture2D resizedTexture;
    const int CONNECTION_TRY_THRESHOLD = 10;
    /// <summary>
    /// Retry attempts per remote player id from the ConnectionFailed handler; an entry is removed
    /// when that player's id message arrives.
    /// </summary>
    Dictionary<long, int> connectionTryCount = new Dictionary<long, int>();

    protected virtual void Awake()
    {
        // A 0x0 placeholder so the first Destroy in Update always has a texture to destroy.
        resizedTexture = new Texture2D(0, 0);
        singleVideoCall.MyVideoLayer = this;
        videoCallList.Add(singleVideoCall);

        // Built once and then changed in place by SetupCall and the setters before each Configure.
        mMediaConfig = CreateMediaConfig();
    }

    // Use this for initialization
    protected virtual void Start()
    {
        // Initialisation finishes asynchronously, and exactly one of the two callbacks reports the
        // outcome.
        UnityCallFactory.EnsureInit(OnCallFactoryReady, OnCallFactoryFailed);
    }

    protected virtual void OnCallFactoryReady()
    {
        UnityCallFactory.Instance.RequestLogLevel(UnityCallFactory.LogLevel.Info);

        // Blanks every holder's texture so nothing stale is drawn before a call starts.
        clearAllVideos();
    }

    protected virtual void OnCallFactoryFailed(string error)
    {
        Debug.LogError(nameof(CallApp) + " can't start. The " +
            nameof(UnityCallFactory) + " failed to initialize with following error: " + error);
    }

    void OnDestroy()
    {
        // Disposes the media network so native call resources are released with this component.
        CleanupCall();
    }

    protected void Update()
    {
        NetworkEvent netEvent;

        // The local feed is pushed only while video is on, or while the local player is
        // highlighted even with video switched off.
        if (!SwitchOffVideo || highlightedPlayer)
        {
            videoStreamRate = (videoStreamRate + 1) % VIDEO_STREAM_RATE;
            if (videoStreamRate == 0)
            {
                // nativeVideo is assigned only in the shrinking setCallData overload, so in the
                // other modes nothing is pushed here.
                if (dummyVideoHolder != null && nativeVideo != null)
                {
                    Texture2D dummyVideoTexture = dummyVideoHolder.GetVideoTexture;

                    // The previous frame's resized texture is destroyed before ResizePro assigns a
                    // new one through its out parameter.
                    Destroy(resizedTexture);
                    TextureResizePro.ResizePro(dummyVideoTexture, (int)videoWidth, (int)videoHeight, out resizedTexture);
                    // Pushes the frame under the device name registered by AddDevice, which is
                    // also the name passed as the video device to SetupVideoCall.
                    nativeVideo.UpdateFrame(RESIZED_CAMERA_NAME, resizedTexture, ROTATION, READ_REVERSE);

                }
            }
        }

        if (mediaNetwork != null)
        {
            try
            {         
                // The network must be updated before its configuration state and event queue are
                // read in this frame.
                mediaNetwork.Update();
                if (waitForConfigure)
                {
                    //Check if we have to still wait for a configuration
                    if(mediaNetwork.GetConfigurationState() != MediaConfigurationState.InProgress)
                    {
                        //found one - check if it was successfull this will throw an exception if an error happend
                        if (mediaNetwork.GetConfigurationState() != MediaConfigurationState.Success)
                        {
                            //show error
                            waitForConfigure = false;
                            // A failed configuration leaves waitForConfigure cleared, then resets
                            // with auto rejoin at the default 2 second delay.
                            string error = mediaNetwork.GetConfigurationError();
                            Debug.LogError("Media configuration failed. Stopping app. Error info: " + error);
                            SetAutoRejoin(true);
                            InternalResetCall();
                        }
                        else
                        {
                            //everything is fine
                            waitForConfigure = false;
                        }
                    }                    
                }
                //Handle events until there are no more events
                while (mediaNetwork != null && mediaNetwork.Dequeue(out netEvent))
                {
                    // The loop rechecks mediaNetwork because a handler such as ServerInitFailed
                    // can reset the call and set the network to null mid-loop.
                    HandleNetworkEvent(netEvent);
                }
                HandleMediaEvents();
                if (mediaNetwork != null)
                {
                    // Guarded again, since event or frame handling may have disposed the network
                    // during this frame.
                    mediaNetwork.Flush();
                }
            }
            catch (Exception ex)
            {
                // Any exception from the network, from event handling or from parsing a received
                // id resets the call with auto rejoin.
                Debug.LogError(ex.Message + "\n" + ex.StackTrace);
                SetAutoRejoin(true);
                InternalResetCall();
            }

            // The timer starts on the first frame that sees a pending errorCallback; its 2000 ms
            // Elapsed handler only stops the timer.
            if (errorCallback != null && errorHandlingTimer == null)
            {
                errorHandlingTimer = new System.Timers.Timer();
                errorHandlingTimer.Interval = 2000;
                errorHandlingTimer.Elapsed += (sender, e) =>
                {
                    errorHandlingTimer.Stop();
                };
                errorHandlingTimer.Start();
            }
            else if (errorHandlingTimer != null && errorHandlingTimer.Enabled == false)
            {
                // The timer is cleared before invoking, so a later errorCallback can start a fresh
                // timer; the callback thus runs about 2 s late, on the main thread.
                errorHandlingTimer = null;
                errorCallback?.Invoke();
                errorCallback = null;
            }

        }
    }

    public override void HandleSwitchOffView(bool switchOff, long playerID)
    {
        foreach (WebRTCSingleVideoCall videoCall in videoCallList)
        {
            if (videoCall.VideoPlayerParent != null && videoCall.VideoPlayerParent.PlayerID == playerID)
            {
                mMediaConfig.Video = !switchOff;
                // Only the first holder bound to this player id is switched.
                videoCall.SwitchOffVideo(switchOff);
                break;
            }
        }
    }

    protected override void setCallData(BasePlayerView videoParent, float volume)
    {
        // Single-holder mode: no shrunk local feed, and holder 0 is prepared as a remote view
        // sized from the given parent.
        dummyVideoHolder = null;
        videoCallList[0].MyVideoLayer = this;
        videoCallList[0].SetSize = videoParent.VideoHolderSize;
        videoCallList[0].StretchVideo = videoParent.StretchVideo;
        videoCallList[0].IsRemoteVideo = true;
        videoCallList[0].UpdateTexture((IFrame)null);
        // A null device and canJoin false are passed to SetupVideoCall on holder 0.
        callSetupVideoCallAfterInitialization(null, false, volume);
        Append("Creating Dummy Video Layer");
    }

    protected override void setCallData(WebRTCSingleVideoCall dummyVideoHolder, List<BasePlayerView> parentList, float volume)
    {
        // Moves this layer a full screen width to the right, off the visible area, since its
        // pixels are only pushed through nativeVideo.
        transform.localPosition = new Vector3(GameConstants.TOTAL_SCREEN_WIDTH, 0);

        this.dummyVideoHolder = dummyVideoHolder;
        // The holder list is rebuilt before the source texture is read for sizing.
        setupVideoCallList(parentList);
        Texture2D dummyVideoTexture = this.dummyVideoHolder.GetVideoTexture;

        // Scale chosen so the width becomes 200: a 1280x720 source gives 200/1280 = 0.15625 and a
        // height of 112.5, cast to 112 when passed on.
        float videoHeightScale = VIDEO_SIZE_THRESHOLD / dummyVideoTexture.width;
        videoWidth = VIDEO_SIZE_THRESHOLD;
        videoHeight = videoHeightScale * dummyVideoTexture.height;

        nativeVideo = UnityCallFactory.Instance.VideoInput;
        // The resized-frame device must be registered before SetupVideoCall selects it by name.
        nativeVideo.AddDevice(RESIZED_CAMERA_NAME, (int)videoWidth, (int)videoHeight, FPS);
        callSetupVideoCallAfterInitialization(RESIZED_CAMERA_NAME, true, volume);
        Append("Created All Videos Layer with Shrink");
    }

    protected override void setCallData(List<BasePlayerView> parentList, float volume = 1f)
    {
        // Multi-holder mode without resizing: the camera is left to the media config's own device
        // selection.
        dummyVideoHolder = null;
        setupVideoCallList(parentList);
        callSetupVideoCallAfterInitialization(null, true, volume);
        Append("Created All Videos Layer without Shrink");
    }

    public override void RefreshPlayers(List<BasePlayerView> refreshedPlayerViewList)
    {
        // Connection ids are keyed by player id so each live connection follows its player even if
        // that player's index changes; a player id appearing twice in the list makes Add throw.
        Dictionary<long, ConnectionId> playerConnectionList = new Dictionary<long, ConnectionId>();
        foreach (BasePlayerView playerView in refreshedPlayerViewList)
        {
            foreach (var videoCall in videoCallList)
            {
                if (videoCall.VideoPlayerParent != null && videoCall.VideoPlayerParent.PlayerID == playerView.PlayerID)
                {
                    playerConnectionList.Add(playerView.PlayerID, videoCall.ConnectionId);
                    break;
                }
            }
        }

        // Rebinds holders by index and restores each player's connection id from the map, or
        // INVALID for new players.
        setupVideoCallList(refreshedPlayerViewList, playerConnectionList);

        foreach (var videoCall in videoCallList)
        {
            // Moving the local holder to the front inside foreach is only valid because break
            // leaves the loop before the enumerator sees the changed list.
            if (videoCall.VideoPlayerParent.PlayerID == PlayerInfo.Instance.playerId)
            {
                videoCallList.Remove(videoCall);
                videoCallList.Insert(0, videoCall);
                break;
            }
        }
    }

    private void setupVideoCallList(List<BasePlayerView> parentList, Dictionary<long, ConnectionId> playerConnectionList = null)
    {

        // Example: 3 holders and 5 views refresh indexes 0 to 2 and create 2 new holders; 5
        // holders and 3 views refresh 0 to 2 and remove 2.
        int newPlayerCount = parentList.Count;
        int currentPlayerCount = videoCallList.Count;
        int minCount = newPlayerCount < currentPlayerCount ? newPlayerCount : currentPlayerCount;

        //for players in both lists we just refresh the data
        for (int i = 0; i < minCount; i++)
        {
            videoCallList[i].MyVideoLayer = this;
            videoCallList[i].VideoPlayerParent = parentList[i];
            // Only the view whose id equals the local player id is treated as local video.
            videoCallList[i].IsRemoteVideo = parentList[i].PlayerID != PlayerInfo.Instance.playerId;
            videoCallList[i].UpdateTexture((IFrame)null);
            // Carries over a known connection for this player id, otherwise marks the holder as
            // not yet connected.
            videoCallList[i].ConnectionId = playerConnectionList != null && playerConnectionList.ContainsKey(parentList[i].PlayerID) ? playerConnectionList[parentList[i].PlayerID] : ConnectionId.INVALID;
        }

        //for new player we generate new videocalls
        for (int i = currentPlayerCount; i < newPlayerCount; i++)
        {
            WebRTCSingleVideoCall singleVideoCallCopy = Instantiate<WebRTCSingleVideoCall>(singleVideoCall);
            singleVideoCallCopy.MyVideoLayer = this;
            singleVideoCallCopy.VideoPlayerParent = parentList[i];
            singleVideoCallCopy.IsRemoteVideo = parentList[i].PlayerID != PlayerInfo.Instance.playerId;
            singleVideoCallCopy.UpdateTexture((IFrame)null);
            singleVideoCallCopy.ConnectionId = playerConnectionList != null && playerConnectionList.ContainsKey(parentList[i].PlayerID) ? playerConnectionList[parentList[i].PlayerID] : ConnectionId.INVALID;
            videoCallList.Add(singleVideoCallCopy);

        }

        //for extra player we destroy their video calls
        for (int i = newPlayerCount; i < currentPlayerCount; i++)
        {
            // Always removes at newPlayerCount, because each RemoveAt shifts the next surplus
            // holder down into that slot.
            videoCallList[newPlayerCount].UpdateTexture((IFrame)null);
            Destroy(videoCallList[newPlayerCount]);
            videoCallList.RemoveAt(newPlayerCount);
        }

        //just to be on safer side destroy any extra data remaining in the players
        foreach (var videoCall in videoCallList)
        {
            // Applied to every holder that remains after resizing.
            videoCall.RemoveExtraVideos();
        }

    }

    private void callSetupVideoCallAfterInitialization(string videoDeviceName, bool canJoin, float volume)
    {
        // Runs 0.25 s later through Scene0Controller, so list reordering and setup happen after
        // the current call returns.
        Scene0Controller.Instance.CallAfterDelay(0.25f, () =>
        {
            // With a single holder no reordering is needed, and its parent is not read.
            if (videoCallList.Count > 1)
            {
                foreach (var videoCall in videoCallList)
                {
                    if (videoCall.VideoPlayerParent.PlayerID == PlayerInfo.Instance.playerId)
                    {
                        videoCallList.Remove(videoCall);
                        videoCallList.Insert(0, videoCall);
                        break;
                    }
                }
            }

            // SetupVideoCall always runs on index 0, which after the move above is the local
            // player's holder when one is present.
            videoCallList[0].SetupVideoCall(videoDeviceName, canJoin);
            SetLoudspeakerStatus(true);
            // Has no effect unless mediaNetwork already exists, since SetVolume returns early
            // without a network.
            SetVolume(volume);
        });
    }

    public override void ChangeParent(List<BasePlayerView> parentList)
    {
        foreach (var playerView in parentList)
        {
            foreach (var videoCall in videoCallList)
            {
                // Swaps in a new view object for the same player id, leaving the holder's
                // connection and texture untouched.
                if (videoCall.VideoPlayerParent.PlayerID == playerView.PlayerID && !videoCall.VideoPlayerParent.Equals(playerView))
                {
                    videoCall.VideoPlayerParent = playerView;
                    break;
                }
            }
        }
    }

    public override void AddNewParent(BasePlayerView newParent)
    {
        Append("Adding New Parent : " + newParent.PlayerName);

        int videoCallListCount = videoCallList.Count;
        for (int i = 0; i < videoCallListCount; i++)
        {
            WebRTCSingleVideoCall vc = videoCallList[i];
            // A holder with no parent or a non-positive player id is free for reuse.
            if (vc.VideoPlayerParent == null || vc.VideoPlayerParent.PlayerID <= 0)
            {
                try
                {
                    vc.VideoPlayerParent = newParent;
                    Append("Got an empty video call holder");
                }
                catch (Exception ex)
                {
                    Debug.LogWarning(ex.Message);
                    Append("Clearing Destroyed video call holder");
                    // A holder whose assignment throws is dropped; decrementing both i and the
                    // count keeps the loop on the element that shifted into slot i.
                    videoCallList.RemoveAt(i);
                    i--;
                    videoCallListCount--;
                    continue;
                }
                // Returns after the first reuse, so one call binds exactly one holder.
                return;
            }
        }

        Append("Creating a new video call holder");
        WebRTCSingleVideoCall singleVideoCallCopy = Instantiate<WebRTCSingleVideoCall>(singleVideoCall);
        singleVideoCallCopy.MyVideoLayer = this;
        singleVideoCallCopy.VideoPlayerParent = newParent;
        singleVideoCallCopy.IsRemoteVideo = newParent.PlayerID != PlayerInfo.Instance.playerId;
        singleVideoCallCopy.UpdateTexture((IFrame)null);
        // Stays INVALID until the remote player's id message binds a connection in
        // prepareSingleVideoCall.
        singleVideoCallCopy.ConnectionId = ConnectionId.INVALID;
        videoCallList.Add(singleVideoCallCopy);
    }

    protected virtual NetworkConfig CreateNetworkConfig()
    {
        CommonNetworkConfig config = new CommonNetworkConfig();
        // A TURN server is added only when a URL is configured, with the configured credentials.
        if (!string.IsNullOrEmpty(videoOption.turnServerURL))
        {
            config.IceServers.Add(new IceServer(videoOption.turnServerURL, videoOption.turnUsername, videoOption.turnPassword));
        }

        if (!string.IsNullOrEmpty(videoOption.backupStunServerURL))
        {
            config.IceServers.Add(new IceServer(videoOption.backupStunServerURL, "", ""));
        }

        // WebGL builds or forceSecureServer use wss with the secured port; a port of 0 or less
        // omits the colon part, giving scheme, host, slash and path.
        if (Application.platform == RuntimePlatform.WebGLPlayer || videoOption.forceSecureServer)
        {
            string secureServerAddress = "wss://" + videoOption.signalingServerURL +
            (videoOption.securedSignalingServerPort > 0 ? ":" + videoOption.securedSignalingServerPort.ToString() : "")
            + "/"
            + videoOption.path;
            config.SignalingUrl = secureServerAddress;
        }
        else
        {
            string serverAddress = "ws://" + videoOption.signalingServerURL +
            (videoOption.signalingServerPort > 0 ? ":" + videoOption.signalingServerPort.ToString() : "")
            + "/"
            + videoOption.path;
            config.SignalingUrl = serverAddress;
        }

        if (string.IsNullOrEmpty(config.SignalingUrl))
        {
            throw new InvalidOperationException("set signaling url is null or empty");
        }

        //increase timeout to 30s
        config.PeerConnectionTimeout = 30000;

        // Conference mode lets a single media network hold several peer connections, one per
        // remote player.
        config.IsConference = true;
        return config;
    }

    public virtual void SetupCall()
    {
        Append("Setting up ...");

        NetworkConfig networkConfig = CreateNetworkConfig();
        // The factory's result is checked for null before anything else is configured.
        mediaNetwork = UnityCallFactory.Instance.CreateMediaNetwork(networkConfig);

        if (mediaNetwork == null)
        {
            Append("Failed to create the call");
            return;
        }

        Append("Call created!");

        // Spectators send audio only; players send video, and audio only when no createCallback is
        // pending.
        if (IsSpectator)
        {
            mMediaConfig.Video = false;
            mMediaConfig.Audio = true;
        }
        else
        {
            mMediaConfig.Video = true;
            mMediaConfig.Audio = createCallback == null ? true : false;
        }

        // An explicitly set device name (see SetVideoDevice) skips this lookup.
        if (mMediaConfig.Video && string.IsNullOrEmpty(mMediaConfig.VideoDeviceName))
        {
            string[] devices = UnityCallFactory.Instance.GetVideoDevices();
            if (devices == null || devices.Length == 0)
            {
                Append("no device found or no device information available");
            }
            else
            {
                foreach (string device in devices)
                {
                    Append("device found: " + device + " IsFrontFacing: "
                        + UnityCallFactory.Instance.IsFrontFacing(device));
                }
            }
            // The default device is used whatever the list above contains; the list is only
            // logged.
            mMediaConfig.VideoDeviceName = UnityCallFactory.Instance.GetDefaultVideoDevice();
            Append("Set Device Name : " + mMediaConfig.VideoDeviceName);
        }

        Append("Network Configuring Started...");
        // Configuration completes asynchronously; its result is checked in Update once
        // InternalJoin sets waitForConfigure.
        mediaNetwork.Configure(mMediaConfig);
        Append("Network Configuring Ended...");

        clearAllVideos();

        Append("Cleared all videos");
    }

    private void clearAllVideos()
    {
        // Clears textures only; connection ids and parents stay as they are.
        int length = videoCallList.Count;
        for (int i = 0; i < length; i++)
        {
            videoCallList[i].UpdateTexture((IFrame)null);
        }
    }

    protected virtual void HandleNetworkEvent(NetworkEvent evt)
    {
        switch (evt.Type)
        {
            case NetEventType.NewConnection:
                Append("New connection id " + evt.ConnectionId.ToString());
                // Announces the local player id so the other side can map this connection to a
                // holder on ReliableMessageReceived.
                Send(evt.ConnectionId, PlayerInfo.Instance.playerId + "");
                break;
            case NetEventType.ConnectionFailed:
                {
                    Append("Outgoing connection failed");
                    if (!tryingToReconnectAgain)
                    {
                        tryingToReconnectAgain = true;
                        // After 10 s, one pass retries every remote holder still without a
                        // connection.
                        Scene0Controller.Instance.CallAfterDelay(10f, () =>
                        {
                            foreach (WebRTCSingleVideoCall videoCall in videoCallList)
                            {
                                if (videoCall.VideoPlayerParent != null && videoCall.VideoPlayerParent.PlayerID != PlayerInfo.Instance.playerId)
                                {
                                    long remotePlayerId = videoCall.VideoPlayerParent.PlayerID;
                                    if (videoCall.ConnectionId == ConnectionId.INVALID) //let's cross fight about who will call whom!
                                    {
                                        // Tie-break on who calls: the side with the higher player
                                        // id calls, and spectators always call; with local id 7,
                                        // remote 3 is called and remote 9 is left to call in.
                                        if (IsSpectator || videoCall.VideoPlayerParent.PlayerID < PlayerInfo.Instance.playerId)
                                        {
                                            // Attempts stop at CONNECTION_TRY_THRESHOLD per remote
                                            // player, but outside tournaments only, since the
                                            // counter grows only when TournamentID is below 1.
                                            if (!connectionTryCount.ContainsKey(remotePlayerId) ||
                                                (connectionTryCount.ContainsKey(remotePlayerId) && connectionTryCount[remotePlayerId] < CONNECTION_TRY_THRESHOLD))
                                            {
                                                connectTo(videoCall.VideoPlayerParent.PlayerID);
                                                if (BaseController.Instance.TournamentID < 1)
                                                {
                                                    if (connectionTryCount.ContainsKey(remotePlayerId))
                                                    {
                                                        connectionTryCount[remotePlayerId]++;
                                                    }
                                                    else
                                                    {
                                                        connectionTryCount.Add(remotePlayerId, 1);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Cleared after the pass, so a later failure can schedule another one.
                            tryingToReconnectAgain = false;
                        });
                    }
                }
                break;
            case NetEventType.Disconnected:
                // Only the first holder with this connection is reset.
                ConnectionId connectionId = evt.ConnectionId;

                foreach (WebRTCSingleVideoCall videoCall in videoCallList)
                {
                    if (videoCall.ConnectionId == connectionId)
                    {
                        Append(videoCall.VideoPlayerParent.PlayerName + " : Call ended");
                        videoCall.VideoPlayerParent.IsLive = false;
                        videoCall.UpdateTexture((IFrame)null);
                        videoCall.ConnectionId = ConnectionId.INVALID;
                        // The same caller rule as the retry pass picks which side reconnects right
                        // away.
                        if (IsSpectator || videoCall.VideoPlayerParent.PlayerID < PlayerInfo.Instance.playerId)
                        {
                            connectTo(videoCall.VideoPlayerParent.PlayerID);
                        }
                        break;
                    }
                }
                break;
            case NetEventType.ReliableMessageReceived:
                // The buffer is converted, trimmed and cut to ContentLength; Int64.Parse throws on
                // non-numeric text, which Update catches and answers with a reset.
                string remoteData = CommonUtils.byteArrayToString(evt.MessageData.Buffer).Trim().Substring(0, evt.MessageData.ContentLength);
                Append("Received Data " + remoteData + " on Connection ID : " + evt.ConnectionId.ToString());
                long remoteUserId = Int64.Parse(remoteData);
                // A successful identity exchange clears this player's retry count.
                connectionTryCount.Remove(remoteUserId);
                prepareSingleVideoCall(evt.ConnectionId, remoteUserId);
                break;
            case NetEventType.ServerInitialized:
                //our server is initlaize so we know our local address can be printed/shared with other users
                Append("Server ready for incoming connections. Address: " + evt.Info);
                // Applies the stored mute state to the new network; spectators are forced muted in
                // SetMute.
                SetMute(Mute);
                videoCallList[0].VideoPlayerParent.IsLive = true;
                // Outgoing connections start with coaches, from index 0.
                connectToAll(true, 0);
                break;
            case NetEventType.ServerInitFailed:
                Append("Server init failed");
                SetAutoRejoin(true, 2);
                InternalResetCall();
                break;
            case NetEventType.ServerClosed:
                Append("Server stopped");
                break;
        }
    }

    void connectToAll(bool connectingCoaches, int startIndex)
    {

        // With a threshold of 1, each call connects at most one player and then schedules the next
        // index 1 s later.
        int videoCallListCount = videoCallList.Count;
        int connectionCount = 0;
        int connectionCountThreshold = 1;

        for (int i = startIndex; i < videoCallListCount; i++)
        {
            WebRTCSingleVideoCall videoCall = videoCallList[i];
            BasePlayerView remotePlayerView = videoCall.VideoPlayerParent;
            // Skips holders without a real player, the local player and holders that are already
            // connected; the id tie-break is not applied here.
            if (remotePlayerView != null && remotePlayerView.PlayerID > 0 && remotePlayerView.PlayerID != PlayerInfo.Instance.playerId && videoCall.ConnectionId == ConnectionId.INVALID)
            {
                if ((connectingCoaches && remotePlayerView.IsCoach) || (!connectingCoaches && !remotePlayerView.IsCoach))
                {
                    connectTo(remotePlayerView.PlayerID);
                    connectionCount++;
                }
            }

            if (connectionCount > 0 && connectionCount % connectionCountThreshold == 0)
            {
                Scene0Controller.Instance.CallAfterDelay(1f, () =>
                {
                    // i is captured by the lambda, but break skips the loop increment, so i + 1 is
                    // the slot after the player just called.
                    connectToAll(connectingCoaches, i + 1);
                });
                break;
            }
        }

        // A coach pass that found no coach switches to the non-coach pass from index 0; example:
        // holders 0 to 3 with a coach at 2 run (true,0), then (true,3) and then (false,0).
        if (connectingCoaches && connectionCount < connectionCountThreshold)
        {
            Scene0Controller.Instance.CallAfterDelay(1f, () =>
            {
                connectToAll(false, 0);
            });
        }
    }

    protected void HandleMediaEvents()
    {
        if (mediaNetwork != null && createCallback != null)
        {
            // A pending createCallback suppresses errorCallback and is invoked 0.25 s later.
            errorCallback = null;
            Scene0Controller.Instance.CallAfterDelay(0.25f, () =>
            {
                createCallback?.Invoke();
                // Each frame before the first delayed call runs schedules another, but the
                // null-conditional invoke and this reset mean only the first invokes it.
                createCallback = null;
            });
        }

        foreach (WebRTCSingleVideoCall videoCall in videoCallList)
        {
            if (mediaNetwork != null && (videoStreamRate % VIDEO_STREAM_RATE == 0))
            {
                // Every holder is polled, including those whose connection id is INVALID.
                IFrame frame = mediaNetwork.TryGetFrame(videoCall.ConnectionId); //this will specifically get the frame for the respectuve user connection

                if (frame != null)
                {
                    try
                    {
                        // A frame fetched with INVALID is treated as local video and drawn into
                        // holder 0, except for spectators, who send no video.
                        if (videoCall.ConnectionId == ConnectionId.INVALID)
                        {
                            if (!IsSpectator)
                            {
                                videoCallList[0].UpdateTexture(frame);
                            }

                        }
                        else if (videoCall.VideoPlayerParent != null)
                        {
                            videoCall.UpdateTexture(frame);
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.LogException(ex);
                    }
                    finally
                    {
                        // The frame is disposed after drawing even when drawing throws.
                        frame.Dispose();
                        frame = null;
                    }
                }
            }
        }
    }

    protected virtual void CleanupCall()
    {
        // Cancels pending Invoke calls on this MonoBehaviour; delays scheduled through
        // Scene0Controller are not covered.
        CancelInvoke();

        if (frameProcessor != null)
        {
            frameProcessor.FreeAll();
        }

        if (mediaNetwork != null)
        {
            // Cleared so a later InternalJoin is not refused.
            waitForConfigure = false;

            Append("Destroying call!");
            mediaNetwork.Dispose();
            mediaNetwork = null;

            Append("Triggering garbage collection");
            //In C#/unity it's usually a bad idea to call GC.Collect manually 
            //as the GC will kick in automatically when needed.
            //However as this app is build for testing and there is christialy little memory
            //load GC would typically kick in at unexpected times which is undesirable for testing.
            //Waiting for pending finalizers is becasue C++ call objects are references here,
            //which will do the actual call cleanup once the C# GC releases them.
            //The next start of a call would then not be possible because these old handles are still
            //blocking the native call.
            System.GC.Collect();
            // Waiting for finalizers lets native call objects tied to dropped C# references finish
            // cleanup before the next call is created.
            System.GC.WaitForPendingFinalizers();
            //In the browser where SynchronizationContext is not available this is the first point
            //where websockets/media steams etc.  are really destroyed and freed.

            Append("Call destroyed");
        }

    }

    public virtual MediaConfig CreateMediaConfig()
    {
        // This instance is replaced by a NativeMediaConfig right below, so the echo cancellation
        // option can be set.
        MediaConfig config = new MediaConfig();
        //This call configuration demo allows to toggle audio and video on and off
        //before the call starts. You cannot change this during the call
        //To change these constraints during a call we provide you with an example on
        //how to change the streams.
        //For now we will use the default settings here:
        //Configure audio and print out all echo cancellation options
        config = new NativeMediaConfig();
        //debug revealed the actual audio constraints to be stored as a dictionary/map
        //with given contraints set. These values are used to populate the underlying
        //javascript/c# audio constraints and then in the case of the webbrowser each
        //constraint is checked to see if it's supported or of there is an override
        //to force it to be set.
        (config as NativeMediaConfig).AudioOptions.echo_cancellation = true;
        config.Audio = true;
        config.Video = true;

        //Don't set a device
        config.VideoDeviceName = null;

        //Set RGBA pixels as we need them for easy conversion into Unity textures
        config.Format = FramePixelFormat.ABGR;

        //The call configuration tries to create a local video and audio stream
        //You can look at this as opening the webcam and asking for permission to use the microphone.
        //This step is however optional and part of the CreateConfiguration call.
        //However if you use one OfferAnswerConfig (webrtc default setting procedure) this will happen automatically
        //when creating a call.

        //Optional constraint max video properties (Some may not be supported at a certain framerate)
        config.MinWidth = 160;
        config.MinHeight = 120;
        config.MaxWidth = 1920;
        config.MaxHeight = 1080;

        // Asks for the minimum 160x120 as the ideal size, within the 160x120 to 1920x1080 bounds,
        // at FPS frames per second.
        config.IdealWidth = 160;
        config.IdealHeight = 120;

        config.IdealFrameRate = FPS;

        return config;
    }

    public override void ResetCall()
    {
        // A manual reset never rejoins.
        mAutoRejoin = false;
        InternalResetCall();
    }

    private void InternalResetCall()
    {
        // Without a network this is a no-op, so repeated resets do nothing after the first.
        if (mediaNetwork != null)
        {
            CleanupCall();
            clearAllVideos();
            Append("Call Rejoin : " + mAutoRejoin);
            if (mAutoRejoin)
                StartCoroutine(CoroutineRejoin());
        }
    }

    public override void SetVolume(float volume)
    {
        // Without a network the volume is neither applied nor stored in myVolume.
        if (mediaNetwork == null)
            return;

        Append("Setting Sound : " + volume);

        myVolume = volume;
        int videoCallListCount = videoCallList.Count;
        for (int i = 0; i < videoCallListCount; i++)
        {
            setVolume(volume, videoCallList[i]);
        }

    }

    public override void ResetVolume()
    {
        if (mediaNetwork == null)
            return;

        // During an arbiter call the logged and applied volume is 1, whatever myVolume holds.
        Append("Resetting Sound : " + (BaseController.Instance is GameTableController && GameTableController.Instance.IsInArbiterCall ? 1f : myVolume));

        int videoCallListCount = videoCallList.Count;
        for (int i = 0; i < videoCallListCount; i++)
        {
            setVolume(myVolume, videoCallList[i]);
        }

    }

    public override void SetVolume(float volume, BasePlayerView playerView)
    {
        if (mediaNetwork == null)
            return;

        Append("Setting Sound of " + playerView.PlayerName + " to : " + volume);

        // A single player's volume also overwrites myVolume, so a later ResetVolume applies it to
        // every holder.
        myVolume = volume;

        int videoCallListCount = videoCallList.Count;
        for (int i = 0; i < videoCallListCount; i++)
        {
            // Only the first holder whose parent equals this view is changed.
            if (videoCallList[i].VideoPlayerParent.Equals(playerView))
            {
                setVolume(volume, videoCallList[i]);
                break;
            }
        }
    }

    void setVolume(float volume, WebRTCSingleVideoCall callHolder)
    {
        // Volume is set per connection id, and an arbiter call on the game table forces full
        // volume.
        if (mediaNetwork != null)
            mediaNetwork.SetVolume(BaseController.Instance is GameTableController && GameTableController.Instance.IsInArbiterCall ? 1f : volume, callHolder.ConnectionId);
    }

    public string[] GetVideoDevices()
    {
        if (CanSelectVideoDevice())
        {
            List<string> devicesList = new List<string>();

            string[] devices = UnityCallFactory.Instance.GetVideoDevices();
            // "Any" is listed first, ahead of the real device names.
            devicesList.Add("Any");

            devicesList.AddRange(devices);

            return devicesList.ToArray();
        }
        else
        {
            // Platforms without device selection get a single "Default" entry.
            return new string[] { "Default" };
        }
    }

    public bool CanSelectVideoDevice()
    {
        return UnityCallFactory.Instance.CanSelectVideoDevice();
    }

    public void Join()
    {
        if (roomName.Length > MAX_CODE_LENGTH)
        {
            // Example: a 300-character name keeps its first 256 characters.
            roomName = roomName.Substring(0, MAX_CODE_LENGTH);
        }

        StartCoroutine(InternalJoin());
    }

    IEnumerator InternalJoin()
    {
        if (waitForConfigure)
        {
            Debug.LogError("Join call failed. Call is already/still active");
            // Refuses while a previous StartServer is still awaiting configuration.
            yield return null;
        }
        else
        {
            // Listens under its own id; remote players reach it by building the same name from
            // this id.
            string roomName = createServerName(PlayerInfo.Instance.playerId);

            Append("Try listing on address: " + roomName);
            mediaNetwork.StartServer(roomName);
            // Makes Update check the configuration result on the following frames.
            waitForConfigure = true;
        }
    }

    void connectTo(long remoteUserId)
    {
        if (mediaNetwork != null)
        {
            // Connecting uses the remote player's server name built the same way as in
            // InternalJoin.
            string roomName = createServerName(remoteUserId);
            mediaNetwork.Connect(roomName);
        }
    }

    void prepareSingleVideoCall(ConnectionId connectionId, long remoteUserId)
    {
        // An INVALID connection binds nothing.
        if (connectionId != ConnectionId.INVALID)
        {
            bool hasPlayerId = false;
            foreach (WebRTCSingleVideoCall videoCall in videoCallList)
            {
                // Every holder is assumed to have a parent, since its name and id are read while
                // searching.
                Append("Has User " + videoCall.VideoPlayerParent.PlayerName + " : " + videoCall.VideoPlayerParent.PlayerID);
                if (videoCall.VideoPlayerParent.PlayerID == remoteUserId)
                {
                    Append("Creating Video of " + remoteUserId + " with ConnectionID : " + connectionId);
                    videoCall.VideoPlayerParent.IsLive = true;
                    // From now on this holder's frames and volume are taken from this connection.
                    videoCall.ConnectionId = connectionId;
                    hasPlayerId = true;
                    break;
                }
            }

            if (!hasPlayerId)
            {
                Append("Didn't find the video holder : " + remoteUserId + " : " + connectionId);
            }
        }
    }

    IEnumerator CoroutineRejoin()
    {
        // Real time is used, so the Unity time scale does not stretch the delay.
        yield return new WaitForSecondsRealtime(mRejoinTime);
        SetupCall();
        StartCoroutine(InternalJoin());
    }

    public void Send(ConnectionId connectionId, string msg)
    {
        if (connectionId != ConnectionId.INVALID)
        {
            byte[] data = CommonUtils.stringToByteArray(msg);
            // Sent as reliable data over the given connection; INVALID ids are ignored above.
            mediaNetwork.SendData(connectionId, data, 0, data.Length, true);
        }
    }

    public void SetAudio(bool value)
    {
        mMediaConfig.Audio = value;
    }

    //Toggles video
    public void SetVideo(bool value)
    {
        mMediaConfig.Video = value;
    }

    public void SetVideoDevice(string deviceName)
    {
        // A non-empty name makes SetupCall keep this device instead of the default.
        mMediaConfig.VideoDeviceName = deviceName;
    }

    public void SetIdealResolution(int width, int height)
    {
        // Takes effect at the next Configure in SetupCall.
        mMediaConfig.IdealWidth = width;
        mMediaConfig.IdealHeight = height;
    }

    public void SetIdealFps(int fps)
    {
        mMediaConfig.IdealFrameRate = fps;
    }

    public void SetAutoRejoin(bool rejoin, float rejoinTime = 2)
    {
        mAutoRejoin = rejoin;
        // The delay is consulted only if InternalResetCall later starts CoroutineRejoin.
        mRejoinTime = rejoinTime;
    }

    public bool GetLoudspeakerStatus()
    {
        if (mediaNetwork != null)
        {
            // Reports the factory's loudspeaker state only while a call network exists, otherwise
            // false.
            return UnityCallFactory.Instance.GetLoudspeakerStatus();
        }
        return false;
    }
    //Requests certain loudspeaker state on mobile devices
    public void SetLoudspeakerStatus(bool state)
    {
        try
        {
            // The field is stored before the factory call, so it is set even when that call
            // throws; exceptions are logged, not rethrown.
            isLoudSpeaker = state;
            UnityCallFactory.Instance.SetLoudspeakerStatus(state);
        }
        catch (Exception e)
        {
            Append(e.StackTrace);
        }
    }

    public override void SetMute(bool state)
    {
        if (IsSpectator)
        {
            // Spectators are always muted, whatever state is requested.
            state = true;
        }

        base.SetMute(state);

        if (mediaNetwork != null)
        {
            mediaNetwork.SetMute(state);
        }
    }

    public bool IsMute()
    {
        if (mediaNetwork != null)
        {
            return mediaNetwork.IsMute();
        }
        // Without a network the call counts as muted.
        return true;
    }

    public override void HighlightPlayer(long playerID, bool highlight, bool isVideoOff, bool updateSound, CommonUtils.GenericCallback onHighlighComplete)
    {
        if (playerID == PlayerInfo.Instance.playerId)
        {
            // While set, Update keeps pushing the local feed even if video is switched off.
            highlightedPlayer = highlight;
            if (updateSound)
            {
                // A highlighted player is unmuted; otherwise the mute follows MuteAllUsers.
                SetMute(!highlightedPlayer && GameTableController.Instance.MuteAllUsers);
                videoCallList[0].SwitchOffVideo(SwitchOffVideo && !highlightedPlayer);
                (videoCallList[0].VideoPlayerParent as CoachingPlayerView).OnHighlightPlayer(highlight, true, onHighlighComplete);
            }
        }
        else
        {
            foreach (var videoCall in videoCallList)
            {
                if (videoCall.VideoPlayerParent != null && videoCall.VideoPlayerParent.PlayerID == playerID)
                {
                    // A highlighted remote player always shows video; when unhighlighted,
                    // isVideoOff decides.
                    videoCall.SwitchOffVideo(!highlight ? isVideoOff : false);
                    (videoCall.VideoPlayerParent as CoachingPlayerView).OnHighlightPlayer(highlight, true, onHighlighComplete);
                    break;
                }
            }
        }
    }

    public override WebRTCSingleVideoCall SingleVideoCall
    {
        get
        {
            // Returns the template holder, not the list's current index 0.
            return singleVideoCall;
        }
    }

    public override Texture2D GetVideoTexture
    {
        get
        {
            // Reads the texture of the template holder.
            return singleVideoCall.GetVideoTexture;
        }
    }


    string createServerName(long userID)
    {
        // Example: room "r" and id 42 give "r_42"; both listening and connecting rely on this
        // format.
        return roomName + "_" + userID.ToString();
    }
}
