/*
 * Registers itself in Awake as the delegate for the plugin's rate-my-app prompt, always allows the
 * dialog, and overwrites the message setting just before each showing.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;

public class RateMyAppAdvanced : MonoBehaviour, IRateMyAppDelegate
{
    #region Unity Methods

    private void Awake()
    {
        NPBinding.Utility.RateMyApp.Delegate = (IRateMyAppDelegate)this;
    }

    #endregion

    #region IRateMyAppDelegate Implementation

    public bool CanShowRateMyAppDialog()
    {
        return true;
    }

    public void OnBeforeShowingRateMyAppDialog()
    {
        // You can modify setting asset value at runtime
        NPSettings.Utility.RateMyApp.Message = "My own localised message";
    }

    #endregion
}
