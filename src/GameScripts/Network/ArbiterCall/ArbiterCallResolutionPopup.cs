/*
 * Shows one board's ongoing arbiter call and its call history in two panels. SetData fetches the
 * board's history from the server once and then fills both panels. After opening, the popup waits
 * for that data before telling the game table it is open. If the local player is the controlling
 * arbiter, each open and close is reported to the server, unless the change came from a server
 * message. About a second after closing, the popup singleton is destroyed, unless a game table is
 * still in an arbiter call.
 */
using System.Collections.Generic;
using UnityEngine;
using Messages;
using CommonLib;

public class ArbiterCallResolutionPopup : BasePopup
{
    [SerializeField]
    private OnGoingArbiterCallPanel onGoingArbiterCall;
    [SerializeField]
    private ArbiterCallBoardHistoryView arbiterCallHistory;
    [SerializeField]
    private BottomBarButtonsLayout bottomBar;

    /// <summary>
    /// Set when the open animation completes and cleared on close; this stops a close from being
    /// reported twice and halts the open retry loop.
    /// </summary>
    private bool isPopupOpened = false;
    /** changing open close of arbiter call popup may come from server so we have to ignore calling server in this case,
     this flag will check whether we have to sed server about popup open close */
    public bool OpenCloseFromServerMessage
    {
        private get;
        set;
    }
    private ArbiterCallHistoryResponse historyResponse;
    private long boardId;
    private bool hasSetData;

    protected override void Awake()
    {
        // Non-spectators get a popup that is not stretched to full screen, has no bottom bar, and
        // cannot be dismissed by the close button, the back button or an outside click.
        if(!GameTableController.Instance.IsSpectator)
        {
            stretchPopupToFullScreen = false;
            bottomBar.showAllInLandscape = false;
            bottomBar.gameObject.SetActive(false);

            ShowCloseButton = false;
            CloseWithBackButton = false;
            CloseWithOutsideClick = false;
        }
        
        base.Awake();
    }

    public void SetData(BasePlayer whitePlayerData, BasePlayer blackPlayerData, TournamentItem tournamentItem, TournamentInfo tournamentInfo, int tableNo, int boardNo, long boardID)
    {
        boardId = boardID;
        // History is requested only on the first call and cached afterwards; later calls reuse it,
        // even if boardID differs.
        if(historyResponse == null)
        {
            // The panels are filled only once the response arrives, so hasSetData stays false
            // until then.
            BaseController.Instance.SendArbiterCallHistoryRequest(tournamentItem.tID, boardID, (object historyResponse) => {
                this.historyResponse = (ArbiterCallHistoryResponse)historyResponse;
                setDataWithHistoryResponse(whitePlayerData, blackPlayerData, tournamentItem, tournamentInfo, tableNo, boardNo, boardID);
            });
        }
        else
        {
            setDataWithHistoryResponse(whitePlayerData, blackPlayerData, tournamentItem, tournamentInfo, tableNo, boardNo, boardID);
        }        
    }

    private void setDataWithHistoryResponse(BasePlayer whitePlayerData, BasePlayer blackPlayerData, TournamentItem tournamentItem, TournamentInfo tournamentInfo, int tableNo, int boardNo, long boardID)
    {
        onGoingArbiterCall.SetData(whitePlayerData, blackPlayerData, tournamentItem, tournamentInfo, tableNo, boardNo, boardID, historyResponse);
        arbiterCallHistory.SetData(whitePlayerData, blackPlayerData, tournamentItem, tournamentInfo, tableNo, boardNo, boardID, historyResponse);
        bottomBar.PreselectFirstButton(true);

        hasSetData = true;
    }

    public void RefreshPanel(OnGoingArbiterCall onGoingCall)
    {
        onGoingArbiterCall.RefreshPanel(onGoingCall);
    }

    public void OnResolutionChange()
    {
        onGoingArbiterCall.OnResolutionChange();
    }

