/*
 * Controls up to two video call layers for a screen. One layer shows the local camera and is
 * optional. The other joins the room and shows the other players. SetupVideoWatch creates them
 * after a video permission check, and every other method forwards to them. Those methods need the
 * other layer to exist already, so SetupVideoWatch must have completed its permission callback
 * first. When isWebRTCVideoCall is false, every method except ClearCall does nothing.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;

public class VideoCallHandler
{
    private BaseVideoCallLayer webRTCMyVideoCallLayer, webRTCOthersVideoCallLayer;

    private bool isWebRTCVideoCall = true; //just for future development in case we change video call provider

    public void InitializeVideoCall(bool isWebRTCVideoCall)
    {
        this.isWebRTCVideoCall = isWebRTCVideoCall;
    }  

    /// <summary>
    /// The permission check decides when the setup body runs, because that body is inside its
    /// callback. The other layer is created once and reused on later calls. A new own layer is made
    /// on each call where myVideoParent is set.
    /// </summary>
    public void SetupVideoWatch(List<BasePlayerView> videoParentList, CommonUtils.GenericCallback videoPermissionCallback, CommonUtils.GenericCallback videoCreateCallback, Transform videoLayerParent, BasePlayerView myVideoParent, string roomName , MessageDataConstants.VideoCallPlace videoPlace)
    {
        ViewUtils.CheckVideoPermissions(false, () =>
        {
            if (isWebRTCVideoCall)
            {
                if (webRTCOthersVideoCallLayer == null)
                {
                    webRTCOthersVideoCallLayer = PrefabHandler.Instance.getNewPrefab<WebRTCVideoCallLayer>(videoLayerParent, true);
                }
                // This is true unless the active controller is a GameTableController whose user is
                // not spectating.
                bool isSpectator = !(BaseController.Instance is GameTableController) || GameTableController.Instance.IsSpectator;
                if(myVideoParent != null)
                {
                    webRTCMyVideoCallLayer = PrefabHandler.Instance.getNewPrefab<WebRTCVideoCallLayer>(videoLayerParent, true);
                    // This shifts the own layer one full screen width along x from its parent's
                    // origin.
                    webRTCMyVideoCallLayer.transform.localPosition = new Vector3(GameConstants.TOTAL_SCREEN_WIDTH , 0);
                    webRTCMyVideoCallLayer.SetCallData(myVideoParent,1f, videoPlace, () => {

                        //Checking if the texture is a detected texture or fallback texture. A detected texture will be larger than 200 pixels on a side
                        //We are using this flag to determine if the device supports the video call or not and using that flag we decide whether we need to create another video call instance for sender
                        Texture2D videoTexture = webRTCMyVideoCallLayer.GetVideoTexture;
         
                        // Example: a 320x240 texture passes on width, so the other layer joins
                        // using the own layer's video holder. A fallback of 128x128 fails both
                        // tests, so the own layer is destroyed and the other layer sets itself up
                        // alone with the spectator flag.
                        if(videoTexture.width > 200 || videoTexture.height > 200)
                        {
       
                            webRTCOthersVideoCallLayer.SetCallData(roomName, videoPlace, webRTCMyVideoCallLayer.SingleVideoCall, videoParentList,1f);
                        }else
                        {
                            webRTCMyVideoCallLayer.RemoveCallLayer();
                            webRTCMyVideoCallLayer = null;
                            webRTCOthersVideoCallLayer.SetCallData(roomName, isSpectator, videoPlace, videoParentList,1f);
                        }
                        // The create callback runs on every path: success, fallback texture,
                        // error, and no own parent.
                        videoCreateCallback?.Invoke();
                    }, () =>{
                        // If creating the own video fails, it falls back to the same receive-only
                        // setup as a small texture.
                        webRTCMyVideoCallLayer.RemoveCallLayer();
                        webRTCMyVideoCallLayer = null;
                        webRTCOthersVideoCallLayer.SetCallData(roomName, isSpectator, videoPlace, videoParentList,1f);
                        videoCreateCallback?.Invoke();
                    });
                }else
                {
                    webRTCOthersVideoCallLayer.SetCallData(roomName, isSpectator, videoPlace, videoParentList,1f);
                    videoCreateCallback?.Invoke();
                }
            }
        });
    }    

    public void RefreshPlayers(List<BasePlayerView> videoParentList)
    {
        if (isWebRTCVideoCall)
        {
            webRTCOthersVideoCallLayer.RefreshPlayers(videoParentList);
        }
    }

    public void ResetVolume()
    {
        if (isWebRTCVideoCall)
        {
            webRTCOthersVideoCallLayer.ResetVolume();
        }
    }

    public void SetVolume(float volume)
    {
        try {
            if (isWebRTCVideoCall)
            {
                // Any exception from the layer, including when the layer is still null, is logged
                // and ignored instead of being thrown to the caller.
                webRTCOthersVideoCallLayer.SetVolume(volume);
            }
        }catch(Exception e)
        {
            Debug.Log(e.Message);
        }
    }

    public void SetMute(bool mute)
    {
        if (isWebRTCVideoCall)
        {
            webRTCOthersVideoCallLayer.SetMute(mute);
        }
    }

    /// <summary>
    /// This sets the flag on both layers. The own layer is updated only if it survived setup.
    /// </summary>
    public void SetVideoOff(bool videoOff)
    {
        if (isWebRTCVideoCall)
        {
            if (webRTCMyVideoCallLayer != null)
            {
                webRTCMyVideoCallLayer.SwitchOffVideo = videoOff;
            }
            webRTCOthersVideoCallLayer.SwitchOffVideo = videoOff;
        }
    }

    public void HandleSwitchOffView(bool switchOff, long playerID)
    {
        if (isWebRTCVideoCall)
        {
            webRTCOthersVideoCallLayer.HandleSwitchOffView(switchOff, playerID);
        }
    }


    public void HighlightPlayer(long playerID , bool highlight , bool isVideoOff , CommonUtils.GenericCallback onHighlighComplete)
    {
        if (isWebRTCVideoCall)
        {
            // The own layer is told only about the local player, with updateSound false. The other
            // layer is always told, with updateSound true, so onHighlighComplete may be given to
            // both.
            if (webRTCMyVideoCallLayer != null && playerID == PlayerInfo.Instance.playerId) {
                webRTCMyVideoCallLayer.HighlightPlayer(playerID, highlight, isVideoOff, false, onHighlighComplete);
            }
            webRTCOthersVideoCallLayer.HighlightPlayer(playerID, highlight, isVideoOff, true, onHighlighComplete);
        }
    }
    
    public void ChangeParent(List<BasePlayerView> parentList)
    {
        if (isWebRTCVideoCall)
        {
            webRTCOthersVideoCallLayer.ChangeParent(parentList);
        }
    }

    public void AddNewParent(BasePlayerView playerView)
    {
        if (isWebRTCVideoCall)
        {
            webRTCOthersVideoCallLayer.AddNewParent(playerView);
        }
    }

    /// <summary>
    /// Only the other layer is destroyed here. Any own layer is left in place.
    /// </summary>
    public void RemoveCallLayer()
    {
        if(isWebRTCVideoCall && webRTCOthersVideoCallLayer != null)
        {
            webRTCOthersVideoCallLayer.RemoveCallLayer();
            webRTCOthersVideoCallLayer = null;
        }
    }

    /// <summary>
    /// This resets both layers without destroying them or clearing the references. Null layers are
    /// skipped, and the provider flag is not checked.
    /// </summary>
    public void ClearCall()
    {
        if(webRTCMyVideoCallLayer != null)
        {
            webRTCMyVideoCallLayer.ResetCall();
        }

        if(webRTCOthersVideoCallLayer != null)
        {
            webRTCOthersVideoCallLayer.ResetCall();
        }
    }
}
