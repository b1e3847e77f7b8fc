/*
 * Lists every open arbiter call for the board currently shown at the game table, one
 * ArbiterCallRequestInGamePanel per call. SetData hides the popup when the board has no calls.
 * Otherwise it fetches the predefined messages once and reuses, clones or hides panels so that the
 * number of visible panels matches the number of calls.
 */
using System.Collections.Generic;
using UnityEngine;
using Messages;
using CommonLib;

public class ArbiterCallRequestInGameTablePopup : BasePopup
{
    [SerializeField]
    private RectTransform viewTransform;
    [SerializeField]
    private List<ArbiterCallRequestInGamePanel> requestPanelList;

    protected override void Awake()
    {
        base.Awake();

        // Lines the popup up horizontally with the game table's bottom background.
        ViewUtils.SetXPos(viewTransform, GameTableController.Instance.BottomBG.localPosition.x);
    }

    public void SetData()
    {
        List<ArbiterCallResponse> callResponseList = ArbiterCallData.Instance.GetCurrentCall(GameTableController.Instance.BoardID);
        if(callResponseList == null || callResponseList.Count == 0)
        {
            hidePopup();
            return;
        }

        BaseController.Instance.RequestArbiterCallPredefinedMessages((ArbiterCallPredefinedMessages predefinedMessages)=> {
            var callCount = callResponseList.Count;
            var panelCount = requestPanelList.Count;
            // panelCount is read before any cloning, so the loops keep fixed bounds. For example,
            // 3 calls and 2 panels fill 2 panels and clone 1, while 1 call and 2 panels fill 1
            // panel and hide the other.
            int lessCount = callCount < panelCount ? callCount : panelCount;

            for (int i = 0; i < lessCount; i++)
            {                
                requestPanelList[i].SetData(callResponseList[i], predefinedMessages);
            }

            for (int i = panelCount; i < callCount; i++)
            {
                // New panels are copies of the first panel under the same parent, so
                // requestPanelList must hold at least one panel. The list only grows, and spare
                // panels are hidden rather than destroyed.
                var newPanel = Instantiate(requestPanelList[0], requestPanelList[0].transform.parent, false);
                newPanel.SetData(callResponseList[i], predefinedMessages);
                requestPanelList.Add(newPanel);
            }

            for (int i = callCount; i < panelCount; i++)
            {
                requestPanelList[i].gameObject.SetActive(false);
            }
        });
        
    }
}
