/*
 * Shows a small unlock-everything button whose label counts down the shared offer timer from
 * UnlockEverythingHandler.selfRef. The button deactivates itself on enable once that purchase has
 * been made.
 */
using UnityEngine;

public class UnlockAllMiniButtonHandler : MonoBehaviour
{
    public UILabel textLabel;

    void OnEnable()
    {
        // Don't show if we already purchased everything!
        if ( SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything )
        {
            gameObject.SetActive(false);
        }
    }

    void Update()
    {
        textLabel.text = "Unlock everything!\nOffer ends: [FFFF00]" + UnlockEverythingHandler.FormatTime( UnlockEverythingHandler.selfRef.remainingTime ) + "[-]";
    }

}
