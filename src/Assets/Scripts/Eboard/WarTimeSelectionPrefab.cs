/*
 * Combines a TimeSelectionPanel, an OpponentsSelectionRow and an OtherOptionsPanel assigned in the
 * inspector into one game creation form, writing their choices into the NewGameCreationRequest
 * passed to SetData. Awake must create the two child prefabs before SetData hands each one its
 * data. Time changes are copied into the request's gameTemplate and then forwarded. A game type
 * change coming from the opponents row reloads the time panel with the matching game type read
 * from local storage.
 */
using System.Collections.Generic;
using Messages;
using UnityEngine;
using CommonLib;

/// <summary>
/// War time selection prefab. This is a component to be used internally of the view for war creation room
/// </summary>
public class WarTimeSelectionPrefab : MonoBehaviour
{
    #region Unity Inspector Variables

    [SerializeField]
    private Transform scrollParent;
    [SerializeField]
    private OtherOptionsPanel otherOptionsPanel;

    #endregion

    #region Private & Protected Variables

    private GameTypeData gameTypeData;
    private const int TIME_HEADER_HEIGHT = 50;
    private const int GAP_BETWEEN_ITEMS = 15;
    private TimeSelectionPanel timeSelectionPanel;
    private OpponentsSelectionRow opponentsSelectionRow;
    private NewGameCreationRequest gameCreationRequest;
    private BroadCastNewGameRequest broadcastGameRequest;
    private CommonUtils.GenericCallback gameTypeChangeCallback;
    private CommonUtils.GenericCallbackWithData durationChangeCallback;

    #endregion

    #region Unity Callback Methods

    private void Awake()
    {
        // Each child is moved to the first sibling as it is created, so the opponents row, added
        // second, ends up above the time panel.
        timeSelectionPanel = PrefabHandler.Instance.getNewPrefab<TimeSelectionPanel>(scrollParent, true);
        timeSelectionPanel.transform.SetAsFirstSibling();

        opponentsSelectionRow = PrefabHandler.Instance.getNewPrefab<OpponentsSelectionRow>(scrollParent, true);
        opponentsSelectionRow.transform.SetAsFirstSibling();
    }

    #endregion

    #region Public Types

    public void SetData(GameTypeData data, List<GameTime> gameTimes, NewGameCreationRequest gameCreationRequest, BroadCastNewGameRequest broadCastNewGameRequest, CommonUtils.GenericCallbackWithData durationChangeCallback, CommonUtils.GenericCallbackWithData gameVariationChangeCallback, CommonUtils.GenericCallback gameTypeChangeCallback)
    {
        gameTypeData = data;
        this.gameCreationRequest = gameCreationRequest;
        broadcastGameRequest = broadCastNewGameRequest;
        // groupIds is replaced with a new empty list on every call, which discards any groups
        // already in the broadcast request.
        broadcastGameRequest.groupIds = new List<long>();

        this.gameTypeChangeCallback = gameTypeChangeCallback;
        this.durationChangeCallback = durationChangeCallback;
        timeSelectionPanel.SetData(gameTypeData, gameTimes, onTimeChange);
        otherOptionsPanel.SetData(gameTypeData.gameVariationList, gameCreationRequest, gameVariationChangeCallback);
        opponentsSelectionRow.SetData(this.gameCreationRequest, broadcastGameRequest, onGameTypeChange);
    }
    
    #endregion

    #region Public & Internal Callback Methods

    public void PreselectOpponent( BasePlayer preselectOpponent) {
        opponentsSelectionRow.PreselectOpponent(preselectOpponent);
    }

    public void OpenOpponentsSelectionPopup() {
        opponentsSelectionRow.OnRightPanelClick(false);
    }

    private void onGameTypeChange()
    {
        // Looks up the game type now set in the request among those stored under
        // "availableGameTypeData". If none matches, the time panel keeps its previous data.
        AvailableGameTypesResponse gameTypeResponse = SocketMessageParser.GetMessage<AvailableGameTypesResponse>(LocalStorageUtils.getStringValue("availableGameTypeData"));
        List<GameTypeData> gameTypeDataList = gameTypeResponse.availableGameTypeData;
        for (int i = 0, count = gameTypeDataList.Count; i < count; i++)
        {
            if (gameCreationRequest.gameTemplate.gameType == gameTypeDataList[i].gameType)
            {
                timeSelectionPanel.SetData(gameTypeDataList[i], gameTypeResponse.availableGameTime, onTimeChange);
                // ShowingView re-sends the current selection from the new lists, so onTimeChange
                // updates the request template right away.
                timeSelectionPanel.ShowingView();
                break;
            }
        }

        // A computer opponent counts as chosen when its level is above zero.
        otherOptionsPanel.VsComputer = opponentsSelectionRow.ComputerLevel > 0;
        if (gameTypeChangeCallback != null)
            gameTypeChangeCallback();
    }

    public void ShowingView()
    {
        timeSelectionPanel.ShowingView();
        opponentsSelectionRow.ShowingView();
        otherOptionsPanel.ShowingView();
    }

    /// <summary>
    /// Copies the panel's last resolved values, in milliseconds, into the template; move time is
    /// considered only for the Days sub-variation. timeValue is the display text and is passed on
    /// unchanged.
    /// </summary>
    private void onTimeChange(object timeValue)
    {
        gameCreationRequest.gameTemplate.duration = timeSelectionPanel.SelectedDuration;
        gameCreationRequest.gameTemplate.incrementTime = timeSelectionPanel.SelectedIncrement;
        gameCreationRequest.gameTemplate.gameSubVariation = timeSelectionPanel.SelectedSubVariation;
        gameCreationRequest.gameTemplate.isMoveTimeConsidered = timeSelectionPanel.SelectedSubVariation == (int)CommonData.GameSubVariation.Days;

        if (durationChangeCallback != null)
        {
            durationChangeCallback(timeValue);
        }
    }

    public BasePlayer SelectedSingleOpponent
    {
        get
        {
            return opponentsSelectionRow.SelectedSingleOpponent;
        }
    }

    #endregion

}
