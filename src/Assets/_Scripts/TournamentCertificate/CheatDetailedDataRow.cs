/*
 * Fills a row of a Mosframe dynamic scroll view with one detection entry: the move number, the
 * player's remaining time and the opened apps. The scroll view calls onUpdateItem, which passes
 * the item's remote app data to the first SetData. A second SetData takes per-switch data, adds a
 * "Y"/"N" own-move flag and swaps the row to a placeholder text when given null.
 */
using Mosframe;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class CheatDetailedDataRow : UIBehaviour, IDynamicScrollViewItem
{
    [SerializeField] private TextMeshProUGUI moveNoAndIsMyMove;
    [SerializeField] private TextMeshProUGUI myTimeRemaining;
    [SerializeField] private TextMeshProUGUI openedApps;
    [SerializeField] private GameObject appCloseOpenText;
    [SerializeField] private GameObject dataHolder;

    private string openedAppsString = "";
    
    public void onUpdateItem(int index, DynamicScrollViewData data)
    {
        // Any other data type reaching this cast throws InvalidCastException, so the scroll view
        // must only hold CheatDetectionScrollerData items.
        CheatDetectionScrollerData scrollData = (CheatDetectionScrollerData) data;
        SetData(scrollData.remoteAppData);
    }

    public void SetData(Messages.RemoteAppData data)
    {
        dataHolder.SetActive(true);
        appCloseOpenText.SetActive(false);
        
        // Unlike the switch-data overload, this one shows only the move number, with no own-move
        // flag.
        moveNoAndIsMyMove.text = data.moveNumber.ToString();
        myTimeRemaining.text = data.myTimeString;

        // Joins the apps with ", " and then drops the trailing separator; an empty list stays "",
        // and the length check keeps Substring from failing.
        openedAppsString = "";
        foreach (string app in data.openedApps)
        {
            openedAppsString += $"{app}, ";
        }
        
        if (openedAppsString.Length > 0)
        {
            openedAppsString = openedAppsString.Substring(0, openedAppsString.Length - 2);
        }
        
        openedApps.text = openedAppsString;
    }
    
    public void SetData(Messages.AppSwitchData switchData)
    {
        // With data, the field row is shown; with null, only appCloseOpenText is shown.
        if (switchData != null)
        {
            dataHolder.SetActive(true);
            appCloseOpenText.SetActive(false);
            
            // For example, move 12 on the player's own turn shows "12 / Y", and on the other
            // side's turn "12 / N".
            moveNoAndIsMyMove.text = $"{switchData.moveNumber} / {(switchData.isMyMove ? "Y" : "N")}";
            myTimeRemaining.text = switchData.myTimeString;
            
            openedAppsString = "";
            foreach (string app in switchData.openedApps)
            {
                openedAppsString += $"{app}, ";
            }
        
            if (openedAppsString.Length > 0)
            {
                openedAppsString = openedAppsString.Substring(0, openedAppsString.Length - 2);
            }
        
            this.openedApps.text = openedAppsString;
        }
        else
        {
            dataHolder.SetActive(false);
            appCloseOpenText.SetActive(true);
        }
    }

    public void OnFullAppDataClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Shows the string from the most recent SetData, which is empty if the last call got null
        // data.
        Toast.Instance.ShowToast($"{openedAppsString}", 30, Toast.DisplayPosition.Middle);
    }
}
