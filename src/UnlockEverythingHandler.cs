/*
 * Runs the limited-time discount offer: a countdown kept in PlayerPrefs between sessions, the
 * offer's two price labels and the purchase call. Update lowers remainingTime by unscaled time and
 * writes it to whichever offer screen is topmost. When the timer runs out it restarts at 3599
 * seconds. UpdatePrices fills the labels from the billing inventory when billing is ready, and
 * otherwise with an offline or fallback message. FormatTime is static and is shared with other
 * labels.
 */
using UnityEngine;

public class UnlockEverythingHandler : MonoBehaviour
{
    public float remainingTime { get; set; }
    public static UnlockEverythingHandler selfRef;

    public UILabel timeRemainingLabel;
    public UILabel timeRemainingLabelMoreMoney;

    public UILabel priceLabelTouch;
    public UILabel priceLabelController;

    void Awake()
    {
        // The first instance to wake becomes selfRef, which other components read the timer
        // through.
        selfRef = (selfRef == null) ? this : selfRef;

        // With no saved value the countdown starts at 3599 seconds, which displays as 59m 59s.
        remainingTime = PlayerPrefs.GetFloat("discountTimer", 3599f);
    }

    void OnEnable()
    {
        UpdatePrices();
    }

    void OnDisable()
    {

    }

    void OnApplicationQuit()
    {
        // The timer is written to PlayerPrefs only here, on quit.
        PlayerPrefs.SetFloat("discountTimer", remainingTime);
    }

    public void UpdatePrices()
    {
        if (IAB_Manager.Instance != null && IAB_Manager.Instance.IsBillingReady())
        {
            IABInventory FullGamePrice   = IAB_Manager.Instance.GetItemByProductID("allvehicles_highprice");
            IABInventory DiscountedPrice = IAB_Manager.Instance.GetItemByProductID("allvehicles_activeprice");

            // NGUI markup shows the full price struck through and the discounted price in bold, on
            // both the touch and controller labels.
            priceLabelTouch.text      = "[s]" + FullGamePrice.FormattedPrices + "[/s] [b]" + DiscountedPrice.FormattedPrices + "[/b]";
            priceLabelController.text = "[s]" + FullGamePrice.FormattedPrices + "[/s] [b]" + DiscountedPrice.FormattedPrices + "[/b]";
        }
        else if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            priceLabelTouch.text = "No Internet Connection!\nConnect to view this exclusive offer!";
            priceLabelController.text = "No Internet Connection!\nConnect to view this exclusive offer!";
        }
        else
        {
            priceLabelTouch.text      = "Tap here for more information!";
            priceLabelController.text = "Tap here for more information!";
        }
    }

    void Update()
    {
        // Update UI timer stuff
        if ( remainingTime > 0f )
        {
            // Unscaled time keeps the countdown running while Time.timeScale is changed or zero.
            remainingTime -= Time.unscaledDeltaTime;
            if ( ScreenManager.Instance.IsScreenTopmost( ScreenManager.ScreenType.UnlockEverything) )
            {
                timeRemainingLabel.text = "[sup]Limited time offer ends in:[/sup]\n[FFFF00]" + UnlockEverythingHandler.FormatTime(remainingTime) + "[-]";
            }
            else if ( ScreenManager.Instance.IsScreenTopmost( ScreenManager.ScreenType.MoreCoins) )
            {
                timeRemainingLabelMoreMoney.text = "[sup][b]Offer expires in:[/b][/sup]\n" + UnlockEverythingHandler.FormatTime(remainingTime);
            }
        }
        else
        {
            // An expired timer restarts at the same value it starts with when nothing is saved.
            remainingTime = 3599f;
        }

    }

    public void DoPurchase()
    {
        BillingService.Purchase("allvehicles_activeprice", IAB_Manager.Instance.GenerateUniqueID());
    }

    public static string FormatTime( float inTime )
    {
        // Example: 3725.4 floors to 3725, which gives 1 hour, 2 minutes and 5 seconds and is
        // formatted as "01h 02m 05s". Under an hour the hours part is dropped, as in "59m 59s".
        int intTime = Mathf.FloorToInt(inTime);
        int hours = Mathf.FloorToInt(intTime / 3600f);
        int minutes = Mathf.FloorToInt(intTime / 60f) % 60;
        int seconds = intTime % 60;

        // Fix text
        string hoursStr = hours.ToString();
        while (hoursStr.Length < 2)
        {
            hoursStr = "0" + hoursStr;
        }
        string minutesStr = minutes.ToString();
        while (minutesStr.Length < 2)
        {
            minutesStr = "0" + minutesStr;
        }
        string secondsStr = seconds.ToString();
        while (secondsStr.Length < 2)
        {
            secondsStr = "0" + secondsStr;
        }

        return ((hours>0) ? hoursStr + "h " : "") + minutesStr + "m " + secondsStr + "s";
    }

}
