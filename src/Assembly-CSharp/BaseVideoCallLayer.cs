/*
 * Base class for a video call layer placed on a Unity object. Each of the three public SetCallData
 * overloads first looks up the video options for the call place, waits until they are available,
 * stores the room and spectator state and then calls the matching protected setCallData hook. The
 * other virtual members are empty here or return null. A subclass overrides them to run the call,
 * and ResetCall is its cleanup hook before the object is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using CommonLib;
using Messages;

public class BaseVideoCallLayer : MonoBehaviour {
    /// <summary>
    /// Only the own-video overload of SetCallData stores these callbacks; the other two overloads
    /// leave them as they were.
    /// </summary>
    protected CommonUtils.GenericCallback createCallback , errorCallback;
    protected string roomName;
    protected float myVolume;
    public bool IsSpectator { get; protected set; }
    public bool SwitchOffVideo { get; set;}
    public bool Mute { get; set;}
    protected bool isLoudSpeaker;
    protected bool highlightedPlayer;
    /// <summary>
    /// Options for the current call place, read from GlobalData. It is non-null by the time any
    /// setCallData hook runs.
    /// </summary>
    protected VideoOptionResponse videoOption;

    public void RemoveCallLayer()
    {
        // ResetCall runs before Destroy so an override can release its call while the object still
        // exists.
        ResetCall();
        GameObject.Destroy(gameObject);
    }

    public virtual void ResetCall()
    {

    }
    public virtual void SetVolume(float volume)
    {
        
    }

    public virtual void SetVolume(float volume , BasePlayerView playerView)
    {
        
    }

    public virtual void ResetVolume()
    {
        
    }

    /// <summary>
    /// The base version only logs and stores the flag. Overrides can call it to keep Mute in step.
    /// </summary>
    public virtual void SetMute(bool state)
    {
        Append("Setting Mute : " + state);
        Mute = state;
    }

    public virtual void HandleSwitchOffView(bool switchOff , long playerID)
    {
        
    }

    /// <summary>
    /// Sets up the local-camera layer. If no option is cached for callPlace, it sends one request
    /// on the first attempt only (callCount 0), then retries itself every 0.2 s with callCount
    /// increased. There is no retry limit, so it waits until the option arrives.
    /// </summary>
    public void SetCallData(BasePlayerView videoParent, float volume, MessageDataConstants.VideoCallPlace callPlace, CommonUtils.GenericCallback createCallback, CommonUtils.GenericCallback errorCallback, int callCount = 0)
    {
        videoOption = GlobalData.Instance.GetVideoCallOption(callPlace);
        if (videoOption == null)
        {
            if(callCount == 0)
            {
                BaseController.Instance.SendVideoOptionRequest(callPlace);
            }

            Scene0Controller.Instance.CallAfterDelay(0.2f, () => {
                SetCallData(videoParent, volume, callPlace, createCallback, errorCallback,callCount + 1);
            });

            return;
        }

        // The own-video layer has no room name and is never a spectator.
        roomName = "";
        IsSpectator = false;

        this.errorCallback = errorCallback;
        this.createCallback = createCallback;

        setCallData(videoParent,volume);
    }

    protected virtual void setCallData(BasePlayerView videoParent, float volume)
    {
        
    }

    /// <summary>
    /// Sets up the layer that receives others' video, given the local video holder. It waits for
    /// the video options with the same request-once-then-poll loop and forces IsSpectator to false.
    /// </summary>
    public void SetCallData(string roomName, MessageDataConstants.VideoCallPlace callPlace, WebRTCSingleVideoCall dummyVideoHolder, List<BasePlayerView> parentList,float volume, int callCount = 0)
    {
        videoOption = GlobalData.Instance.GetVideoCallOption(callPlace);
        if (videoOption == null)
        {
            if (callCount == 0)
            {
                BaseController.Instance.SendVideoOptionRequest(callPlace);
            }

            Scene0Controller.Instance.CallAfterDelay(0.2f, () => {
                SetCallData(roomName, callPlace, dummyVideoHolder, parentList, volume, callCount + 1);
            });
            return;
        }

        this.roomName = roomName;
        IsSpectator = false;
        setCallData(dummyVideoHolder, parentList, volume);
    }

    protected virtual void setCallData(WebRTCSingleVideoCall dummyVideoHolder, List<BasePlayerView> parentList, float volume)
    {
        
    }

    /// <summary>
    /// Sets up a receive-only layer without a local video holder. It takes the spectator flag from
    /// the caller and waits for the video options with the same polling loop.
    /// </summary>
    public void SetCallData(string roomName , bool isSpectator , MessageDataConstants.VideoCallPlace callPlace, List<BasePlayerView> parentList,float volume = 1f, int callCount = 0)
    {
        videoOption = GlobalData.Instance.GetVideoCallOption(callPlace);
        if (videoOption == null)
        {
            if (callCount == 0)
            {
                BaseController.Instance.SendVideoOptionRequest(callPlace);
            }

            Scene0Controller.Instance.CallAfterDelay(0.2f, () => {
                SetCallData(roomName, isSpectator, callPlace, parentList, volume, callCount + 1);
            });
            return;
        }

        this.roomName = roomName;
        IsSpectator = isSpectator;
        setCallData(parentList, volume);
    }

    protected virtual void setCallData(List<BasePlayerView> parentList, float volume)
    {
        
    }

    public virtual void RefreshPlayers(List<BasePlayerView> refreshedPlayers)
    {
        
    }

    public virtual void ChangeParent(List<BasePlayerView> parentList)
    {
        
    }

    public virtual void AddNewParent(BasePlayerView newParent)
    {
        
    }  

    /// <summary>
    /// The base returns null. VideoCallHandler reads this from the own-video layer to pass its
    /// holder to the other layer.
    /// </summary>
    public virtual WebRTCSingleVideoCall SingleVideoCall
    {
        get { return null; }
    }

    public virtual Texture2D GetVideoTexture
    {
        get { return null;}
    }

    public virtual void HighlightPlayer(long playerID , bool highlight , bool isVideoOff , bool updateSound , CommonUtils.GenericCallback onHighlighComplete)
    {
        
    }

    protected void Append(string txt)
    {
        // Log lines are prefixed with the game object's name so messages from several layers can
        // be told apart.
        Debug.Log(name + " : " + txt);
    }
}
