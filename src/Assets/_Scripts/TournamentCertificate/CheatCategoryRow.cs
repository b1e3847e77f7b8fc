/*
 * Fills one table row with a single player's round cheat-detection summary: table number,
 * category, switch count and the opened apps joined into one string. The joined string and player
 * name are kept after SetData so a later click can show them in a toast, and ClearData blanks
 * everything and hides the row for reuse.
 */
using TMPro;
using UnityEngine;

public class CheatCategoryRow : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI tableNo;
    [SerializeField] private TextMeshProUGUI category;
    [SerializeField] private TextMeshProUGUI switchTimes;
    [SerializeField] private TextMeshProUGUI openedApps;
    
    private Messages.RoundCheatDetection roundCheatData;
    /// <summary>
    /// Kept between calls so OnFullAppDataClick can show the same joined list that SetData built.
    /// </summary>
    private string openedAppsString = "";
    private string playerName = "";


    public void SetData(Messages.RoundCheatDetection roundCheat, string categoryName, string playerName)
    {
        gameObject.SetActive(true);
        roundCheatData = roundCheat;
        this.playerName = playerName;
        
        tableNo.text = roundCheatData.tableNo.ToString();
        category.text = categoryName;
        switchTimes.text = roundCheatData.noOfSwitch.ToString();
        
        // Each app gets a ", " suffix and the last one is cut off afterwards, e.g. ["A", "B"]
        // gives "A, B, " and then "A, B".
        openedAppsString = "";
        foreach (string app in roundCheatData.openedApps)
        {
            openedAppsString += $"{app}, ";
        }
        
        // An empty app list leaves the string empty, and this check stops Substring from getting a
        // length of -2.
        if (openedAppsString.Length > 0)
        {
            openedAppsString = openedAppsString.Substring(0, openedAppsString.Length - 2);
        }
        
        this.openedApps.text = openedAppsString;
    }

    public void OnFullAppDataClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // The player name sits on the first line and the full app list below it.
        Toast.Instance.ShowToast($"{playerName}\n{openedAppsString}", 
            30, Toast.DisplayPosition.Middle);
    }
    
    public void ClearData()
    {
        // Every value SetData wrote is reset, so a row reused for another player starts blank.
        roundCheatData = null;
        openedAppsString = "";
        playerName = "";
            
        tableNo.text = "";
        category.text = "";
        switchTimes.text = "";
        openedApps.text = "";
        gameObject.SetActive(false);
    }
}
