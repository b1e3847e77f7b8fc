/*
 * Shows a subscription's duration and turns on the one badge object that matches the package name:
 * Gold, Silver, Bronze or Free.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserSubscriptionInfo : MonoBehaviour
{
    [SerializeField]
    private GameObject goldSubscription;
    [SerializeField]
    private GameObject silverSubscription;
    [SerializeField]
    private GameObject bronzeSubscription;
    [SerializeField]
    private GameObject freeSubscription;
    [SerializeField]
    private Text SubscriptionDuration;

    public void setData(Messages.MyStorePackage myStorePackage) {
        // The duration text is set on every call, even when the badge does not change.
        SubscriptionDuration.text = myStorePackage.packagePeriod;
        // Each branch is skipped when its badge is already active. An unmatched name leaves
        // whichever badge was showing before.
        if (myStorePackage.packageName == "Gold" && !goldSubscription.activeSelf) {
            disableAll();
            goldSubscription.SetActive(true);
        }
        else if (myStorePackage.packageName == "Silver" && !silverSubscription.activeSelf) {
            disableAll();
            silverSubscription.SetActive(true);
        }
        else if (myStorePackage.packageName == "Bronze" && !bronzeSubscription.activeSelf) {
            disableAll();
            bronzeSubscription.SetActive(true);
        }
        else if (myStorePackage.packageName == "Free" && !freeSubscription.activeSelf) {
            disableAll();
            freeSubscription.SetActive(true);
        }
    }

    private void disableAll() {
        silverSubscription.SetActive(false);
        bronzeSubscription.SetActive(false);
        freeSubscription.SetActive(false);
        goldSubscription.SetActive(false);
    }
}