    public void OnArbiterMute(ArbiterMute arbiterMute)
    {
        onGoingArbiterCall.OnArbiterMute(arbiterMute);
    }

    public List<BasePlayerView> GetArbiterViews()
    {
        return onGoingArbiterCall.GetArbiterViews();
    }

    public List<BasePlayerView> GetPlayersView()
    {
        return onGoingArbiterCall.GetPlayersView();
    }

    protected override void onOpenComplete()
    {
        base.onOpenComplete();
        isPopupOpened = true;

        sendArbiterCallPopup(true);

        // Spectators get 115 in portrait and 105 in landscape, and players get 10; the value is
        // written to offsetMin.y of both panels.
        int topOffset = 115;
        if(GameTableController.Instance.IsSpectator)
        {
            if(GlobalData.Instance.IsLandscape)
                topOffset = 105;
        }
        else
            topOffset = 10;        

        RectTransform onGoingTransform = onGoingArbiterCall.transform as RectTransform;
        onGoingTransform.offsetMin = new Vector2(onGoingTransform.offsetMin.x, topOffset);
        RectTransform historyTransform = arbiterCallHistory.transform as RectTransform;
        historyTransform.offsetMin = new Vector2(historyTransform.offsetMin.x, topOffset);

        onArbiterCallPopupOpen();
    }

    /// <summary>
    /// While the popup is open but has no data, this re-runs every 0.1 s; once data is set it
    /// reports the open once, and closing the popup stops the loop.
    /// </summary>
    private void onArbiterCallPopupOpen()
    {
        if(isPopupOpened)
        {
            if(hasSetData)
            {
                GameTableController.Instance.OnArbiterCallResolutionPopupOpenClose(true);
            }
            else            
                Scene0Controller.Instance.CallAfterDelay(0.1f, () => { onArbiterCallPopupOpen(); });
        }
    }

    protected override void onCloseComplete()
    {
        base.onCloseComplete();

        // Only an open that completed is reported as closed, and the flag is cleared first, so
        // repeated close completions send nothing.
        if(isPopupOpened)
        {
            isPopupOpened = false;
            
            sendArbiterCallPopup(false);

            // OnArbiterCallResolutionPopupOpenClose(false) is called only when the active
            // controller is a GameTableController.
            if(BaseController.Instance is GameTableController)
                GameTableController.Instance.OnArbiterCallResolutionPopupOpenClose(false);
        }

        // After 1 s the popup is destroyed if the active controller is not a game table, or if the
        // table is no longer in an arbiter call.
        Scene0Controller.Instance.CallAfterDelay(1f, () => {
            if( !(BaseController.Instance is GameTableController) || !GameTableController.Instance.IsInArbiterCall)
                PrefabHandler.Instance.DestroySingleton<ArbiterCallResolutionPopup>();
        });
    }


    /// <summary>
    /// Only the controlling arbiter of this board's ongoing call sends ArbiterCallPopup; calls with
    /// no ongoing call send nothing.
    /// </summary>
    private void sendArbiterCallPopup(bool isOpen)
    {
        if(!OpenCloseFromServerMessage)
        {
            var onGoingCall = ArbiterCallData.Instance.GetOnGoingCall(boardId);
            var myPlayer = CommonLib.PlayerInfo.Instance.playerId;
            if(onGoingCall != null && onGoingCall.controllingArbiter == myPlayer)
            {
                ArbiterCallPopup callPopup = new ArbiterCallPopup();
                callPopup.tID = onGoingCall.callResponse.tID;
                callPopup.callID = onGoingCall.callResponse.callID;
                callPopup.boardId = onGoingCall.callResponse.boardId;
                callPopup.isPopupOpen = isOpen;
                MessageHandler.Instance.SendMessage(callPopup, false);
            }
        }
        // Reset after every call, so a server-originated flag suppresses exactly one open or close
        // report.
        OpenCloseFromServerMessage = false;
    }
}
